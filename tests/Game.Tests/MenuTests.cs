/*
 * Drives the home screen, shop, sign-in and June event through console clicks and direct data
 * calls, then checks coins, diamonds, stock, saved keys and what the screen shows. Each test hands
 * Guarded an undo Action, built by joining helpers such as Keep, Disown, Progress and KeepJune
 * with +. Building that Action already changes the saves. When the joined delegate runs, its parts
 * run in the order they were added. Guarded then runs the body and restores state, and after a
 * failure it forces the UI back to home so the next test in the shared game still starts there.
 */
using System;
using System.Linq;
using Xunit;
using S = Task.TaskStatus;

public class MenuTests : GameTest
{
    /// <summary>
    /// Screen paths reused by the tests; Pay is a prefix that gets "sms" or "channel" appended to
    /// pick a payment button.
    /// </summary>
    const string Ok = "UI/ViewAward/content/btn_ok", MsgOk = "UI/ViewMsg/content/btn_ok", Pay = "UI/ViewPayBox/content/btn_", Home = "UI/ViewHome/";
    /// <summary>
    /// Save keys of the month and lifelong card state, snapshotted with Keep(Cards) and zeroed by
    /// the shop test.
    /// </summary>
    static readonly string[] Cards = { "MonthCardDays", "MonthCardReward", "MonthCardExpire", "LifelongCard", "LifelongReward" };
    static int Int(string k) => DataHelper.LoadInt(k);
    static void Save(string k, int v) => DataHelper.Save(k, v);
    static int Stock(int id) => DataPowerUp.GetPowerUp(id).num;
    static (int, int) Money => (Player.Coin, Player.Diamond);
    /// <summary>
    /// A failing assert prints the whole screen dump, which is the main clue when a path or text is
    /// not found.
    /// </summary>
    static void Expect(bool ok) => Assert.True(ok, Screen());

    // Runs body, then restores billing and undo; after a failure, hides every screen and goes home.
    static void Guarded(Action undo, Action body)
    {
        // done is set only when body returns normally, so an exception skips it and triggers the
        // recovery below.
        bool done = false;
        try { body(); done = true; }
        finally
        {
            // Test payments are turned off first, whatever the body left them at, so later tests
            // start unpaid.
            AndroidInterface.TestPaid = false;
            undo();
            if (!done)
            {
                // Deactivates every child of the UI root except ViewTitle, closing whatever
                // screens or pop-ups the failed test left open, before ViewHome.Open shows home
                // again.
                foreach (UnityEngine.Transform t in UnityEngine.GameObject.Find("UI").transform) t.gameObject.SetActive(t.name == "ViewTitle");
                ViewHome.Open();
                Wait(1);
            }
        }
    }

    static Action Keep(params string[] keys)
    {
        // Values are read now, when the undo is built, not when it runs; the returned closure
        // writes them back key by key.
        int[] old = keys.Select(Int).ToArray();
        return () => { for (int i = 0; i < keys.Length; i++) Save(keys[i], old[i]); };
    }

    static Action Disown(int id)
    {
        var h = DataHero.GetHero(id);
        // The previous ownership byte is kept in the closure; from here the hero counts as not
        // owned until the undo runs.
        byte own = h.isOwn;
        h.isOwn = 0;
        return () => h.isOwn = own;
    }

    // Normal-level progress set with LevelForward; undone by reloading the saved progress.
    static Action Progress(int target)
    {
        var d = DataLevelNormal.Instance;
        // Joining the Keep undo with d.Init means the undo first writes the old target and lock
        // saves back, then reloads the level data from them.
        Action undo = Keep("LevelNormalTarget", "LevelNormalLocked") + d.Init;
        // Progress is reset to target 0 and reloaded before stepping, so Progress(2) calls
        // LevelForward until TargetLevID reaches 2.
        Save("LevelNormalTarget", 0);
        d.Init();
        while (d.TargetLevID < target) d.LevelForward();
        return undo;
    }

