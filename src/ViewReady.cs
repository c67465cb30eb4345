/*
 * Shows the ready screen for classic (type 2 is versus, any other type classic). It lets the
 * player cycle through owned heroes and starts the run. curType set by Open decides the title, the
 * rank button and the energy cost. A versus start goes through ViewPVPMatch and runs StartGame
 * only from its callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 准备界面：1 经典模式，2 对战模式。选择英雄后开始；对战模式可查看排行
/// </summary>
public class ViewReady
{
    /// <summary>
    /// Set by Open and read by ClickStart, so it always holds the type of the last Open.
    /// </summary>
    public static int curType;

    static GameObject panel;
    static Text title;
    static Image heroIcon;
    static Text heroName;
    static GameObject btn_rank;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewReady");
        title = panel.transform.Find("title").GetComponent<Text>();
        heroIcon = panel.transform.Find("hero/icon").GetComponent<Image>();
        heroName = panel.transform.Find("hero/name").GetComponent<Text>();
        btn_rank = panel.transform.Find("btn_rank").gameObject;
        btn_rank.GetComponent<Button>().onClick.AddListener(ClickRank);
        panel.transform.Find("hero/btn_change").GetComponent<Button>().onClick.AddListener(ClickChange);
        panel.transform.Find("btn_start").GetComponent<Button>().onClick.AddListener(ClickStart);
        panel.transform.Find("btn_back").GetComponent<Button>().onClick.AddListener(ClickBack);
    }

    public static void Open(int type)
    {
        if (panel == null)
        {
            Init();
        }
        curType = type;
        panel.SetActive(true);
        ViewTitle.Open();
        title.text = type == 2 ? "对战模式" : "经典模式";
        btn_rank.SetActive(type == 2);
        ShowHero();
    }

    static void ShowHero()
    {
        heroIcon.sprite = GameRes.GetHeroHead(HeroAgent.ID);
        heroName.text = DataHero.GetHero(HeroAgent.ID).name;
    }

    /// <summary>
    /// 在已拥有的英雄中轮换
    /// </summary>
    static void ClickChange()
    {
        var ids = DataHero.HeroOwnsIds();
        // With owned ids [3, 5, 7] and the current hero 7, the index becomes (2 + 1) % 3 = 0,
        // giving 3. A hero that is not owned gives IndexOf -1, so the first owned hero is picked.
        HeroAgent.ID = ids[(ids.IndexOf(HeroAgent.ID) + 1) % ids.Count];
        ShowHero();
    }

    /// <summary>
    /// 体力消耗：经典1，对战2。对战在匹配成功、开始游戏时才扣
    /// </summary>
    static void ClickStart()
    {
        int phy = curType == 2 ? 2 : 1;
        // Energy is checked before matching but taken only in StartGame.
        if (!Player.PhyEnough(phy))
        {
            ViewMsg.Open("体力不足", "提示");
            return;
        }
        if (curType == 2)
        {
            // The lambda keeps the cost, so the matched game takes 2 energy.
            ViewPVPMatch.Open(() => StartGame(phy));
        }
        else
        {
            StartGame(phy);
        }
    }

    static void StartGame(int phy)
    {
        Player.ModifyPhy(-phy);
        panel.SetActive(false);
        ViewTitle.Close();
        // Starts whichever controller GameAttribute currently holds; this screen does not set one.
        GameAttribute.curController.GameStart();
    }

    static void ClickRank()
    {
        panel.SetActive(false);
        ViewPVPRank.Open();
    }

    static void ClickBack()
    {
        panel.SetActive(false);
        ViewHome.Open();
    }
}
