/*
 * Shows the achievement list and pays out diamond rewards. Three parallel arrays describe the
 * achievements, all indexed by the same i. Count, Got and CanGet derive the state from DataHero
 * and the saved "Achv<i>" flags. Init builds the rows once, Open shows the panel and refreshes it,
 * and Click claims a reward and refreshes again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 成就. Each achievement counts heroes: owned ones (DataHero.HeroOwnCount) or those at level
/// 5/10/15/20/25 and above (DataHero.HeroStats). A reached one pays its diamonds once; the claim
/// is saved as "Achv<i>".
/// </summary>
public class ViewAchv
{
    static GameObject panel;
    static GameObject item;
    static Transform itemParent;

    static string[] names = { "拥有2名英雄", "拥有3名英雄", "拥有5名英雄", "英雄达到5级", "英雄达到10级", "英雄达到15级", "英雄达到20级", "英雄达到25级", "3名英雄达到10级", "5名英雄达到25级" };
    // 0: 拥有英雄数, 1-5: HeroStats 的下标+1
    static int[] kinds = { 0, 0, 0, 1, 2, 3, 4, 5, 2, 5 };
    /// <summary>
    /// For example, entry 8 has kind 2, so Count reads HeroStats()[1] and needs 3 heroes at level
    /// 10 for 50 diamonds.
    /// </summary>
    static int[] needs = { 2, 3, 5, 1, 1, 1, 1, 1, 3, 5 };
    static int[] diamonds = { 20, 30, 50, 10, 20, 30, 50, 100, 50, 200 };

    static int Count(int i)
    {
        // kinds 0 counts owned heroes; any other kind k reads HeroStats()[k - 1].
        return kinds[i] == 0 ? DataHero.HeroOwnCount() : DataHero.HeroStats()[kinds[i] - 1];
    }

    static bool Got(int i)
    {
        return DataHelper.LoadInt("Achv" + i, 0) == 1;
    }

    static bool CanGet(int i)
    {
        // A claimed achievement stays unclaimable even if the count is still reached.
        return !Got(i) && Count(i) >= needs[i];
    }

    /// <summary>
    /// True while some achievement is reached and not yet claimed.
    /// </summary>
    public static bool CheckNew()
    {
        for (int i = 0; i < names.Length; i++)
        {
            if (CanGet(i))
                return true;
        }
        return false;
    }

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewAchv");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
        item = panel.transform.Find("list/item").gameObject;
        itemParent = item.transform.parent;
        for (int i = 0; i < names.Length; i++)
        {
            // Copies i because a for-loop variable is shared by every lambda; without the copy
            // each button would call Click(10).
            int id = i;
            GameObject temp = GameObject.Instantiate<GameObject>(item);
            temp.transform.SetParent(itemParent);
            temp.name = "item_" + i;
            temp.transform.Find("name").GetComponent<Text>().text = names[i];
            temp.transform.Find("reward").GetComponent<Text>().text = "钻石x" + diamonds[i];
            temp.transform.Find("btn_get").GetComponent<Button>().onClick.AddListener(() => Click(id));
            temp.SetActive(true);
        }
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        Refresh();
    }

    static void Refresh()
    {
        for (int i = 0; i < names.Length; i++)
        {
            Transform temp = itemParent.Find("item_" + i);
            // Clamped so that, say, 7 owned heroes against a need of 5 shows "5/5".
            temp.Find("progress").GetComponent<Text>().text = Mathf.Min(Count(i), needs[i]) + "/" + needs[i];
            // Disabling the Button component stops clicks but keeps the row visible.
            temp.Find("btn_get").GetComponent<Button>().enabled = CanGet(i);
            temp.Find("btn_get/label").GetComponent<Text>().text = Got(i) ? "已领取" : (CanGet(i) ? "领取" : "未完成");
        }
    }

    static void Click(int i)
    {
        // Re-checked here because the row may be stale.
        if (!CanGet(i))
            return;
        // Saved before granting, so a second click finds the achievement already claimed.
        DataHelper.Save("Achv" + i, 1);
        // Prop id 1 is the diamond id used by the awards.
        Prop prop = new Prop(1, "钻石", diamonds[i]);
        DataProp.GetAeward(prop);
        ViewAward.Open("成就奖励", new Prop[] { prop }, null);
        Refresh();
    }

    static void Close()
    {
        panel.SetActive(false);
        ViewHome.Open();
    }
}