    // June event saves written and reloaded through the data classes' own Init.
    static void SetJune(int days, int signed, int candy, string tasks)
    {
        Save("JuneSignedDays", days); Save("IsJuneSign", signed); Save("CandyNum", candy);
        // An empty task string is stored as "0:0:0" rather than empty; KeepJune passes the loaded
        // string back in, so restoring an empty save also writes that value.
        DataHelper.Save("JuneData", tasks == "" ? "0:0:0" : tasks);
        // Both dictionaries are cleared before Init so they are rebuilt from the values just saved
        // instead of keeping earlier entries.
        DataJuneSign.JuneDayDic.Clear(); DataJuneSign.Init();
        DataJuneDay.JuneDayDic.Clear(); DataJuneDay.Init();
    }

    static Action KeepJune()
    {
        // The undo replays these four saves through SetJune, so the June dictionaries are reloaded
        // too, not just the keys.
        int d = Int("JuneSignedDays"), s = Int("IsJuneSign"), c = Int("CandyNum");
        string t = DataHelper.LoadString("JuneData");
        return () => SetJune(d, s, c, t);
    }

    /// <summary>
    /// Opening settings and closing it lands back on home; the daily pop-up test relies on this
    /// re-entry to show its pop-ups after the saves change.
    /// </summary>
    static void HomeAgain() { Click(Home + "left/btn_option"); Click("UI/ViewSetting/content/btn_close", 1); }

    /// <summary>
    /// The red paper pop-up does not appear every time, so it is closed only when its close button
    /// is on screen.
    /// </summary>
    static void CloseRedPaper() { if (Shows("UI/ViewRedPaper/content/btn_close [button]")) Click("UI/ViewRedPaper/content/btn_close"); }

    [Fact]
    public void Home_EveryButtonOpensItsScreenAndClosesHome_ModesRefuseWhileLocked() => Guarded(Progress(2), () =>
    {
        // Each entry is a home button path and the screen it opens, split on one space; the
        // screen's first path segment is its root, which must be gone after closing.
        foreach (string pair in new[] { "left/btn_option ViewSetting/content", "left/btn_achv ViewAchv", "left/btn_draw ViewLuckDraw",
            "left/btn_task ViewDailyTask", "left/btn_discount_pack ViewGiftbag/content", "left/btn_pass_pack ViewGiftbag/content",
            "right/btn_customer ViewCustomer/content", "right/btn_store ViewShop", "right/btn_legendary ViewLegendary",
            "right/btn_spring_pack ViewGiftbag/content", "right/btn_june_pack ViewJuneDay", "right/btn_month_card ViewMonthCard/content" })
        {
            string[] p = pair.Split(' ');
            Click(Home + p[0], 1);
            Expect(Shows("UI/" + p[1] + "/btn_close [button]"));
            Click("UI/" + p[1] + "/btn_close", 1);
            Expect(AtHome() && !Shows("UI/" + p[1].Split('/')[0]));
        }
        Click(Home + "bottom/btn_enter_pass", 1);
        Expect(Shows("UI/ViewMap/list/level_0 [button]"));
        Click("UI/ViewMap/btn_back", 1);
        // With progress at level 2 both modes stay locked, so each button must show its lock
        // message in a dialog and never open ViewReady.
        foreach (string mode in new[] { "classic 过关第4关后开放", "pvp 过关第7关后开放" })
        {
            Click(Home + "bottom/btn_enter_" + mode.Split(' ')[0], 1);
            Expect(Shows("\"" + mode.Split(' ')[1] + "\"") && !Shows("UI/ViewReady/"));
            Click(MsgOk);
        }
        Expect(AtHome() && !Shows("UI/ViewMap/"));
    });

