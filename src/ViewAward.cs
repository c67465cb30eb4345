/*
 * Shows rewards in a panel. Init builds it once. Open fills the title and one row per prop, then
 * stores the callback. OpenRole uses Open and then adds the hero card. The OK button's Close hides
 * the panel and runs the stored callback once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 奖励展示：标题、奖励列表（或获得的英雄），确定后执行回调。只展示，不发奖
/// </summary>
public class ViewAward
{
    static GameObject panel;
    static Text title;
    static GameObject role;
    static GameObject item;
    static Transform itemParent;
    static UnityAction callback;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewAward");
        title = panel.transform.Find("content/title").GetComponent<Text>();
        role = panel.transform.Find("content/role").gameObject;
        item = panel.transform.Find("content/list/item").gameObject;
        itemParent = item.transform.parent;
        panel.transform.Find("content/btn_ok").GetComponent<Button>().onClick.AddListener(Close);
    }

    /// <summary>
    /// Wraps a coin amount as a single prop with id 0, "金币".
    /// </summary>
    public static void Open(string titleStr, int coins, UnityAction cb)
    {
        Open(titleStr, new Prop[] { new Prop(0, "金币", coins) }, cb);
    }

    public static void Open(string titleStr, Prop[] props, UnityAction cb)
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        // Hidden on every Open so a plain reward never shows a hero card left over from OpenRole.
        role.SetActive(false);
        title.text = titleStr;
        // Replaces any earlier callback that was never run.
        callback = cb;

        // 复用已有的条目，不够时复制模板，多余的隐藏
        for (int i = 0; i < props.Length; i++)
        {
            GameObject temp;
            // The template is itself a child of itemParent, so it counts among the rows that get
            // reused.
            if (i < itemParent.childCount)
            {
                temp = itemParent.GetChild(i).gameObject;
            }
            else
            {
                temp = GameObject.Instantiate<GameObject>(item);
                temp.transform.SetParent(itemParent);
                temp.transform.localScale = Vector3.one;
            }
            temp.name = "item_" + i;
            temp.transform.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(props[i].id);
            temp.transform.Find("num").GetComponent<Text>().text = props[i].name + " x" + props[i].num;
            temp.SetActive(true);
        }
        // For example, after a 5-row reward, a 2-prop reward hides rows 2 to 4.
        for (int i = props.Length; i < itemParent.childCount; i++)
        {
            itemParent.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// pid 形如 "DDXZ.And.V1.Role2"，末尾数字是英雄id
    /// </summary>
    public static void OpenRole(string pid, Prop[] props, UnityAction cb)
    {
        // For "DDXZ.And.V1.Role2", the suffix after the prefix is "2", so roleID is 2; a pid with
        // another prefix or a non-numeric tail throws.
        int roleID = int.Parse(pid.Substring("DDXZ.And.V1.Role".Length));
        Open("恭喜获得", props, cb);
        // Must come after Open, which hides the card.
        role.SetActive(true);
        role.transform.Find("icon").GetComponent<Image>().sprite = GameRes.GetHeroHead(roleID);
        role.transform.Find("name").GetComponent<Text>().text = "新英雄：" + DataHero.GetHero(roleID).name;
    }

    static void Close()
    {
        panel.SetActive(false);
        // Cleared before calling so that a callback which opens this panel again keeps its own new
        // callback.
        UnityAction call = callback;
        callback = null;
        if (call != null)
        {
            call();
        }
    }
}
