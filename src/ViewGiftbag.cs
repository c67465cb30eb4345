using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 礼包界面. One panel shows whichever pack was opened and buys it through DataShop.Buy; the
/// callback runs only once the purchase is paid. It opens on top of the current screen and just
/// hides on close.
/// </summary>
public class ViewGiftbag
{
    static GameObject panel;
    static Text title;
    static Text des;
    static Text price;

    static string pid;
    static UnityAction success;
    static UnityAction cancel;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewGiftbag");
        Transform content = panel.transform.Find("content");
        title = content.Find("title").GetComponent<Text>();
        des = content.Find("des").GetComponent<Text>();
        price = content.Find("price").GetComponent<Text>();
        content.Find("btn_buy").GetComponent<Button>().onClick.AddListener(ClickBuy);
        content.Find("btn_close").GetComponent<Button>().onClick.AddListener(ClickClose);
    }

    public static void Open()
    {
        OpenPack("DDXZ.And.V1.GiftPack5", null);
    }

    public static void OpenPassPack()
    {
        OpenPack("DDXZ.And.V1.GiftPack3", null);
    }

    public static void OpenHotPack(UnityAction cb)
    {
        OpenPack("DDXZ.And.V1.GiftPack6", cb);
    }

    public static void OpenDiamondPack(UnityAction cb)
    {
        OpenPack("DDXZ.And.V1.Diamond3", cb);
    }

    public static void OpenCallMechaPack(UnityAction cb)
    {
        OpenPack("DDXZ.And.V1.GiftPack2", cb);
    }

    public static void OpenPropPack(UnityAction cb)
    {
        OpenPack("DDXZ.And.V1.GiftPack4", cb);
    }

    /// <summary>
    /// 复活礼包 (GiftPack<n>, n is 1): a paid purchase brings the hero back; closing without it runs onCancel.
    /// </summary>
    public static void OpenRevivePack(int n, UnityAction onCancel, string tip)
    {
        OpenPack("DDXZ.And.V1.GiftPack" + n, HeroAgent.Revive);
        des.text = tip + "\n" + des.text;
        cancel = onCancel;
    }

    static void OpenPack(string packID, UnityAction cb)
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        pid = packID;
        success = cb;
        cancel = null;
        ShopItem item = DataShop.GetShopItem(pid);
        title.text = item.name;
        des.text = item.des;
        price.text = item.price + "元";
    }

    static void ClickBuy()
    {
        DataShop.Buy(pid, 0, Bought);
    }

    static void Bought()
    {
        panel.SetActive(false);
        if (success != null)
        {
            success();
        }
    }

    static void ClickClose()
    {
        panel.SetActive(false);
        if (cancel != null)
        {
            cancel();
        }
    }
}