    [Fact]
    public void Home_DailyPopUps_FollowEachOtherOnANewDay_ThenMonthCardExpiry() => Guarded(Progress(5) + KeepJune() + Keep(Cards) + Keep("SignedDays"), () =>
    {
        // Resets June signing and the seven-day sign so both daily pop-ups are due, then buys both
        // cards with test payment on so their rewards are due too.
        SetJune(0, 1, 0, "");
        Save("SignedDays", 0);
        AndroidInterface.TestPaid = true;
        DataShop.Buy("DDXZ.And.V1.MonthCard", true, 0, null);
        DataShop.Buy("DDXZ.And.V1.LifelongCard", true, 0, null);
        AndroidInterface.TestPaid = false;
        // LastDay is a day count from Ticks / TicksPerDay; saving today's count minus one makes
        // the game treat this visit as the first on a new day.
        Save("LastDay", (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay) - 1);
        HomeAgain();
        // The pop-ups are expected in a fixed order: June sign-in with its award, an optional red
        // paper, the daily sign, then the lifelong and month card rewards paying 50 and 30
        // diamonds.
        Click("UI/ViewJuneSign/sign_panel/btn_get");
        Click(Ok, 1);
        CloseRedPaper();
        int coin = Player.Coin;
        Click("UI/ViewSign/sign_panel/btn_get");
        Expect(Player.Coin == coin + 1000 && Shows("days/day_1/got \"已领\"") && Shows("\"签到奖励\""));
        Click(Ok, 1);
        foreach (var (title, gems) in new[] { ("终身卡奖励", 50), ("月卡奖励", 30) })
        {
            int gem = Player.Diamond;
            Expect(Shows("\"" + title + "\""));
            Click(Ok, 1);
            Assert.Equal(gem + gems, Player.Diamond);
        }
        Expect(AtHome() && !Shows("UI/ViewAward/") && !Shows("UI/ViewSign/"));
        // Clearing the lifelong card keeps its reward out of the next visit. DailyReset, given the
        // remaining card days, uses them all up, so the return home must show the expiry notice.
        Save("LifelongCard", 0);
        DataShop.DailyReset(DataShop.MonthCardDays);
        HomeAgain();
        Expect(Shows("月卡已到期失效") && AtHome());
        Click(MsgOk);
    });

    [Fact]
    public void Purchases_UnpaidGrantsNothing_PaidGrantsAndRunsTheCallback() => Guarded(Keep(Cards), () =>
    {
        var (coin, gem) = Money;
        int hp = Stock(300), days = DataShop.MonthCardDays;
        Click(Home + "right/btn_store", 1);
        Click("UI/ViewShop/tabs/tab_1");
        Click("UI/ViewShop/list/item_0/btn_buy");
        // With TestPaid still false the SMS payment fails: the failure message shows, the pay box
        // stays open and no coins are added.
        Click(Pay + "sms");
        Expect(Shows("支付失败，未获得2万金币") && Shows(Pay + "sms") && Player.Coin == coin);
        Click(MsgOk);
        // TestPaid stays true to the end of the body, so the later SMS and channel payments
        // succeed; Guarded turns it off afterwards.
        AndroidInterface.TestPaid = true;
        Click(Pay + "channel");
        Expect(Player.Coin == coin + 20000 && !Shows("UI/ViewPayBox/"));
        Click("UI/ViewShop/btn_close", 1);
        Click(Home + "left/btn_pass_pack");
        Click("UI/ViewGiftbag/content/btn_buy");
        Click(Pay + "sms");
        // Coins add up across both purchases: 20000 from the shop pack plus 50000 from the pass
        // pack gives coin + 70000, with 60 diamonds and three of power-up 300.
        Assert.Equal((coin + 70000, gem + 60, hp + 3), (Player.Coin, Player.Diamond, Stock(300)));
        Expect(!Shows("UI/ViewGiftbag/"));
        Click(Home + "right/btn_month_card");
        Click("UI/ViewMonthCard/content/month/btn_buy");
        Click(Pay + "channel");
        Assert.Equal((days + 30, gem + 360), (DataShop.MonthCardDays, Player.Diamond));
        Expect(AtHome() && !Shows("UI/ViewMonthCard/") && !Shows("UI/ViewPayBox/"));
    });

