/*
 * Runs the PVP matchmaking screen. Open shows the panel and starts the Rolling coroutine, which
 * animates the VS badge and cycles rival portraits until a match callback sets the shared
 * isMatched flag. The match source decides pvpMode and pvpAI, which other screens read afterwards,
 * and the rival's name and hero are then filled in. delayStart either hands over to the caller's
 * callback or leaves the room, and Close cancels from any point. All state is static and is built
 * once by Init on the first Open.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ViewPVPMatch
{
    /// <summary>
    /// Rival hero after a match: read from the portrait sprite name in fake matches and from the
    /// room peer in real ones.
    /// </summary>
    public static int heroId;

    static GameObject panel;
    static GameObject content;

    static Button btn_cancel;

    static Text state;

    static UnityAction callback;
    static bool isMatched = false;

    static Image p1;
    static Image p2;

    static Transform vs;
    static Transform bg_circle;

    public static PVPAI pvpAI;
    public static PVPMode pvpMode;

    static Coroutine rollCoroutine;
    static Coroutine delayStartCoroutine;

    static string myName = string.Empty;
    public static string playerName = string.Empty;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewPVPMatch");

        content = panel.transform.Find("content").gameObject;
        btn_cancel = content.transform.Find("btn_cancel").GetComponent<Button>();
        btn_cancel.onClick.AddListener(Close);

        state = content.transform.Find("state/label").GetComponent<Text>();

        p1 = content.transform.Find("Hero/hero_p1/icon").GetComponent<Image>();
        p2 = content.transform.Find("Hero/hero_p2/icon").GetComponent<Image>();

        myName = TallaRenMgr.instance.p1.nickName;
        myName = "我";
        TallaRenMgr.instance.p1.nickName = "我";
        content.transform.Find("Hero/hero_p1/name").GetComponent<Text>().text = myName;
        bg_circle = content.transform.Find("Hero/vs_bg/vs_bg1").transform;
        vs = content.transform.Find("Hero/vs_bg/vs").transform;

        // Gives pvpAI a value from the start, since Close calls Destory on it even if no match has
        // resolved yet.
        pvpAI = new PVPAI();
    }

    static IEnumerator Rolling()
    {
        // Sets how long the portrait cycling takes to slow down, picked between 2 and 4 seconds.
        float rollingTime = UnityEngine.Random.Range(2f, 4f);

        bg_circle.localRotation = Quaternion.identity;
        bg_circle.DORotate(new Vector3(0f, 0f, -360f), 2f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1);

        vs.localScale = Vector3.one;
        vs.DOScale(new Vector3(1.1f, 1.1f, 1), 0.5f).SetLoops(-1, LoopType.Yoyo);

        float changeInterval = 0.01f;
        float changeTime = 0;
        int imgIndex = 0;
        // Tweens changeInterval from 0.01 to 0.1 seconds over rollingTime, so portraits swap
        // almost every frame at first and about ten times a second at the end.
        DOTween.To(() => { return changeInterval; }, x => changeInterval = x, 0.1f, rollingTime).SetEase(Ease.InOutSine);

        pvpMode = PVPMode.None;

        // The first callback handles a real opponent and the second a fallback AI; whichever fires
        // sets isMatched, picks pvpAI and destroys the other AI instance.
        RealPVPAI.Instance.StartMatch(()=> {
            isMatched = true;
            pvpAI = RealPVPAI.Instance;
            pvpMode = PVPMode.RealPVP;
            FakePVPAI.Instance.Destory();
        },()=> {
            isMatched = true;
            pvpAI = FakePVPAI.Instance;
            pvpMode = PVPMode.FakePVP;
            pvpAI.rival_name = DataRank.RandomName();
            RealPVPAI.Instance.Destory();
        });

        while (!isMatched)
        {
            // Yields one frame; deltaTime accumulates until it passes the current interval, then
            // the next of five heads (indices 0 to 4) is shown.
            yield return 1;
            changeTime += Time.deltaTime;
            if (changeTime > changeInterval)
            {
                p2.sprite = GameRes.GetHeroHead(imgIndex);
                imgIndex++;
                if (imgIndex >= 5)
                    imgIndex = 0;
                changeTime = 0;
            }
        }
        // Stops the circle and VS loops before the rival is revealed.
        RollStop();

        // A nickname already on the room peer is kept; otherwise the AI's rival name is used and
        // written back so later screens see it.
        if (TallaRenMgr.instance.p2.nickName != null)
        {
            playerName = TallaRenMgr.instance.p2.nickName;
        }
        else
        {
            playerName = pvpAI.rival_name;
            TallaRenMgr.instance.p2.nickName = playerName;
        }
        // In fake matches the hero is whatever portrait the roll stopped on: its sprite name is
        // parsed and offset by 1000, so a sprite named 1003 gives heroId 3.
        if (pvpMode == PVPMode.FakePVP)
            heroId = int.Parse(p2.sprite.name) - 1000;
        else if (pvpMode == PVPMode.RealPVP)
        {
            heroId = TallaRenMgr.instance.p2.heroId;
            p2.sprite = GameRes.GetHeroHead(heroId);
        }
        content.transform.Find("Hero/hero_p2/name").GetComponent<Text>().text = playerName;

        Debug.LogError("name=" + playerName + ",heroid=" + pvpAI.rival_heroid);

        yield return new WaitForSeconds(1);

        state.text = "匹配成功！开始对战...";

        // delayStart waits one second, which lets the VS badge shrink from 4x back to normal size
        // before the handover.
        delayStartCoroutine = CoroutineRunner.StartCoroutineRunner(delayStart());
        vs.localScale = new Vector3(4, 4, 1);
        vs.DOScale(Vector3.one, 0.3f);
    }

    static IEnumerator delayStart()
    {
        yield return new WaitForSeconds(1);
        // A fake match always proceeds; a real one proceeds only if the peer entered the room,
        // otherwise the room is left and the AI destroyed without calling back.
        if(pvpMode == PVPMode.FakePVP)
            if(callback!=null)
                callback();
        if (pvpMode == PVPMode.RealPVP)
        {
            if (TallaRenMgr.instance.p2.isEnterRoom)
            {
                if (callback != null)
                    callback();
            }
            else
            {
                TallaRenMgr.instance.LeaveRoom();
                pvpAI.Destory();
            }
        }
        // Hides the panel and stops the rolling coroutine and tweens in case any are still
        // running.
        panel.SetActive(false);
        CoroutineRunner.StopRunner(rollCoroutine);
        RollStop();
        if (!isMatched)
            TallaRenMgr.instance.LeaveRoom();
    }

    public static void Open(UnityAction closeCallback = null)
    {
        if (panel == null)
            Init();

        panel.SetActive(true);

        p1.sprite = GameRes.GetHeroHead(HeroAgent.ID);
        content.transform.Find("Hero/hero_p2/name").GetComponent<Text>().text = string.Empty;
        state.text = "正在匹配你的对手...";

        callback = closeCallback;

        // Reset before starting Rolling; a flag left true from the previous match would end the
        // loop at once.
        isMatched = false;
        rollCoroutine = CoroutineRunner.StartCoroutineRunner(Rolling());
    }

    static void Close()
    {
        // Cancel path for the button: stops both coroutines so no later callback fires, kills
        // tweens, leaves the room and destroys whichever AI is current.
        panel.SetActive(false);

        CoroutineRunner.StopRunner(rollCoroutine);
        if (delayStartCoroutine != null)
        {
            CoroutineRunner.StopRunner(delayStartCoroutine);
            delayStartCoroutine = null;
        }
        RollStop();

        TallaRenMgr.instance.LeaveRoom();
        pvpAI.Destory();
    }

    static void RollStop()
    {
        // Kills every tween whose target is the circle or the VS badge, including the infinite
        // loops started in Rolling.
        bg_circle.DOKill();
        vs.DOKill();
    }
}
