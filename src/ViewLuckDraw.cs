/*
 * Runs the lucky draw panel. Init builds it once and writes the fixed price label. Open shows the
 * panel and the free-draw count. The draw button pays, picks a prize, grants it and shows it
 * through ViewAward. Closing returns to the home screen.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 幸运抽奖. A draw uses a free draw (DataProp.LuckDrawHasFree) first, otherwise costs diamonds,
/// and pays one random prize through DataProp.GetAeward.
/// </summary>
public class ViewLuckDraw
{
    static GameObject panel;
    static Text freeLabel;

    /// <summary>
    /// Diamonds per draw once the free draws are used up.
    /// </summary>
    static int cost = 20;
    static Prop[] prizes =
    {
        new Prop(0, "金币", 2000), new Prop(0, "金币", 5000), new Prop(1, "钻石", 10), new Prop(1, "钻石", 30), new Prop(2, "体力", 5),
        new Prop(300, "血瓶", 1), new Prop(203, "磁铁", 1), new Prop(302, "大招", 1), new Prop(204, "召唤机甲", 1)
    };

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewLuckDraw");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
        panel.transform.Find("content/btn_draw").GetComponent<Button>().onClick.AddListener(Click);
        freeLabel = panel.transform.Find("content/free").GetComponent<Text>();
        panel.transform.Find("content/cost").GetComponent<Text>().text = "钻石x" + cost + "/次";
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
        freeLabel.text = "免费次数:" + DataProp.LuckDrawHasFree;
    }

    static void Click()
    {
        // Free draws are always spent before diamonds.
        if (DataProp.LuckDrawHasFree > 0)
        {
            DataProp.UseLuckDrawFree();
        }
        else if (Player.DiamondEnough(cost))
        {
            Player.ModifyDiamond(-cost);
        }
        else
        {
            ViewMsg.Open("钻石不足", "提示");
            // Returns before drawing, so nothing is paid and no prize is given.
            return;
        }
        // Integer Random.Range excludes the max, so each of the 9 prizes has a 1/9 chance.
        Prop prize = prizes[Random.Range(0, prizes.Length)];
        // Grants the prize; ViewAward only displays it.
        DataProp.GetAeward(prize);
        ViewAward.Open("恭喜获得", new Prop[] { prize }, null);
        Refresh();
    }

    static void Close()
    {
        panel.SetActive(false);
        ViewHome.Open();
    }
}