    [Fact]
    public void OtherHomeScreens_EachDoesItsAction()
    {
        // Task progress and status are not saved keys, so they are snapshotted here, before
        // Guarded, and put back by the last undo part.
        var tasks = DataTask.TaskDic.Values.Select(t => (t, t.curProgress, t.curStatus)).ToList();
        bool sound = SoundManage.isSoundEnable();
        Guarded(Progress(2) + KeepJune() + Keep("Achv0", "LuckDrawFree") + Disown(1) + (() => SoundManage.SetSound(sound))
            + (() => tasks.ForEach(x => (x.t.curProgress, x.t.curStatus) = (x.curProgress, x.curStatus))), () =>
        {
            // A daily reset followed by one level pass makes the first daily task claimable for
            // 500 coins.
            DataTask.DailyReset();
            DataTask.LevelPass();
            var (coin, gem) = Money;
            Click(Home + "left/btn_task", 1);
            Click("UI/ViewDailyTask/list/item_0/btn_get");
            Expect(Player.Coin == coin + 500 && Shows("item_0/btn_get/label \"已完成\"") && Shows("\"任务奖励\""));
            Click(Ok);
            Click("UI/ViewDailyTask/btn_close", 1);

            // Resetting Achv0 and owning hero 1 make the first achievement claimable; claiming
            // saves Achv0 as 1 and pays 20 diamonds.
            Save("Achv0", 0);
            DataHero.SetHeroOwn(1);
            Click(Home + "left/btn_achv", 1);
            Click("UI/ViewAchv/list/item_0/btn_get");
            Assert.Equal((gem + 20, 1), (Player.Diamond, Int("Achv0")));
            Click(Ok);
            Expect(Shows("item_0/btn_get [button disabled]") && Shows("item_0/btn_get/label \"已领取\""));
            Click("UI/ViewAchv/btn_close", 1);

            // The daily reset restores the free draw, and the fixed seed makes the draw outcome
            // repeatable.
            DataProp.DailyReset();
            UnityEngine.Random.InitState(5);
            Click(Home + "left/btn_draw", 1);
            Click("UI/ViewLuckDraw/content/btn_draw");
            Expect(Shows("\"免费次数:0\"") && Shows("UI/ViewAward/content/list/item_0/num") && DataProp.LuckDrawHasFree == 0);
            Click(Ok);
            // Sets the balance to exactly 20 and keeps the old balance in gem: with 150 diamonds
            // this adds -130. After the paid draw the balance is only what was won.
            Player.ModifyDiamond(20 - (gem = Player.Diamond));
            Click("UI/ViewLuckDraw/content/btn_draw");
            int won = Player.Diamond;
            Expect(won == 0 || Shows("钻石 x" + won + "\""));
            Click(Ok);
            // An empty balance must make the third draw refuse with no award screen; the old
            // balance is added back right after.
            Player.ModifyDiamond(-won);
            Click("UI/ViewLuckDraw/content/btn_draw");
            Expect(Shows("\"钻石不足\"") && !Shows("UI/ViewAward/") && Player.Diamond == 0);
            Click(MsgOk);
            Player.ModifyDiamond(gem);
            Click("UI/ViewLuckDraw/btn_close", 1);

            // Sound is forced on first, so one click on the toggle must turn it off and show the
            // off label.
            SoundManage.SetSound(true);
            Click(Home + "left/btn_option", 1);
            Click("UI/ViewSetting/content/btn_sound");
            Expect(Shows("btn_sound/value \"关\"") && !SoundManage.isSoundEnable());
            Click("UI/ViewSetting/content/btn_close", 1);

            // With the June flag set and no red paper day saved, closing the June screen brings up
            // the red paper; opening it pays 5 to 20 diamonds and saves today as yyyyMMdd.
            Save("IsJuneSign", 1);
            DataHelper.Save("RedPaperDay", "");
            gem = Player.Diamond;
            Click(Home + "right/btn_june_sign", 1);
            Click("UI/ViewJuneSign/btn_close", 1);
            Click("UI/ViewRedPaper/content/btn_open");
            Assert.InRange(Player.Diamond - gem, 5, 20);
            Expect(Shows("\"红包\"") && !Shows("UI/ViewRedPaper/") && DataHelper.LoadString("RedPaperDay") == DateTime.Now.ToString("yyyyMMdd"));
            Click(Ok);
            Expect(AtHome());
        });
    }

