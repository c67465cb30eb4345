/*
 * Shows the end-of-round result panel, built from its prefab the first time it opens. Both public
 * openers first call Open, which shows the panel and fills the score, coin and bonus lines.
 * OpenVictory and OpenFail then set the title and show or hide the star and kill lines. The back
 * button hides the panel and asks GameAttribute.curController to quit the round.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 结算界面：胜利显示星级、积分、击杀、金币；失败显示积分和金币。返回即退出本局
/// </summary>
public class ViewResult
{
    static GameObject panel;
    static Text title;
    static Text star;
    static Text score;
    static Text kill;
    static Text coin;
    static Text plus;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewResult");
        title = panel.transform.Find("title").GetComponent<Text>();
        star = panel.transform.Find("star").GetComponent<Text>();
        score = panel.transform.Find("score").GetComponent<Text>();
        kill = panel.transform.Find("kill").GetComponent<Text>();
        coin = panel.transform.Find("coin").GetComponent<Text>();
        plus = panel.transform.Find("plus").GetComponent<Text>();
        panel.transform.Find("btn_back").GetComponent<Button>().onClick.AddListener(ClickBack);
    }

    /// <summary>
    /// archiveInfo 为 {1, 积分, 击杀数}
    /// </summary>
    public static void OpenVictory(int starNum, int scoreNum, int coinNum, int[] archiveInfo, Level level, int plusScoreRate)
    {
        Open(scoreNum, coinNum, plusScoreRate);
        title.text = "第" + level.fileID + "关 闯关成功";
        star.gameObject.SetActive(true);
        // starNum must lie between 0 and 3. For example, 2 gives "★★☆". A value above 3 makes the
        // hollow count negative, and new string then throws.
        star.text = new string('★', starNum) + new string('☆', 3 - starNum);
        kill.gameObject.SetActive(true);
        kill.text = "击杀：" + archiveInfo[2];
    }

    public static void OpenFail(int scoreNum, int coinNum, int plusScoreRate)
    {
        Open(scoreNum, coinNum, plusScoreRate);
        title.text = GameAttribute.gameType == GameAttribute.GameType.CLASSIC ? "游戏结束" : "闯关失败";
        star.gameObject.SetActive(false);
        kill.gameObject.SetActive(false);
    }

    /// <summary>
    /// The public openers call this before they touch title, star or kill, so those fields have
    /// been found by Init first.
    /// </summary>
    static void Open(int scoreNum, int coinNum, int plusScoreRate)
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        score.text = "积分：" + scoreNum;
        coin.text = "金币：" + coinNum;
        plus.text = "英雄积分加成：" + plusScoreRate + "%";
    }

    static void ClickBack()
    {
        panel.SetActive(false);
        GameAttribute.curController.GameQuit();
    }
}
