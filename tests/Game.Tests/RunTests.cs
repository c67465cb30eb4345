/*
 * Drives the game end to end through its UI. Tests click node paths, wait, and assert on the
 * Screen() text dump, on player currency and stamina, and on saved level progress. Every test body
 * runs inside Run, which snapshots saved level keys, coins, diamonds, stamina and each power-up's
 * level and count. Run stores a restoring action in the shared undo field, and its finally block
 * runs any extra cleanup, that action, a game quit and a return home. BackHome calls the same undo
 * before leaving a result screen, so it works only inside Run. Tests chain Levels, StartLevel,
 * Sprint or Until, then Awards and BackHome.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
    /// <summary>
    /// These are path prefixes of UI nodes as they appear in the Screen() dump, joined with + into
    /// click targets. Revive includes the quoted title text, so Shows(Revive) matches only that
    /// gift pack and not any pack under Gift.
    /// </summary>
    const string G = "UI/ViewGame/", Home = "UI/ViewHome/bottom/btn_enter_", Ok = "UI/ViewAward/content/btn_ok", Task = "UI/ViewLevelTask/bg",
        Gift = "UI/ViewGiftbag/content/", Pause = G + "dialogs/pause_dialog/", PvpOk = "UI/ViewPVPResult/content/btn_ok", R = "UI/ViewResult/",
        M = "UI/ViewMap/", Team = "UI/ViewTeamRelay/btn_start", PauseBtn = G + "top_left/btn_pause", Revive = Gift + "title \"复活礼包\"";

    /// <summary>
    /// Each Run call sets this and BackHome reads it. Being static, it holds only the most recent
    /// Run's snapshot.
    /// </summary>
    static Action undo;

    static void Has(string s) => Assert.Contains(s, Screen());

    /// <summary>
    /// Returns the first dump line that starts with the path, or "" when none does. Awards and
    /// MpWidth split that result and index into it, so they need the line to be present.
    /// </summary>
    static string Line(string path) => Screen().Split('\n').FirstOrDefault(l => l.StartsWith(path)) ?? "";

    // Runs a test body, then puts back what runs change: levels, money, stamina, power-ups.
    static void Run(Action body, Action after = null)
    {
        // Keys and values pair up by index. The first four values are loaded from saved data in
        // the loop below, and the last three come from Player.
        string[] k = { "LevelNormalTarget", "LevelNormalLocked", "LevelHardTarget", "LevelHardLocked", "Coin", "Diamond", "Phy" };
        int[] v = { 0, 0, 0, 0, Player.Coin, Player.Diamond, Player.Phy };
        for (int i = 0; i < 4; i++) v[i] = DataHelper.LoadInt(k[i]);
        string ns = DataHelper.LoadString("LevelNormalStars"), hs = DataHelper.LoadString("LevelHardStars");
        // Keeps each power-up object together with its current level and count. The objects
        // themselves are kept, so restoring writes back into the same instances the game reads.
        var pu = DataPowerUp.PowerUpDic.Values.Select(p => (p, p.level, p.num)).ToList();
        undo = () =>
        {
            // Writes all seven keys, the currencies included, straight back to saved data.
            for (int i = 0; i < 7; i++) DataHelper.Save(k[i], v[i]);
            // A negative target skips the target and locked writes. This call therefore only
            // restores the two star strings and then reloads both level tables from the values
            // just saved.
            Levels(-1, ns, hs);
            foreach (var (p, l, n) in pu) (p.level, p.num) = (l, n);
            DataPowerUp.ModifyNum(300, 0);
            ViewTitle.UpdateValue();
        };
        try { body(); }
        finally
        {
            // The order matters: the test's own cleanup runs first, then the snapshot restore,
            // then any game still running is quit and the home view opened. A failing assertion
            // therefore still leaves the next test at home.
            after?.Invoke();
            undo();
            if (GameAttribute.InGame) GameAttribute.curController.GameQuit();
            if (!AtHome()) ViewHome.Open();
        }
    }

    static void Levels(int target, string ns = "", string hs = "")
    {
        // Both modes get the same target and an unlocked state. A target of -1 leaves both
        // untouched.
        if (target >= 0) foreach (var m in new[] { "Normal", "Hard" }) { DataHelper.Save("Level" + m + "Target", target); DataHelper.Save("Level" + m + "Locked", 0); }
        DataHelper.Save("LevelNormalStars", ns);
        DataHelper.Save("LevelHardStars", hs);
        // Re-initialising rebuilds the in-memory level data from the keys just saved, which the
        // map and the TargetLevID checks read.
        DataLevelNormal.Instance.Init();
        DataLevelHard.Instance.Init();
    }

    static void StartLevel(int id, bool hard = false, string shows = "")
    {
        // Goes from home to the map, then the chosen mode, the level item and the task dialog. The
        // task background is clicked twice, first with a 3 s wait, to dismiss it and begin the
        // run.
        Click(Home + "pass", 1);
        Click(M + "btn_" + (hard ? "hard" : "normal"));
        Click(M + "list/level_" + id, 1);
        Has(shows);
        Click(Task, 3);
        Click(Task, 0.1f);
        if (!hard) return;
        // Hard levels open the team relay screen first, which must list the current hero by name
        // before its start button is pressed.
        Has("UI/ViewTeamRelay/team \"" + DataHero.GetHero(HeroAgent.ID).name);
        Click(Team, 0.1f);
    }

    // At level 8 the sprint lasts 7 s (Resources/Data/PowerUp.json).
    static void Sprint(float wait)
    {
        // The level is set on every call so that earlier upgrades do not change the duration.
        // Run's undo puts the real level back.
        DataPowerUp.GetPowerUp(302).level = 8;
        Click(G + "left/powerUp_302", wait);
    }

    static void Until(Func<bool> done, float max = 60)
    {
        // Polls every 0.2 s until the condition holds or max seconds pass; for example, max 5
        // gives at most 25 waits. It then asserts once more, with the screen dump as the failure
        // message.
        for (float t = 0; t < max && !done(); t += 0.2f) Wait(0.2f);
        Assert.True(done(), Screen());
    }

    // Clicks through the reward pop-ups, seeding the June candy roll; returns their titles.
    static string Awards(int seed = 0)
    {
        // The 2.5 s wait lets the first pop-up appear. The loop reads each title and clicks OK,
        // stopping when no OK button remains or a pop-up containing 额外获得 is shown, which it leaves
        // open for the caller.
        Wait(2.5f);
        string titles = "";
        for (; Shows(Ok) && !Shows("额外获得"); Click(Ok))
        {
            // The title text is taken from between the first pair of quotes in the dump line and
            // followed by a comma, so three pop-ups yield "a,b,c,".
            titles += Line("UI/ViewAward/content/title").Split('"')[1] + ",";
            // Reseeding before each OK click makes whatever random roll follows it repeat for the
            // same seed.
            UnityEngine.Random.InitState(seed);
        }
        return titles;
    }

    static void BackHome(string back = R + "btn_back")
    {
        // Restoring before leaving lets the home screen show the restored values. The optional
        // red-paper dialog is closed, then the given back button is pressed, and then the map's
        // back button if the map is still showing.
        undo();
        if (Shows("UI/ViewRedPaper/content/btn_close")) Click("UI/ViewRedPaper/content/btn_close");
        Click(back, 1);
        if (Shows(M + "btn_back")) Click(M + "btn_back", 1);
        Assert.True(AtHome(), Screen());
        Assert.False(GameAttribute.InGame);
    }

    [Fact]
    public void Pass_Victory_StarsRewardsProgress() => Run(() =>
    {
        // Target 0 with both modes unlocked makes level 0 the next level on the map.
        Levels(0);
        int coin = Player.Coin, phy = Player.Phy;
        StartLevel(0, false, "task_2/goal \"消灭怪物5个\"");
        // A normal level costs one stamina on entry.
        Assert.Equal(phy - 1, Player.Phy);
        Wait(0.4f);
        // Each sprint window is covered by waits totalling 7.2 s (3 + 4.2 and 2.5 + 4.7), just
        // past the 7 s sprint, with a tap and then a left swipe. Two such sprints reach the
        // finish.
        Sprint(3);
        Do("tap", "wait 4.2");
        Sprint(2.5f);
        Do("swipe left", "wait 4.7");
        Has(R + "title \"第1关 闯关成功\"");
        Has(R + "star \"★★★\"");
        // Coins collected during the run are credited before the award pop-ups, and the three
        // pop-ups then add 400 more.
        coin += PassController.Instance.coin;
        Assert.Equal(coin, Player.Coin);
        Assert.Equal("过关奖励,达成积分奖励,达成击杀奖励,", Awards());
        Assert.Equal(coin + 400, Player.Coin);
        // Winning level 0 moves the normal target to level 1, and the map then shows three stars
        // on level 0.
        Assert.Equal(1, DataLevelNormal.Instance.TargetLevID);
        Click(R + "btn_back", 1);
        Click(Home + "pass", 1);
        Has("level_0/star \"★★★\"");
        BackHome(M + "btn_back");
    });

    /// <summary>
    /// Each case pairs a seed for the award rolls with the candy count it yields in June. The last
    /// case checks that outside June the same seed 14 gives none.
    /// </summary>
    [Theory]
    [InlineData(14, true, 3), InlineData(37, true, 2), InlineData(66, true, 1)]
    [InlineData(57, true, 0), InlineData(14, false, 0)]
    public void Hard_TeamRelayVictory_JuneCandies(int seed, bool june, int candies)
    {
        // The candy count and June flag are saved outside Run because Run does not restore them.
        // The cleanup passes CheckCandyTask the negative of the candies gained.
        int candy = DataHelper.LoadInt("CandyNum");
        bool wasJune = NetTimeUtil.isJuneDay;
        Run(() =>
        {
            Levels(0);
            NetTimeUtil.isJuneDay = june;
            int phy = Player.Phy;
            StartLevel(0, true);
            // A hard level costs three stamina and runs at speed rate 1.2.
            Assert.Equal(phy - 3, Player.Phy);
            Assert.Equal(1.2f, GameAttribute.speedRate, 3);
            // Two sprints, of 7.2 s and 8 s, reach the end of the hard level.
            Sprint(7.2f);
            Sprint(8);
            Has(R + "title \"第1关 闯关成功\"");
            Assert.StartsWith("过关奖励,", Awards(seed));
            Assert.Equal(candy + candies, DataHelper.LoadInt("CandyNum"));
            // When candies were given, the pop-up listing them is still open after Awards and is
            // dismissed here.
            if (candies > 0)
            {
                Has("糖果 x" + candies);
                Click(Ok);
            }
            Assert.Equal(1, DataLevelHard.Instance.TargetLevID);
            BackHome();
        }, () =>
        {
            NetTimeUtil.isJuneDay = wasJune;
            DataJuneDay.CheckCandyTask(candy - DataHelper.LoadInt("CandyNum"));
        });
    }

    [Theory, InlineData(false), InlineData(true)]
    public void GameDie_PassRevives_HardRelaysFirst_ThenFail(bool hard)
    {
        // Picks the hero not currently selected: 1 when the current one is 0, otherwise 0. It is
        // marked owned so that a hard relay team has two members, and the cleanup restores its
        // flag.
        var other = DataHero.GetHero(HeroAgent.ID == 0 ? 1 : 0);
        byte own = other.isOwn;
        Run(() =>
        {
            Levels(0);
            other.isOwn = 1;
            int coin = Player.Coin;
            StartLevel(0, hard);
            // On hard, the first death hands over to the second hero instead of showing the revive
            // pack. The run keeps going past z 30, with the other hero moving forward.
            if (hard)
            {
                Assert.Equal(2, TeamRelay.team.Count);
                Until(() => TeamRelay.curIndex == 1);
                float z = HeroAgent.heroPos.z;
                Wait(1.5f);
                Assert.False(Shows("复活礼包"), Screen());
                Assert.Equal(other.id, HeroAgent.curHero.id);
                Assert.True(z > 30 && HeroAgent.heroPos.z > z);
            }
            // Waits up to 60 s for the revive pack, which appears on the first death in a normal
            // level and on the second in a hard one.
            Until(() => Shows(Revive));
            if (hard) Assert.Equal(1, TeamRelay.curIndex);
            Click(Gift + "btn_close");
            Has(R + "title \"闯关失败\"");
            // Coins picked up before dying are still credited on failure.
            Assert.Equal(coin + PassController.Instance.coin, Player.Coin);
            BackHome();
        }, () => other.isOwn = own);
    }

    [Fact]
    public void Pass_TaskGiftPackPaidInGame_ClosesIntoTheRun() => Run(() =>
    {
        Levels(0);
        // Setting both flags makes the task dialog offer a buy button whose payment succeeds. The
        // cleanup clears both.
        NetTimeUtil.isBlack = AndroidInterface.TestPaid = true;
        Click(Home + "pass", 1);
        Click(M + "btn_normal");
        Click(M + "list/level_0", 1);
        Click(Task, 3);
        Click("UI/ViewLevelTask/content/buy");
        Click("UI/ViewPayBox/content/btn_sms", 1);
        // After the in-game purchase the task dialog is gone and the run proceeds: time scale is 1
        // and the hero moves forward within 1 s.
        Assert.False(Shows("UI/ViewLevelTask/"));
        float z = HeroAgent.heroPos.z;
        Wait(1);
        Assert.True(Time.timeScale == 1 && HeroAgent.heroPos.z > z, "z " + z);
        Click(PauseBtn);
        Click(Pause + "btn_quit", 1);
    }, () => NetTimeUtil.isBlack = AndroidInterface.TestPaid = false);

    [Fact]
    public void Pass_BossLevel_EndsOnBossKill_ScoreStops() => Run(() =>
    {
        // Target 4 makes the fifth level (id 4) playable.
        Levels(4);
        StartLevel(4);
        // Three 7.2 s sprints carry the hero past z 630 without reaching the result screen.
        Sprint(7.2f); Sprint(7.2f); Sprint(7.2f);
        var pc = PassController.Instance;
        float score = pc.score;
        int kills = pc.killCount, taps = 0;
        Assert.True(HeroAgent.heroPos.z > 630 && !Shows("ViewResult"), Screen());
        // Taps every 0.3 s, at most 40 times (12 s), until the level ends. More than one tap must
        // be needed.
        for (; !pc.isEnd && taps < 40; taps++) Do("tap", "wait 0.3");
        Assert.True(taps > 1 && pc.isEnd, "taps " + taps);
        // Score and kill count are unchanged from before the taps, while exactly one boss kill is
        // counted. So the level ends on the boss kill and scoring stops there.
        Assert.Equal((score, kills, 1), (pc.score, pc.killCount, pc.bossKillCount));
        Has(R + "title \"第5关 闯关成功\"");
        // Winning level id 4 moves the normal target to 5.
        Assert.Equal(5, DataLevelNormal.Instance.TargetLevID);
        Awards();
        BackHome();
    });

    [Fact]
    public void Classic_RunResult() => Run(() =>
    {
        PVPWonAtOnce();
        Levels(4);
        int phy = Player.Phy, coin = Player.Coin;
        Click(Home + "classic", 1);
        Click("UI/ViewReady/btn_start", 3);
        Assert.Equal(phy - 1, Player.Phy);
        // Classic mode costs one stamina and shows a run bar in the HUD.
        Has(G + "right/run_bar/value [fill");
        Until(() => Shows(Revive));
        var cc = ClassicController.Instance;
        Assert.True(cc.score > 50, "score " + cc.score);
        Click(Gift + "btn_close");
        Has(R + "title \"游戏结束\"");
        // The result screen shows the score truncated to an integer.
        Has(R + "score \"积分：" + (int)cc.score + "\"");
        Assert.Equal(coin + cc.coin, Player.Coin);
        BackHome();
    });

    // A versus match that ends as soon as it starts, through its result screen back home.
    static void PVPWonAtOnce()
    {
        StartPVP();
        // Marking the opponent as finished and setting its score to -1000 ends the match at once.
        // The OK button is awaited for up to 5 s.
        ViewPVPMatch.pvpAI.p2_end = true;
        TallaRenMgr.instance.p2.score = -1000;
        Until(() => Shows(PvpOk + " [button]"), 5);
        if (Shows(Gift + "btn_close")) Click(Gift + "btn_close");
        BackHome(PvpOk);
    }

    static void StartPVP(bool rank = false)
    {
        // Every caller therefore leaves level progress at target 7 until Run's undo restores it.
        Levels(7);
        Click(Home + "pvp", 1);
        if (rank)
        {
            Click("UI/ViewReady/btn_rank", 1);
            Has("UI/ViewPVPRank/panel/me/win_loss_draw");
            Click("UI/ViewPVPRank/btn_close", 1);
        }
        // Fixing the seed before start makes the matchmaking that follows repeat from run to run.
        // After 18 s in all, the match must be against a FakePVP opponent.
        UnityEngine.Random.InitState(8);
        Click("UI/ViewReady/btn_start", 1);
        Wait(14);
        Has("正在匹配你的对手...");
        Wait(4);
        Assert.Equal(PVPMode.FakePVP, ViewPVPMatch.pvpMode);
    }

    [Fact]
    public void PVP_RankMatchRunSkillResult() => Run(() =>
    {
        int phy = Player.Phy, coin = Player.Coin;
        StartPVP(true);
        // A ranked versus run costs two stamina, and pause is disabled in versus mode.
        Assert.Equal(phy - 2, Player.Phy);
        Has(G + "top_left/btn_pause [button disabled]");
        // Two sprints with waits in between let both scores grow before the HUD values are
        // compared with the manager's.
        Sprint(0.1f); Wait(7); Sprint(0.1f); Wait(1);
        var mgr = TallaRenMgr.instance;
        Has("pvp/me/value \"" + mgr.p1.score + "\"");
        Has("pvp/player/value \"" + mgr.p2.score + "\"");
        Click(G + "right/skill1/bg", 0.1f);
        // Using the first skill must spawn at least one of the listed skill effect objects.
        Assert.Contains(new[] { "darkClouds", "shelf", "rocket", "dizziness", "lighting" }, n => GameObject.Find("Game_" + n + "(Clone)") != null);
        Until(() => Shows(PvpOk + " [button]"), 120);
        Has("score/p1/score \"" + mgr.p1.score + "\"");
        int c = mgr.p1.coin;
        // The player's coins are doubled on a win and otherwise halved by integer division: 7
        // coins give 14 on a win and 3 on a loss.
        Assert.Equal(coin + (mgr.p1.score > mgr.p2.score ? c * 2 : c / 2), Player.Coin);
        if (Shows(Gift + "btn_close")) Click(Gift + "btn_close");
        BackHome(PvpOk);
    });

    [Fact]
    public void PVP_ScoreAddTruncates_EndsOnLeadOver25_ThenPassHud()
    {
        var pvp = PVPController.Instance;
        int lev = GameAttribute.CurLevelID;
        Run(() =>
        {
            // With level 3, base rate 1 and bonus rate 0.5, ScoreAdd(1) returns 4 while the stored
            // score grows by 4.5. The returned value is the truncated amount.
            GameAttribute.CurLevelID = 3;
            pvp.scoreRate = 1; pvp.plusScoreRate = 0.5f;
            float s0 = pvp.score;
            Assert.Equal(4, pvp.ScoreAdd(1));
            Assert.Equal(s0 + 4.5f, pvp.score, 3);
            GameAttribute.CurLevelID = lev;
            StartPVP();
            // With the hero disabled and both rates at zero, the player's score stays fixed, so
            // the opponent's score can be set relative to it.
            HeroAgent.SetEnable(false);
            pvp.scoreRate = pvp.plusScoreRate = 0;
            Wait(0.1f);
            var mgr = TallaRenMgr.instance;
            ViewPVPMatch.pvpAI.p2_end = true;
            // A lead of exactly 25 does not end the match; a lead of 26 does, within 0.1 s.
            mgr.p2.score = mgr.p1.score - 25;
            Wait(1);
            Assert.False(pvp.isEnd);
            mgr.p2.score = mgr.p1.score - 26;
            Wait(0.1f);
            Assert.True(pvp.isEnd);
            Until(() => Shows(PvpOk + " [button]"), 5);
            Has("name/win \"胜利\"");
            BackHome(PvpOk);
            // After leaving, progress is set to target 7 and SetPVPController runs again.
            // CurLevelID must then be above zero.
            Levels(7);
            GameAttribute.SetPVPController();
            Assert.True(GameAttribute.CurLevelID > 0);
        }, () => GameAttribute.CurLevelID = lev);
    }

    [Fact]
    public void PVPGuest_WaitsForTheHostsCourse_PlacesItAtTheHostsOffset_NeverRollsItsOwn() => Run(() =>
    {
        PVPWonAtOnce();
        var gen = PVPClassicGenerator.Instance;
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // Reads a private instance field of the generator by name.
        Func<string, object> field = n => typeof(PVPClassicGenerator).GetField(n, flags).GetValue(gen);
        // Switches to real versus mode as the guest, so the generator has to wait for host
        // messages.
        ViewPVPMatch.pvpMode = PVPMode.RealPVP;
        TallaRenMgr.instance.isHost = false;
        try
        {
            // Building as the guest must not start generation on its own.
            gen.Build();
            Wait(0.2f);
            Assert.False((bool)field("isStart"));
            gen.Stop();
            // The fake host list is a type-3 message with 50 entries, all set to the first
            // fragment id of group type 1. Any id the guest rolled for itself would stand out.
            int id = LevelFragment.GetFragmentGroupByType(1)[0];
            var list = new LitJson.JsonData();
            list["type"] = 3;
            for (int i = 0; i < 50; i++) list["id" + i] = id;
            gen.GetObsIdList(list.ToJson());
            // The host message places the fragment at offset 210, so its first obstacle sits at
            // its own posZ plus 210.
            gen.GenerateObstaclesByHostMsg("{\"id\":" + id + ",\"offset\":210}");
            Obs first = LevelFragment.GetFragment(id)[0];
            Assert.Equal(first.posZ + 210, GameObject.Find(first.name).transform.position.z);
            // Forcing the obstacle counter to 49 and running the private generator step checks
            // that the list still holds only the host's ids.
            typeof(PVPClassicGenerator).GetField("obstaclesNum", flags).SetValue(gen, 49);
            typeof(PVPClassicGenerator).GetMethod("ObstaclesGenerator", flags).Invoke(gen, null);
            Assert.All((int[])field("obsIdList"), v => Assert.Equal(id, v));
        }
        finally { gen.Stop(); ViewPVPMatch.pvpMode = PVPMode.FakePVP; }
    });

    [Fact]
    public void Hud_Pause_PowerUps_Hp_Restart_Quit() => Run(() =>
    {
        Levels(0);
        StartLevel(0);
        Wait(1);
        // At level 1, using power-up 203 lowers the shown count by one and starts its cooldown
        // display.
        int n = DataPowerUp.GetPowerUp(203).num;
        DataPowerUp.GetPowerUp(203).level = 1;
        Click(G + "left/powerUp_203", 0.5f);
        Has(G + "left/powerUp_203/value \"" + (n - 1) + "\"");
        string cool = Line(G + "buttom/powerupParent/203/cool");
        // While paused, the time scale is 0 and a swipe changes neither the hero's position nor
        // anything in the dump.
        Click(PauseBtn, 0.1f);
        float z = HeroAgent.heroPos.z;
        string hud = Screen();
        Assert.Contains(Pause + "btn_continue [button]", hud);
        Do("swipe left", "wait 2");
        Assert.Equal((0f, z, hud), (Time.timeScale, HeroAgent.heroPos.z, Screen()));
        // After continuing, the hero has moved more than 10 forward and is still in the middle
        // lane, and the cooldown line has changed.
        Click(Pause + "btn_continue", 1);
        Assert.True(HeroAgent.heroPos.z > z + 10 && HeroAgent.heroPos.x == 0);
        Assert.NotEqual(cool, Line(G + "buttom/powerupParent/203/cool"));
        // The cooldown display is still there 3 s after resuming and is gone 1 s later.
        Wait(3);
        Has(G + "buttom/powerupParent/203/cool");
        Wait(1);
        Assert.DoesNotContain(G + "buttom/powerupParent/203/cool", Screen());
        var pc = PassController.Instance;
        // Waits until the red HP bar is no longer 213 wide. Power-up 300 then brings it back to
        // 213.
        Until(() => !Shows("hp/value_red [cells 213 wide]"));
        Has(G + "top_right/coin/value \"" + pc.coin + "\"");
        Has("pass/score/value \"" + (int)pc.score + "/500\"");
        Click(G + "left/powerUp_300", 0.1f);
        Has("hp/value_red [cells 213 wide]");
        // With one mech power-up, the first click adds the gold HP bar. The second click, with
        // none left, opens the mech gift pack.
        DataPowerUp.GetPowerUp(204).num = 1;
        Click(G + "left/powerUp_204", 0.6f);
        Has("hp/value_gold [cells");
        Click(G + "left/powerUp_204", 0.1f);
        Has(Gift + "title \"召唤机甲礼包\"");
        Click(Gift + "btn_close");
        int phy = Player.Phy;
        // With zero stamina, restart leaves the pause dialog open and the game paused. Once
        // stamina is back, restart costs one and resets the score to 0.
        Player.ModifyPhy(-phy);
        Click(PauseBtn, 0.1f);
        Click(Pause + "btn_restart", 0.5f);
        Assert.True(Shows(Pause + "btn_restart") && Time.timeScale == 0, Screen());
        Player.ModifyPhy(phy);
        Click(Pause + "btn_restart", 0.5f);
        Assert.Equal(phy - 1, Player.Phy);
        Has(G + "top_right/score/value \"0\"");
        Click(Task, 1);
        // After the restarted task dialog, the hero starts again near the beginning, between z 5
        // and 20.
        Assert.InRange(HeroAgent.heroPos.z, 5, 20);
        Click(PauseBtn, 0.1f);
        Click(Pause + "btn_quit", 1);
        Assert.True(AtHome(), Screen());
        Assert.Equal((false, 1f), (GameAttribute.InGame, Time.timeScale));
    });

    // Jumps, then jumps again in the air; returns the peak height above the ground.
    static float JumpTwice()
    {
        // Takes 20 height samples 0.05 s apart (about 1 s) after the second jump key. It returns
        // the highest sample minus the starting height.
        float ground = HeroAgent.heroPos.y, top = ground;
        Do("key W", "wait 0.25", "key W");
        for (int i = 0; i < 20; i++, Wait(0.05f)) top = Math.Max(top, HeroAgent.heroPos.y);
        return top - ground;
    }

    /// <summary>
    /// The mp bar line reads "... [cells N wide]", so splitting on spaces puts N at index 2; for
    /// example, "…/value [cells 350 wide]" gives 350. This needs a path without spaces.
    /// </summary>
    static int MpWidth() => int.Parse(Line(G + "buttom/mp_bar/value [cells ").Split(' ')[2]);

    [Fact]
    public void Hero_RageFillsAndCharges_DoubleJumpOnce_ShieldBlocksOneHit()
    {
        int agent = HeroAgent.ID;
        Run(() =>
        {
            Levels(0);
            // Runs the same checks for heroes 1 and 2 in turn, entering and quitting a level each
            // time. Run's cleanup restores the selected hero.
            foreach (int id in new[] { 1, 2 })
            {
                HeroAgent.ID = id;
                StartLevel(0);
                // With the hero disabled, rage fills by time alone: 150 to 250 cells after 5 s,
                // and full at 350 after 10.5 s, when the skill shows as ready.
                HeroAgent.SetEnable(false);
                Wait(5);
                Assert.InRange(MpWidth(), 150, 250);
                Wait(5.5f);
                Assert.Equal(350, MpWidth());
                Has(G + "top_left/skill/cool [fill 1.00]");
                HeroAgent.SetEnable(true);
                Hero hero = HeroAgent.curHero;
                if (id == 1)
                {
                    // Hero 1's full rage gives a double jump reaching 2.2 to 4 and drains the bar
                    // to 30–100. The next double jump only reaches 0.5 to 1.9.
                    Assert.InRange(JumpTwice(), 2.2f, 4);
                    Assert.InRange(MpWidth(), 30, 100);
                    Assert.InRange(JumpTwice(), 0.5f, 1.9f);
                }
                else
                {
                    // Hero 2's charged rage blocks the first 200-damage hit, leaving HP unchanged
                    // and the bar at 30. 1.1 s later, the next hit takes the full 200.
                    int hp = hero.hp;
                    hero.Hurt(200);
                    Assert.Equal((hp, 30), (hero.hp, MpWidth()));
                    Wait(1.1f);
                    hero.Hurt(200);
                    Assert.Equal(hp - 200, hero.hp);
                }
                Click(PauseBtn, 0.1f);
                Click(Pause + "btn_quit", 1);
            }
        }, () => HeroAgent.ID = agent);
    }

    [Fact]
    public void Legendary_CoinAndPaidUpgrades()
    {
        var p = DataPowerUp.GetPowerUp(203);
        var item = DataShop.GetShopItem("DDXZ.And.V1.FullProp1");
        // The item's buyCount is not part of Run's snapshot, so it is saved here and restored in
        // the cleanup together with the test paid flag.
        int bought = item.buyCount;
        const string I = "UI/ViewLegendary/panel/scroll/viewPort/content/item_203/";
        Run(() =>
        {
            p.level = 1;
            int cost = p.CoinCast;
            // Coins are set to exactly one upgrade's cost, so the first coin upgrade reaches level
            // 2 and leaves 0. The second coin click then has nothing to spend.
            Player.ModifyCoin(cost - Player.Coin);
            Click("UI/ViewHome/right/btn_legendary", 1);
            Click(I + "btn_coin_upgrade");
            Assert.Equal((2, 0), (p.level, Player.Coin));
            Click(I + "btn_coin_upgrade");
            Click(I + "btn_rmb_upgrade");
            // With the test paid flag off, the payment fails and the level stays at 2. With it on,
            // the paid upgrade goes straight to the maximum level.
            Click("UI/ViewPayBox/content/btn_sms");
            Has("支付失败");
            Assert.Equal(2, p.level);
            Click("UI/ViewMsg/content/btn_ok");
            Click("UI/ViewPayBox/bg");
            AndroidInterface.TestPaid = true;
            Click(I + "btn_rmb_upgrade");
            Click("UI/ViewPayBox/content/btn_channel");
            // At max level the progress reads 10/10, the coin button shows the max-level text, and
            // the paid button is gone.
            Assert.Equal(p.maxLevel, p.level);
            Has(I + "progress_bg/value \"10/10\"");
            Has(I + "btn_coin_upgrade/cost \"满级\"");
            Assert.DoesNotContain(I + "btn_rmb_upgrade", Screen());
            Click("UI/ViewLegendary/btn_close", 1);
            Assert.True(AtHome(), Screen());
        }, () => { AndroidInterface.TestPaid = false; item.buyCount = bought; });
    }
}