    [Fact]
    public void Shop_PaidGrantsByType_CardsRewardOnceADay_MonthCardExpiresOnce()
    {
        var pu = DataPowerUp.GetPowerUp(302);
        int level = pu.level, ran = 0, gem = Player.Diamond, bought = DataShop.GetShopItem("DDXZ.And.V1.Role3").buyCount;
        // Every buy is marked paid and counts its callback in ran, so ran tracks completed
        // purchases.
        Action<string, int> buy = (pid, id) => DataShop.Buy("DDXZ.And.V1." + pid, true, id, () => ran++);
        Guarded(Keep(Cards) + Disown(3) + (() => { pu.level = level; DataPowerUp.ModifyNum(302, 0); }), () =>
        {
            foreach (string k in Cards) Save(k, 0);
            pu.level = 1;
            AndroidInterface.TestPaid = true;
            buy("Role3", 0);
            Assert.Equal((1, true, bought + 1), (ran, DataHero.CheckhasHero(3), DataShop.GetShopItem("DDXZ.And.V1.Role3").buyCount));
            buy("Diamond1", 1);
            // After Diamond1 and FullPropDiamond, power-up 302 is expected at its max level and
            // diamonds up by 120 in total.
            buy("FullPropDiamond", 302);
            Assert.Equal((pu.maxLevel, gem + 120, 1), (pu.level, Player.Diamond, DataPowerUp.GetPowerUp(203).level));
            buy("MonthCard", 0);
            buy("LifelongCard", 0);
            // Each card reward check is true once and then false on the same day; a new month card
            // starts at 30 days.
            Assert.Equal((30, true, false, true, false), (DataShop.MonthCardDays, DataShop.CheckMonthCardReward(), DataShop.CheckMonthCardReward(),
                DataShop.CheckLifelongCardReward(), DataShop.CheckLifelongCardReward()));
            buy("MonthCard", 0);
            buy("LifelongCard", 0);
            // A second pair of cards makes 60 days but no second reward that day; ran reaches 7,
            // one per buy.
            Assert.Equal((60, false, false, 7), (DataShop.MonthCardDays, DataShop.CheckMonthCardReward(), DataShop.CheckLifelongCardReward(), ran));
            // DailyReset(59) leaves 60 - 59 = 1 day: both rewards are due again, once each, and
            // the card has not expired.
            DataShop.DailyReset(59);
            Assert.Equal((1, true, false, false, true), (DataShop.MonthCardDays, DataShop.CheckMonthCardReward(), DataShop.CheckMonthCardReward(),
                DataShop.CheckMonthCardExpire(), DataShop.CheckLifelongCardReward()));
            // DailyReset(5) with 1 day left is expected to stop at 0; the expiry check is then
            // true once, the month reward stays off, and the lifelong reward still comes.
            DataShop.DailyReset(5);
            Assert.Equal((0, true, false, false, true), (DataShop.MonthCardDays, DataShop.CheckMonthCardExpire(), DataShop.CheckMonthCardExpire(),
                DataShop.CheckMonthCardReward(), DataShop.CheckLifelongCardReward()));
        });
    }

    [Fact]
    public void Sign_OnceADay_SevenDayCycleGrantsEachDay() => Guarded(Keep("SignedDays", "IsSign"), () =>
    {
        // Eight sign-ins from zero cross the seven-day cycle: at i = 7, SignedDays is back to 7 %
        // 7 + 1 = 1 and the reward is day 0's again.
        Save("SignedDays", 0);
        for (int i = 0; i < 8; i++)
        {
            DataSign.DailyReset();
            int coin = Player.Coin;
            bool open = DataSign.CheckSignAvaible();
            Prop[] got = DataSign.Sign();
            // Sign must close the day's sign-in and add the coins (prop id 0) it returns;
            // Assert.Same requires the very array GetReward holds.
            Assert.Equal((true, false, i % 7 + 1, coin + got.Where(p => p.id == 0).Sum(p => p.num)), (open, DataSign.CheckSignAvaible(), DataSign.SignedDays, Player.Coin));
            Assert.Same(DataSign.GetReward(i % 7), got);
        }
    });

