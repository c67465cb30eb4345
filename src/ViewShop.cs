using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商城. Each tab lists the DataShop items whose pid names one kind; every item is bought through
/// DataShop.Buy. Opened from home it reopens the home screen on close; opened in game or over
/// the June event screen it just hides.
/// </summary>
public class ViewShop
{
    static GameObject panel;
    static GameObject item;
    static Transform itemParent;
    static bool backHome;

    // 角色, 金币, 体力, 钻石: pids "DDXZ.And.V1.<kind><n>"
    static string[] tabs = { "Role", "Coin", "Phy", "Diamond" };

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewShop");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
        for (int i = 0; i < tabs.Length; i++)
        {
            int tab = i;
            panel.transform.Find("tabs/tab_" + i).GetComponent<Button>().onClick.AddListener(() => ShowTab(tab));
        }
        item = panel.transform.Find("list/item").gameObject;
        itemParent = item.transform.parent;
    }

    public static void Open(bool inGame, int tab)
    {
        if (panel == null)
        {
            Init();
        }
        Transform juneDay = panel.transform.parent.Find("ViewJuneDay");
        backHome = !inGame && (juneDay == null || !juneDay.gameObject.activeSelf);
        panel.SetActive(true);
        ShowTab(tab);
    }

    static void ShowTab(int tab)
    {
        // The template stays first and hidden; the items of the last tab are removed.
        while (itemParent.childCount > 1)
        {
            GameObject.DestroyImmediate(itemParent.GetChild(1).gameObject);
        }
        int i = 0;
        foreach (ShopItem shopItem in DataShop.ShopList)
        {
            if (!shopItem.pid.StartsWith("DDXZ.And.V1." + tabs[tab]))
                continue;
            GameObject temp = GameObject.Instantiate<GameObject>(item);
            temp.transform.SetParent(itemParent);
            temp.name = "item_" + i++;
            temp.transform.Find("name").GetComponent<Text>().text = shopItem.name;
            temp.transform.Find("des").GetComponent<Text>().text = shopItem.des;
            temp.transform.Find("price").GetComponent<Text>().text = shopItem.price + "元";
            string pid = shopItem.pid;
            temp.transform.Find("btn_buy").GetComponent<Button>().onClick.AddListener(() => DataShop.Buy(pid, 0, null));
            temp.SetActive(true);
        }
    }

    static void Close()
    {
        panel.SetActive(false);
        if (backHome)
        {
            ViewHome.Open();
        }
    }
}
