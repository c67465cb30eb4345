/*
 * Shows the end-of-match result for PVP. Open displays a waiting message and starts DelayEnd,
 * which polls the shared match AI until the game is over. End then copies both players' score,
 * kills and coins from TallaRenMgr, stops play and calls ShowResult. ShowResult has SetUpUI decide
 * win or loss, grant rewards and fill the labels, then destroys the match AI and pops the result
 * panel in. OpenLastResult reruns End on the stats TallaRenMgr currently holds and retitles the
 * panel. Closing quits the running game through its controller when one is active.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class ViewPVPResult
{
    static GameObject panel = null;
    static GameObject content;
    static GameObject content_msg;

    static int s_p1;
    static int s_p2;
    static int k_p1;
    static int k_p2;
    static int c_p1;
    static int c_p2;
    static Prop p;

    static string n_p1;
    static string n_p2;

    /// <summary>
    /// True from Open until End, while the current game's result is still pending.
    /// </summary>
    static bool lastGameNotEnd = false;

    public static bool LastGameNotEnd
    {
        get { return lastGameNotEnd; }
    }

    public static bool LastGameResultReady = false;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewPVPResult");
        content = panel.transform.Find("content").gameObject;
        content_msg = panel.transform.Find("content_msg").gameObject;

        Button btn_content_msg_close = content_msg.transform.Find("btn_close").GetComponent<Button>();
        btn_content_msg_close.onClick.AddListener(Close);

        Button btn = content.transform.Find("btn_ok").GetComponent<Button>();
        btn.onClick.AddListener(Close);
    }

    public static void Open()
    {
        if (panel == null)
            Init();

        panel.SetActive(true);

        if (n_p1 == string.Empty)
        {
            n_p1 = "我";
        }
        lastGameNotEnd = true;
        ShowWait();
        CoroutineRunner.StartCoroutineRunner(DelayEnd());
    }

    public static void OpenLastResult()
    {
        if (panel == null)
            Init();

        panel.SetActive(true);
        End();
        content.transform.Find("title/text").GetComponent<Text>().text = "上局结算";
    }

    static IEnumerator DelayEnd()
    {
        // Polls every 0.2 seconds; the rival's death also counts as game over, so the loop ends
        // even if the AI never sets the flag itself.
        while (!ViewPVPMatch.pvpAI.isGameEnd)
        {
            if (TallaRenMgr.instance.p2.isDie)
                ViewPVPMatch.pvpAI.isGameEnd = true;
            yield return new WaitForSeconds(0.2f);
        }
        // Short pause before the result is shown.
        yield return new WaitForSeconds(1.5f);
        End();
    }

    public static void End()
    {
        if (panel == null)
            Init();

        n_p1 = TallaRenMgr.instance.p1.nickName;
        n_p2 = TallaRenMgr.instance.p2.nickName;
        s_p1 = TallaRenMgr.instance.p1.score;
        k_p1 = TallaRenMgr.instance.p1.killcount;
        s_p2 = TallaRenMgr.instance.p2.score;
        k_p2 = TallaRenMgr.instance.p2.killcount;
        c_p1 = TallaRenMgr.instance.p1.coin;
        c_p2 = TallaRenMgr.instance.p2.coin;
        TallaRenMgr.instance.isPlaying = false;
     
        // Stops the app from running while unfocused now that the match is over.
        Application.runInBackground = false;

        // These flags are set here and cleared again in ShowResult; each End call also reruns
        // SetUpUI, which grants coins and a prop.
        LastGameResultReady = true;
        lastGameNotEnd = false;

        ShowResult();
    }

    static void SetUpUI()
    {
        // result is 0 for a win, 1 for a loss and 2 for a tie; only a loss gets the empty prop.
        int result = 0;
        if (s_p1 < s_p2)
            result = 1;
        else if (s_p1 == s_p2)
            result = 2;

        if (result == 1)
            p = new Prop(0, string.Empty, 0);
        else
        {
            // The integer Random.Range excludes its maximum, so one of the four listed props is
            // picked and granted through DataProp.
            int pIndex = UnityEngine.Random.Range(0, 4);
            switch (pIndex)
            {
                case 0:
                    p = new Prop(1, "钻石", 5);
                    break;
                case 1:
                    p = new Prop(2, "体力", 2);
                    break;
                case 2:
                    p = new Prop(300, "血瓶", 1);
                    break;
                case 3:
                    p = new Prop(203, "磁铁", 1);
                    break;
                default:
                    p = new Prop(1, "钻石", 5);
                    break;
            }
            DataProp.GetAeward(p);
        }

        content.transform.Find("title/text").GetComponent<Text>().text = "结算";

        content.transform.Find("name/label_p1").GetComponent<Text>().text = n_p1;
        content.transform.Find("name/label_p2").GetComponent<Text>().text = n_p2;

        content.transform.Find("score/p1/score").GetComponent<Text>().text = string.Empty + s_p1;
        content.transform.Find("score/p2/score").GetComponent<Text>().text = string.Empty + s_p2;
        content.transform.Find("kill/p1/score").GetComponent<Text>().text = string.Empty + k_p1;
        content.transform.Find("kill/p2/score").GetComponent<Text>().text = string.Empty + k_p2;
        content.transform.Find("gold/p1/score").GetComponent<Text>().text = string.Empty + c_p1;
        content.transform.Find("gold/p2/score").GetComponent<Text>().text = string.Empty + c_p2;

        content.transform.Find("name/win").gameObject.SetActive(false);
        content.transform.Find("name/loss").gameObject.SetActive(false);

        // Only a strictly higher score takes this branch, so a tie, which was granted a prop
        // above, still shows the loss panel and halved coins.
        if (s_p1 > s_p2)
        {
            content.transform.Find("reward/reward2").gameObject.SetActive(true);
            content.transform.Find("reward/reward1/text").GetComponent<Text>().text = "胜利金币加倍！";
            content.transform.Find("reward/reward2/icon").GetComponent<Image>().sprite = GameRes.GetIcon(p.id);
            content.transform.Find("reward/reward2/num").GetComponent<Text>().text = "X" + p.num;
            // A win credits double the match coins: 30 collected gives 60.
            content.transform.Find("reward/reward1/num").GetComponent<Text>().text = "X" + c_p1 * 2;

            Player.ModifyCoin(c_p1 * 2);
            content.transform.Find("name/win").gameObject.SetActive(true);
        }
        else
        {
            content.transform.Find("reward/reward2").gameObject.SetActive(false);
            content.transform.Find("reward/reward1/text").GetComponent<Text>().text = "失败金币减半";
            // A loss uses integer division, so 7 coins gives 3.
            content.transform.Find("reward/reward1/num").GetComponent<Text>().text = "X" + c_p1 / 2;
            Player.ModifyCoin(c_p1 / 2);
            content.transform.Find("name/loss").gameObject.SetActive(true);
        }
    }

    static void ShowResult()
    {
        panel.SetActive(true);
        SetUpUI();

        // Destroys the match AI only after End has read the stats, then clears both flags.
        ViewPVPMatch.pvpAI.Destory();
        lastGameNotEnd = false;
        LastGameResultReady = false;

        content_msg.SetActive(false);
        content.SetActive(true);
        content.transform.localScale = Vector3.zero;
        // SetUpdate(true) runs the pop-in on unscaled time, so it still plays when timeScale is
        // zero.
        content.transform.DOScale(Vector3.one, 0.35f).SetUpdate(true);
    }

    static void ShowWait()
    {
        content.SetActive(false);
        content_msg.SetActive(true);
        content_msg.transform.localScale = Vector3.zero;
        content_msg.transform.DOScale(Vector3.one, 0.35f).SetUpdate(true);
    }

    static void Close()
    {
        panel.SetActive(false);
        if (GameAttribute.InGame)
            GameAttribute.curController.GameQuit();
    }
}
