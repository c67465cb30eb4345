using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 红包. After a failed run it offers the paid red paper (DataShop.Buy); after the June sign-in
/// it gives one free red paper a day, a few random diamonds. It opens over the current screen
/// and just hides on close.
/// </summary>
public class ViewRedPaper
{
    static GameObject panel;
    static Text des;
    static Text price;
    static bool free;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewRedPaper");
        Transform content = panel.transform.Find("content");
        des = content.Find("des").GetComponent<Text>();
        price = content.Find("price").GetComponent<Text>();
        content.Find("btn_open").GetComponent<Button>().onClick.AddListener(ClickOpen);
        content.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
    }

    public static void OpenGameFail()
    {
        Show(false);
        ShopItem shopItem = DataShop.GetShopItem("DDXZ.And.V1.RedPaper");
        des.text = shopItem.des;
        price.text = shopItem.price + "元";
    }

    public static void OpenFree()
    {
        if (DataHelper.LoadString("RedPaperDay", string.Empty) == Today)
            return;
        Show(true);
        des.text = "每日免费红包";
        price.text = "免费";
    }

    static string Today
    {
        get { return DateTime.Now.ToString("yyyyMMdd"); }
    }

    static void Show(bool isFree)
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        free = isFree;
    }

    static void ClickOpen()
    {
        if (!free)
        {
            DataShop.Buy("DDXZ.And.V1.RedPaper", 0, Close);
            return;
        }
        DataHelper.Save("RedPaperDay", Today);
        Prop prop = new Prop(1, "钻石", UnityEngine.Random.Range(5, 21));
        DataProp.GetAeward(prop);
        Close();
        ViewAward.Open("红包", new Prop[] { prop }, null);
    }

    static void Close()
    {
        panel.SetActive(false);
    }
}