    [Fact]
    public void June_SignIn_FiveDaysOnceADay_EachDayItsAward() => Guarded(KeepJune() + Disown(2) + (() => NetTimeUtil.isJuneDay = true), () =>
    {
        // Starts the event unsigned at zero days; the undo also sets isJuneDay to true.
        SetJune(0, 0, 0, "");
        // coins, diamonds, candies, mecha, potions per day
        int[][] awards = { new[] { 100000, 0, 5, 0, 0 }, new[] { 0, 100, 5, 0, 0 }, new[] { 0, 100, 10, 10, 0 }, new[] { 50000, 60, 10, 0, 3 }, new int[5] };
        // Reads the five counters in the same order as the award rows; candies come from the first
        // candy task's progress.
        Func<int[]> state = () => new[] { Player.Coin, Player.Diamond, DataJuneDay.JuneDayDic[0].curProgress, Stock(204), Stock(300) };
        for (int d = 0; d < 5; d++)
        {
            DataJuneSign.DailyReset();
            Assert.True(DataJuneSign.CheckJuneSignAvaible());
            int[] before = state();
            Click(Home + "right/btn_june_sign", 1);
            Click("UI/ViewJuneSign/sign_panel/btn_get");
            // Zip adds each day's row to the counters read before: on day one coins must rise by
            // 100000 and candies by 5, nothing else.
            Assert.Equal(before.Zip(awards[d], (b, a) => b + a), state());
            // Only the fifth sign-in grants hero 2 and shows the new-hero line on the award
            // screen.
            Assert.Equal((d + 1, false, d == 4), (DataJuneSign.CurDays, DataJuneSign.CheckJuneSignAvaible(), DataHero.CheckhasHero(2)));
            Assert.Equal(d == 4, Shows("UI/ViewAward/content/role/name \"新英雄："));
            Click(Ok, 1);
            CloseRedPaper();
            Expect(AtHome());
        }
        // After five days a new day does not reopen the sign-in, and a further Sign leaves CurDays
        // at 5.
        DataJuneSign.DailyReset();
        Assert.False(DataJuneSign.CheckJuneSignAvaible());
        DataJuneSign.Sign();
        Assert.Equal(5, DataJuneSign.CurDays);
        Click(Home + "right/btn_june_sign", 1);
        Expect(Shows("sign_panel/btn_get [button disabled]") && Shows("\"今日已领\"") && !Shows("sign_panel/day_1 "));
        Click("UI/ViewJuneSign/btn_close", 1);
        CloseRedPaper();
        Expect(AtHome() && !Shows("UI/ViewJuneSign/"));
        SetJune(0, 0, 0, "");
        NetTimeUtil.isJuneDay = false;
        Assert.False(DataJuneSign.CheckJuneSignAvaible());
    });

    [Fact]
    public void June_CandyTasks_FollowTheCandyTotal_ExchangeSpendsItsCandies_LackOpensShop() => Guarded(KeepJune(), () =>
    {
        Func<S[]> states = () => DataJuneDay.JuneDayDic.Values.Select(x => x.curStatus).ToArray();
        // With 85 candies, tasks 0 and 1 are ready and task 2 is not.
        SetJune(5, 1, 0, "");
        DataProp.GetAeward(new Prop(10015, "糖果", 85));
        Assert.Equal(new[] { S.WAITRECEIVE, S.WAITRECEIVE, S.UNFINISH }, states());
        Click(Home + "right/btn_june_pack", 1);
        // Clicking the unfinished exchange opens the shop instead, and closing the shop returns to
        // the June screen, not home.
        Click("UI/ViewJuneDay/content/list/item_2/item_2", 1);
        Expect(Shows("UI/ViewShop/list/item_0/btn_buy [button]"));
        Click("UI/ViewShop/btn_close", 1);
        Expect(Shows("UI/ViewJuneDay/btn_close [button]") && !AtHome());
        var (coin, gem) = Money;
        // Exchanging item 1 pays 300000 coins and 200 diamonds and spends its candies: 85 leaves
        // 5, so task 0 falls back to unfinished at 5/30.
        Click("UI/ViewJuneDay/content/list/item_1/item_1");
        Assert.Equal((coin + 300000, gem + 200), Money);
        Assert.Equal(new[] { S.UNFINISH, S.COMPLETED, S.UNFINISH }, states());
        Expect(Shows("item_0/item_0/label \"进行中\"") && Shows("item_0/value \"获得糖果:5/30\""));
        Click(Ok);
        // 30 more candies bring the total to 35 and task 0 back to ready; the save string holds
        // one entry per task, and CandyNum follows the total.
        DataProp.GetAeward(new Prop(10015, "糖果", 30));
        Assert.Equal(new[] { S.WAITRECEIVE, S.COMPLETED, S.UNFINISH }, states());
        Assert.Equal(("0:35:1,1:35:2,2:35:0", 35), (DataHelper.LoadString("JuneData"), Int("CandyNum")));
        Click("UI/ViewJuneDay/btn_close", 1);
        Expect(AtHome());
    });
}
