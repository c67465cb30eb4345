using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 月卡. Sells the month card and the lifelong card through DataShop.Buy; their daily diamonds
/// come from the home screen's pop-up check. Opens over the home screen and just hides on close.
/// </summary>
public class ViewMonthCard
{
    static GameObject panel;
    static string[] pids = { "DDXZ.And.V1.MonthCard", "DDXZ.And.V1.LifelongCard" };
    static string[] nodes = { "content/month", "content/lifelong" };

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewMonthCard");
        panel.transform.Find("content/btn_close").GetComponent<Button>().onClick.AddListener(Close);
        for (int i = 0; i < pids.Length; i++)
        {
            string pid = pids[i];
            Transform card = panel.transform.Find(nodes[i]);
            card.Find("btn_buy").GetComponent<Button>().onClick.AddListener(() => DataShop.Buy(pid, 0, Close));
        }
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        for (int i = 0; i < pids.Length; i++)
        {
            ShopItem shopItem = DataShop.GetShopItem(pids[i]);
            Transform card = panel.transform.Find(nodes[i]);
            card.Find("name").GetComponent<Text>().text = shopItem.name;
            card.Find("des").GetComponent<Text>().text = shopItem.des;
            card.Find("price").GetComponent<Text>().text = shopItem.price + "元";
        }
    }

    static void Close()
    {
        panel.SetActive(false);
    }
}
