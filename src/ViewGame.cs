/*
 * Runs the in-game HUD as a static view that is built on first use: Open calls Init once to cache
 * widgets from the "ViewGame" panel, resets the counters, then picks one of four layouts from
 * GameAttribute.gameType. Gameplay code then pushes state in through the public Update*, Reach*,
 * power-up icon and skill methods, which only write to the cached widgets, so Open must run before
 * any of them. Button listeners wired in Init send pause, restart, quit, power-up and skill taps
 * back to GameAttribute.curController, HeroAgent, the shop, the gift-bag views and PVPController.
 * Every widget reference is a static field shared by all calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 游戏界面
/// </summary>
public class ViewGame
{
    /// <summary>
    /// Stays null until Init runs; Open checks it to decide whether the widget references still
    /// need to be cached.
    /// </summary>
    private static GameObject panel;
    private static GameObject dialogs;

    //暂停
    private static GameObject pause_dialog;

    private static Image goImage;

    private static Image maxHP;
    private static Image curHP;
    private static Image hpRed;
    private static Image hpGold;
    /// <summary>
    /// HP points drawn per 71-unit-wide cell: 200 for the red bar, 400 for the gold bar after
    /// HPCellEVO, and 200 again after HPCellReset.
    /// </summary>
    private static int hpCellValue = 200;
    private static Image skillIcon;
    private static Image skillCool;

    //暂停
    private static Button btn_pause;

    //分数及道具
    private static Text scoreLabel;

    private static Text coinLabel;
    private static Text diamondLabel;
    private static Transform coinIcon;

    //目标
    private static Transform goal;

    private static GameObject goalPass;

    private static Text passScoreLabel;

    private static Text passKillLabel;

    //分数达成
    private static GameObject passScoreGet;

    //消灭目标达成
    private static GameObject passKillGet;

    //pvp目标
    private static GameObject goalPvp;

    private static Text pvpMeScoreLabel;
    private static Text pvpPlayerScoreLabel;

    //rush目标
    private static GameObject goalRush;

    private static Image rushSValue;
    private static Image rushMValue;
    private static Image rushLValue;
    private static Text rushCount;

    //底部
    private static Transform buttom;

    //蓝条
    private static GameObject mpBar;

    //奔跑
    private static Image runBarValue;

    //道具
    private static Transform left;

    private static Transform right;
    private static GameObject runBar;
    private static GameObject p2HintUp;
    private static GameObject p2HintDown;
    //道具 end

    //道具parent
    private static Transform powerupParent;
    private static GameObject powerupItem;
    /// <summary>
    /// Power-up ids in the same order as the children of left; RefreshPowerUpNum pairs entry i with
    /// child i, so both lists must keep matching order.
    /// </summary>
    private static int[] powerUps = new int[] {300, 203, 302, 204};
    /// <summary>
    /// Icons now shown under powerupParent, in display order; each is named with its id as a string
    /// so getIndex can find it again.
    /// </summary>
    private static List<GameObject> curPowerUpItemList = new List<GameObject>();

    //道具 end
    private static GameObject skill1;
    /// <summary>
    /// A skill slot holds a skill while its "bg" child is active; GetSkillProp fills it and the
    /// click handlers empty it.
    /// </summary>
    private static GameObject skill2;

    /// <summary>
    /// Caches widgets by hierarchy path and adds the button listeners; it should run only once,
    /// since each call adds the same listeners again.
    /// </summary>
    private static void Init()
    {
        panel = ViewRoot.GetPanel("ViewGame");

        Transform top_left = panel.transform.Find("top_left");
        btn_pause = top_left.Find("btn_pause").GetComponent<Button>();
        btn_pause.onClick.AddListener(ClickPause);
        maxHP = top_left.Find("hp").GetComponent<Image>();
        hpRed = top_left.Find("hp/value_red").GetComponent<Image>();
        hpGold = top_left.Find("hp/value_gold").GetComponent<Image>();
        skillIcon = top_left.Find("skill").GetComponent<Image>();
        skillCool = skillIcon.transform.Find("cool").GetComponent<Image>();

        Transform top_right = panel.transform.Find("top_right");
        scoreLabel = top_right.Find("score/value").GetComponent<Text>();
        coinLabel = top_right.Find("coin/value").GetComponent<Text>();
        diamondLabel = top_right.Find("diamond/value").GetComponent<Text>();

        coinIcon = top_right.Find("coin/icon");
        // Turns the coin icon's world position into a screen point, then scales it to a 720x1280
        // reference; e.g. x 540 on a 1080-wide screen gives 720 * 0.5 = 360, times
        // ViewWidget.scaleRatex. It is computed once here and returned by CoinPos.
        coinPos = Camera.main.WorldToScreenPoint(coinIcon.position);
        coinPos = new Vector3(720 * (coinPos.x / Screen.width) * ViewWidget.scaleRatex, 1280 * (coinPos.y / Screen.height), 0);

        //goal
        goal = top_right.Find("goal");
        goalPass = goal.Find("pass").gameObject;
        passScoreLabel = goalPass.transform.Find("score/value").GetComponent<Text>();
        passKillLabel = goalPass.transform.Find("kill/value").GetComponent<Text>();
        passScoreGet = goalPass.transform.Find("score/get").gameObject;
        passKillGet = goalPass.transform.Find("kill/get").gameObject;

        goalPvp = goal.Find("pvp").gameObject;
        pvpMeScoreLabel = goalPvp.transform.Find("me/value").GetComponent<Text>();
        pvpPlayerScoreLabel = goalPvp.transform.Find("player/value").GetComponent<Text>();

        goalRush = goal.Find("rush").gameObject;
        rushSValue = goalRush.transform.Find("bar/1").GetComponent<Image>();
        rushMValue = goalRush.transform.Find("bar/2").GetComponent<Image>();
        rushLValue = goalRush.transform.Find("bar/3").GetComponent<Image>();
        rushCount = goalRush.transform.Find("value").GetComponent<Text>();

        dialogs = panel.transform.Find("dialogs").gameObject;
        pause_dialog = dialogs.transform.Find("pause_dialog").gameObject;
        Button btn_quit = pause_dialog.transform.Find("btn_quit").GetComponent<Button>();
        Button btn_restart = pause_dialog.transform.Find("btn_restart").GetComponent<Button>();
        Button btn_continue = pause_dialog.transform.Find("btn_continue").GetComponent<Button>();
        btn_quit.onClick.AddListener(ClickQuit);
        btn_restart.onClick.AddListener(ClickReStart);
        btn_continue.onClick.AddListener(ClickContinue);

        goImage = dialogs.transform.Find("go").GetComponent<Image>();

        //绿条
        Transform right = panel.transform.Find("right");
        runBar = right.Find("run_bar").gameObject;
        runBarValue = right.Find("run_bar/value").GetComponent<Image>();
        p2HintUp = right.transform.Find("p2HintUp").gameObject;
        // Both hints start hidden until SetP2HintUp or SetP2HintDown turns them on.
        p2HintUp.SetActive(false);
        p2HintDown = right.transform.Find("p2HintDown").gameObject;
        p2HintDown.SetActive(false);

        buttom = panel.transform.Find("buttom");
        mpBar = buttom.Find("mp_bar").gameObject;
        mpBarValue = buttom.Find("mp_bar/value").GetComponent<Image>();

        powerupParent = buttom.Find("powerupParent");
        powerupItem = buttom.Find("powerupItem").gameObject;
        // Hidden template that AddPowerUpIcon clones for each active power-up.
        powerupItem.SetActive(false);

        left = panel.transform.Find("left");
        // Every child of left needs a Button, and its name must carry the power-up id after an
        // 8-character prefix, as ClickUsePowerUp parses it.
        foreach (Transform a in left)
        {
            Button btn = a.GetComponent<Button>();
            btn.onClick.AddListener(ClickUsePowerUp);
        }

        skill1 = right.Find("skill1").gameObject;
        skill2 = right.Find("skill2").gameObject;
        // The listener sits on the "bg" child, which is only active while the slot holds a skill.
        skill1.transform.Find("bg").GetComponent<Button>().onClick.AddListener(OnSkill1Click);
        skill2.transform.Find("bg").GetComponent<Button>().onClick.AddListener(OnSkill2Click);
    }

    private static void StyleDefault()
    {
        btn_pause.enabled = true;

        // Each Style method first hides every goal panel so that the panel of an earlier mode does
        // not stay visible, then turns on the one it needs.
        foreach (Transform item in goal)
        {
            item.gameObject.SetActive(false);
        }

        goalPass.SetActive(true);
        left.gameObject.SetActive(true);

        //设置值
        Level info = DataLevel.Current.GetLevel(GameAttribute.CurLevelID);
        passScoreGet.SetActive(false);
        passKillGet.SetActive(false);
        passScoreLabel.text = 0 + "/" + info.goal[1];
        passKillLabel.text = 0 + "/" + info.goal[2];

        skill1.SetActive(false);
        skill2.SetActive(false);
    }

    private static void StylePVP()
    {
        // Only the Button component is disabled, so the pause icon stays visible but ignores taps
        // during PVP.
        btn_pause.enabled = false;

        foreach (Transform item in goal)
        {
            item.gameObject.SetActive(false);
        }

        goalPvp.SetActive(true);
        left.gameObject.SetActive(true);

        //设置值
        pvpMeScoreLabel.text = "0";
        pvpPlayerScoreLabel.text = "0";

        goalPvp.transform.Find("me/name").GetComponent<Text>().text = "我";
        goalPvp.transform.Find("player/name").GetComponent<Text>().text = TallaRenMgr.instance.p2.nickName;

        // The run bar is hidden here; Open shows it again for every other mode.
        runBar.gameObject.SetActive(false);

        skill1.SetActive(true);
        skill2.SetActive(true);
    }

    /// <summary>
    /// Classic mode shows no goal panel at all.
    /// </summary>
    private static void StyleCLASSIC()
    {
        btn_pause.enabled = true;

        foreach (Transform item in goal)
        {
            item.gameObject.SetActive(false);
        }

        left.gameObject.SetActive(true);

        skill1.SetActive(false);
        skill2.SetActive(false);
    }

    private static void StyleRush()
    {
        btn_pause.enabled = true;

        foreach (Transform item in goal)
        {
            item.gameObject.SetActive(false);
        }

        goalRush.SetActive(true);
        left.gameObject.SetActive(true);

        // These resets matter because UpdateGoalRushKill writes the second and third bars only
        // after the count passes the earlier goal.
        rushSValue.fillAmount = 0;
        rushMValue.fillAmount = 0;
        rushLValue.fillAmount = 0;
        rushCount.text = "0";

        skill1.SetActive(false);
        skill2.SetActive(false);
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }

        panel.SetActive(true);

        //设置值
        scoreLabel.text = "0";
        coinLabel.text = "0";
        diamondLabel.text = "0";
        runBarValue.fillAmount = 0;
        // 30 is the empty width of the MP bar, matching 30 + 320 * value with value 0 in
        // UpdateMpBar.
        mpBarValue.rectTransform.sizeDelta = new Vector2(30, 34);

        // Turned on again on every Open because StylePVP hides it.
        runBar.SetActive(true);
        //目标
        if (GameAttribute.gameType == GameAttribute.GameType.CLASSIC)
        {
            StyleCLASSIC();
        }
        else if (GameAttribute.gameType == GameAttribute.GameType.PVP)
        {
            StylePVP();
        }
        else if (GameAttribute.gameType == GameAttribute.GameType.RUSH)
        {
            StyleRush();
        }
        else
        {
            StyleDefault();
        }

        RefreshPowerUpNum();
        ShowSkillIcon();
        // Both PVP skill slots start empty on every Open.
        skill1.transform.Find("bg").gameObject.SetActive(false);
        skill2.transform.Find("bg").gameObject.SetActive(false);
    }

    public static void ShowSkillIcon()
    {
        // The skill icon id is 400 plus the hero id; e.g. hero 2 loads icon 402.
        skillIcon.sprite = GameRes.GetIcon(400 + HeroAgent.ID);
        skillCool.fillAmount = 0;

        Text label = skillIcon.transform.Find("label").GetComponent<Text>();
        switch (HeroAgent.ID)
        {
            case 0: label.text = "消灭奖励"; break;
            case 1: label.text = "二段跳"; break;
            case 2: label.text = "护盾"; break;
            case 3: label.text = "金币加成"; break;
            // Heroes 3 and 4 share a label, and any unlisted id gets the same label as hero 0.
            case 4: label.text = "金币加成"; break;
            default: label.text = "消灭奖励"; break;
        }
    }

    private static void RefreshPowerUpNum()
    {
        Debug.Log("RefreshPowerUpNum");
        for (int i = 0; i < powerUps.Length; i++)
        {
            int id = powerUps[i];
            int num = DataPowerUp.GetPowerUp(id).num;
            Transform bg = left.GetChild(i);
            bg.Find("value").GetComponent<Text>().text = num.ToString();
            // When the power-up is out of stock, NetTimeUtil.doubleBlack decides whether the price
            // tag shows; while any remain, it is always hidden.
            if (num <= 0)
            {
                bg.Find("price").gameObject.SetActive(NetTimeUtil.doubleBlack);
            }
            else
            {
                bg.Find("price").gameObject.SetActive(false);
            }
        }
    }

    public static void Close()
    {
        panel.SetActive(false);
    }

    private static void ClickPause()
    {
        dialogs.SetActive(true);
        pause_dialog.SetActive(true);
        // Shows the pause dialog, then pauses the controller and the Android interface and mutes
        // the music; CloseDialog hides the dialog and unmutes.
        GameAttribute.curController.GamePause();
        AndroidInterface.Instance.GamePause();
        SoundManage.SetPauseBGMMute(true);
    }

    private static void ClickContinue()
    {
        CloseDialog();
        GameAttribute.curController.CancelPause();
    }

    private static void ClickReStart()
    {
        // Stamina cost of a restart: 1 by default, 2 in PVP, 3 in HARD. If Player.PhyEnough is
        // false, the dialog stays open and nothing else happens.
        int phy = 1;
        if (GameAttribute.gameType == GameAttribute.GameType.PVP)
        {
            phy = 2; //pvp的体力消耗
        }
        else if (GameAttribute.gameType == GameAttribute.GameType.HARD)
        {
            phy = 3;
        }
        if (Player.PhyEnough(phy))
        {
            CloseDialog();
            GameAttribute.curController.GameReStart();
            // Stamina is taken only after GameReStart has been called.
            Player.ModifyPhy(-phy);
        }
    }

    private static void ClickQuit()
    {
        CloseDialog();
        GameAttribute.curController.GameQuit();
    }

    public static void ShowReviveDialog(string tip)
    {
        // ViewGame is not a MonoBehaviour, so the delayed coroutine runs through CoroutineRunner;
        // the revive pack opens one second later.
        CoroutineRunner.StartCoroutineRunner(DelayShow(tip));
    }

    private static IEnumerator DelayShow(string tip)
    {
        yield return new WaitForSeconds(1f);
        ViewGiftbag.OpenRevivePack(1, ClickCancelRevive, tip);
    }

    /// <summary>
    /// Passed to the revive pack as its cancel callback: it closes the dialogs and ends the run.
    /// </summary>
    private static void ClickCancelRevive()
    {
        CloseDialog();
        GameAttribute.curController.End();
    }

    private static void CloseDialog()
    {
        pause_dialog.SetActive(false);
        goImage.gameObject.SetActive(false);
        dialogs.SetActive(false);
        SoundManage.SetPauseBGMMute(false);
    }

    public static void UpdateScore(int value)
    {
        scoreLabel.text = value.ToString();
    }

    public static void UpdateGoalScore(string value)
    {
        passScoreLabel.text = value;
    }

    public static void UpdateGoalKill(string value)
    {
        passKillLabel.text = value;
    }

    public static void UpdatePVPScore(int meScore, int playerScore)
    {
        pvpMeScoreLabel.text = meScore.ToString();
        pvpPlayerScoreLabel.text = playerScore.ToString();
    }

    public static void UpdateGoalRushKill(int killCount, int[] goals)
    {
        // Example with goals {10, 30, 60} and 20 kills: the first bar gets 2.0, which Image clamps
        // to 1; a = 10, so the second bar gets 10 / 20 = 0.5; b = -10, so the third bar keeps its
        // old value.
        rushSValue.fillAmount = killCount * 1.0f / goals[0];

        int a = killCount - goals[0];
        if (a > 0)
        {
            rushMValue.fillAmount = a * 1.0f / (goals[1] - goals[0]);
        }

        int b = killCount - goals[1];
        if (b > 0)
        {
            rushLValue.fillAmount = b * 1.0f / (goals[2] - goals[1]);
        }

        rushCount.text = killCount.ToString();
    }

    public static void ReachGoalScore()
    {
        passScoreGet.SetActive(true);
    }

    public static void ReachGoalKill()
    {
        passKillGet.SetActive(true);
    }

    public static void UpdateCoin(int value)
    {
        coinLabel.text = value.ToString();
        // A new punch is skipped while one is playing, so quick coin updates don't stack scale
        // changes.
        if (coinTween != null && coinTween.IsPlaying())
        {
            return;
        }
        coinTween = coinIcon.DOPunchScale(new Vector2(0.2f, 0.2f), 0.15f, 3, 1);
    }

    private static Tweener coinTween;
    private static Vector3 coinPos;

    public static Vector3 CoinPos()
    {
        return coinPos;
    }

    public static void UpdateDiamond(int value)
    {
        diamondLabel.text = value.ToString();
    }

    public static void UpdateHP(float curValue, float maxValue)
    {
        // Width is cells times 71: with a max of 600 on 200-point cells, 600 / 200 * 71 = 213; on
        // 400-point cells it is 106.5. curHP is set only by HPCellEVO or HPCellReset, so one of
        // them must run before the first UpdateHP.
        maxHP.rectTransform.sizeDelta = new Vector2(maxValue / hpCellValue * 71, 63);
        curHP.rectTransform.sizeDelta = new Vector2(curValue / hpCellValue * 71, 63);
    }

    public static void HPCellEVO()
    {
        hpCellValue = 400;
        curHP = hpGold;
        hpGold.gameObject.SetActive(true);
        hpRed.gameObject.SetActive(false);
    }

    public static void HPCellReset()
    {
        hpCellValue = 200;
        curHP = hpRed;
        hpGold.gameObject.SetActive(false);
        hpRed.gameObject.SetActive(true);
    }

    public static void UpdateRunBar(float value)
    {
        runBarValue.fillAmount = value;
    }

    private static Image mpBarValue;

    public static void UpdateMpBar(float mp, float value)
    {
        // value is the fill fraction: 0.5 gives 30 + 160 = 190 units. Above 100 mp the bar is
        // white with its text shown, and above 0.98 fill it also shows "power" and pulses the
        // text; at 100 or below it is red with both hidden.
        mpBarValue.rectTransform.sizeDelta = new Vector2(30 + 320 * value, 34);
        if (mp > 100)
        {
            mpBar.transform.Find("text").gameObject.SetActive(true);
            mpBarValue.color = Color.white;
            if (value > 0.98f)
            {
                mpBar.transform.Find("power").gameObject.SetActive(true);
                TweenText();
            }
            else
            {
                mpBar.transform.Find("power").gameObject.SetActive(false);
            }
        }
        else
        {
            mpBar.transform.Find("power").gameObject.SetActive(false);
            mpBar.transform.Find("text").gameObject.SetActive(false);
            mpBarValue.color = Color.red;
        }
    }

    private static Tweener tween;

    private static void TweenText()
    {
        // If the pulse is still playing, it is not restarted. A pulse is 10 yoyo loops of 0.15 s,
        // about 1.5 s, and the scale is set back to 1 first so each pulse starts from normal size.
        if (tween != null && tween.IsPlaying())
        {
            return;
        }
        mpBar.transform.Find("text").localScale = Vector3.one;
        tween = mpBar.transform.Find("text")
            .DOScale(new Vector3(1.2f, 1.2f, 1), 0.15f).SetLoops(10, LoopType.Yoyo);
    }

    private static void ClickUsePowerUp()
    {
        // The tapped button is read from the EventSystem's selected object; e.g.
        // "powerUp_204".Substring(8) leaves "204".
        string name = EventSystem.current.currentSelectedGameObject.name;
        int id = int.Parse(name.Substring(8));

        int num = DataPowerUp.GetPowerUp(id).num;
        // With stock left, the power-up is used, logged and recounted. Without stock, id 204 and
        // every other id each have their own purchase path, and both pass RefreshPowerUpNum as the
        // callback so the counts update after a purchase.
        if (num > 0)
        {
            HeroAgent.UsePowerUp(id, false);
            UmengAnalyze(id);
            RefreshPowerUpNum();
        }
        else
        {
            if (id == 204)
            {
                // NetTimeUtil.doubleBlack chooses a direct DataShop.Buy instead of opening a
                // gift-bag view.
                if (NetTimeUtil.doubleBlack)
                {
                    DataShop.Buy("DDXZ.And.V1.GiftPack2", 0, RefreshPowerUpNum);
                }
                else
                {
                    ViewGiftbag.OpenCallMechaPack(RefreshPowerUpNum); //礼包
                }
            }
            else
            {
                if (NetTimeUtil.doubleBlack)
                {
                    DataShop.Buy("DDXZ.And.V1.GiftPack4", 0, RefreshPowerUpNum);

                }
                else
                {
                    ViewGiftbag.OpenPropPack(RefreshPowerUpNum); //礼包
                }
            }
        }
    }

    private static void UmengAnalyze(int id)
    {
        // Sends an analytics use event with a readable name per id, falling back to "unknow_" plus
        // the id, together with the item price.
        int price = DataPowerUp.GetPowerUp(id).price;
        string name = "unknow_" + id;
        switch (id)
        {
            case 300:
                name = "blood_vial";
                break;
            case 203:
                name = "magnet";
                break;
            case 302:
                name = "stroke";
                break;
            case 204:
                name = "mecha";
                break;
        }

        Umeng.GA.Use(name, 1, price);
    }

    public static void AddPowerUpIcon(int id)
    {
        GameObject item = GameObject.Instantiate(powerupItem);
        item.SetActive(true);
        item.transform.SetParent(powerupParent);
        // Each icon sits 95 units right of the one before it; e.g. the third icon lands at x =
        // 190.
        item.transform.localPosition = new Vector3(95 * curPowerUpItemList.Count, 0, 0);
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.identity;
        item.transform.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(1000 + id);
        // The name is set to the id string because getIndex matches icons by name.
        item.name = string.Empty + id;
        curPowerUpItemList.Add(item);
    }

    private static int getIndex(int id)
    {
        // Scans in display order and returns the first icon whose name is the id, or -1 if there
        // is none.
        for (int i = 0; i < curPowerUpItemList.Count; i++)
        {
            if (curPowerUpItemList[i].name == string.Empty + id)
            {
                return i;
            }
        }
        return -1;
    }

    public static void RemovePowerUpIcon(int id)
    {
        // The index is looked up twice, and the list does not change in between, so both lookups
        // give the same entry; taking it out of the list stops later cooldown updates from
        // reaching it.
        GameObject.Destroy(curPowerUpItemList[getIndex(id)]);
        curPowerUpItemList.RemoveAt(getIndex(id));

        for (int i = 0; i < curPowerUpItemList.Count; i++)
        {
            // Survivors are repacked 95 units apart, as AddPowerUpIcon places new icons.
            curPowerUpItemList[i].transform.localPosition = new Vector3(95 * i, 0, 0);
        }
    }

    public static void UpdatePowerUpCool(int id, float value)
    {
        // Sets the cooldown overlay fill of the icon whose name matches the id.
        curPowerUpItemList[getIndex(id)].transform.Find("cool").GetComponent<Image>().fillAmount = value;
    }

    //update current skill cool
    public static void UpdateSkillCool(float value)
    {
        skillCool.fillAmount = value;
    }

    /// <summary>
    /// The image fades in over 0.1 s while shrinking from 5x to 1.5x over 0.2 s. After a one-second
    /// delay it grows back to 5x and fades out over 0.3 s, then hides itself.
    /// </summary>
    public static void ShowGo()
    {
        dialogs.SetActive(true);
        goImage.gameObject.SetActive(true);
        goImage.color = new Color(1, 1, 1, 0);
        goImage.DOFade(1, 0.1f);
        goImage.transform.localScale = new Vector2(5, 5);
        goImage.transform.DOScale(new Vector3(1.5f, 1.5f), 0.2f).SetEase(Ease.OutQuad);
        goImage.transform.DOScale(new Vector2(5, 5), 0.3f).SetDelay(1);
        goImage.DOFade(0, 0.3f).SetDelay(1).OnComplete(() =>
        {
            goImage.gameObject.SetActive(false);
        });
    }

    public static void SetCallPowerUpShow(bool value)
    {
        // Shows or hides the id 204 button among the left-side power-ups.
        left.Find("powerUp_204").gameObject.SetActive(value);
    }

    public static void SetP2HintUp(bool active, int heroIconIndex = 0)
    {
        // The head sprite is set even when the hint is being hidden.
        p2HintUp.transform.Find("heroIcon").GetComponent<Image>().sprite = GameRes.GetHeroHead(heroIconIndex);
        p2HintUp.SetActive(active);
    }

    public static void SetP2HintDown(bool active, int heroIconIndex = 0)
    {
        p2HintDown.transform.Find("heroIcon").GetComponent<Image>().sprite = GameRes.GetHeroHead(heroIconIndex);
        p2HintDown.SetActive(active);
    }

    public static void GetSkillProp()
    {
        // Fills skill1 if it is empty; otherwise it puts the skill in skill2, replacing the icon
        // there if that slot was already filled. The integer Random.Range excludes its upper
        // bound, so the index is 1 to 5.
        if (!skill1.transform.Find("bg").gameObject.activeSelf)
        {
            skill1.transform.Find("bg").gameObject.SetActive(true);
            int random = UnityEngine.Random.Range(1, 6);

            skill1.transform.Find("bg/icon").GetComponent<Image>().sprite = GameRes.GetRandomSkillIcon(random);
        }
        else
        {
            skill2.transform.Find("bg").gameObject.SetActive(true);
            int random = UnityEngine.Random.Range(1, 6);

            skill2.transform.Find("bg/icon").GetComponent<Image>().sprite = GameRes.GetRandomSkillIcon(random);
        }
    }

    public static void OnSkill1Click()
    {
        if (skill1.transform.Find("bg").gameObject.activeSelf == true)
        {
            // The skill id comes from the icon sprite's name minus 20000; e.g. a sprite named
            // "20003" gives 3. The slot is emptied before PVPController activates the skill.
            int skillid = int.Parse(skill1.transform.Find("bg/icon").GetComponent<Image>().sprite.name) - 20000;
            skill1.transform.Find("bg").gameObject.SetActive(false);

            PVPController.Instance.ActiviteSkill(skillid);
        }
    }

    public static void OnSkill2Click()
    {
        if (skill2.transform.Find("bg").gameObject.activeSelf == true)
        {
            int skillid = int.Parse(skill2.transform.Find("bg/icon").GetComponent<Image>().sprite.name) - 20000;
            skill2.transform.Find("bg").gameObject.SetActive(false);

            PVPController.Instance.ActiviteSkill(skillid);
        }
    }
}
