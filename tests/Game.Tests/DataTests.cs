/*
 * Tests the game's saved data rules against the live static tables and the DataHelper store: hero
 * ownership, upgrade costs and stats, level stars and locks, power-up upgrades, daily tasks and
 * the new-day reset. These tables and saved keys are shared by every test. So each test first
 * captures the current state, either with a Keep helper that returns a restoring action or with
 * local copies. It then changes that state freely and puts the captured state back in a finally
 * block. Money is always driven through SetMoney, so a check can land the balance on an exact
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using static Task.TaskStatus;

public class DataTests : GameTest
{
    /// <summary>
    /// Reads the private static list through reflection, so it is the very list DataHero works on,
    /// and clearing or refilling it changes what DataHero sees.
    /// </summary>
    static List<HeroInfo> Heroes =>
        (List<HeroInfo>)typeof(DataHero).GetField("heroList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static string State(HeroInfo h) => h.isOwn + "," + h.level + "," + h.hpLevel + "," + h.atkLevel + "," + h.scoreLevel;

    /// <summary>
    /// Passes the difference between target and current balance, e.g. from 300 coins to a target of
    /// 1000 it calls ModifyCoin(700).
    /// </summary>
    static void SetMoney(int coin, int diamond)
    {
        Player.ModifyCoin(coin - Player.Coin);
        Player.ModifyDiamond(diamond - Player.Diamond);
    }

    // Puts the heroes, chosen hero and money back as they were and saves (SetHeroOwn(0) changes nothing).
    static Action KeepHeroes()
    {
        // Keeps each hero object together with its field values, so the restore can refill the
        // list with the original objects in their original order even after a reload has replaced
        // them.
        var snap = Heroes.Select(h => (h, h.isOwn, h.level, h.hpLevel, h.atkLevel, h.scoreLevel)).ToList();
        int coin = Player.Coin, diamond = Player.Diamond, agent = HeroAgent.ID;
        return () =>
        {
            Heroes.Clear();
            foreach (var s in snap)
            {
                Heroes.Add(s.h);
                (s.h.isOwn, s.h.level, s.h.hpLevel, s.h.atkLevel, s.h.scoreLevel) = (s.isOwn, s.level, s.hpLevel, s.atkLevel, s.scoreLevel);
            }
            DataHero.SetHeroOwn(0);
            HeroAgent.ID = agent;
            SetMoney(coin, diamond);
        };
    }

    /// <summary>
    /// Proves both the exact price and the currency. With a coin cost of 500 it first gives 499
    /// coins and a million diamonds, so the check must fail. It then gives 500 coins and 0
    /// diamonds, so the check must pass. For a diamond cost the two currencies swap roles.
    /// </summary>
    static void AssertCost(bool inDiamonds, int cost, Func<bool> canUp)
    {
        SetMoney(inDiamonds ? 1000000 : cost - 1, inDiamonds ? cost - 1 : 1000000);
        Assert.False(canUp());
        SetMoney(inDiamonds ? 0 : cost, inDiamonds ? cost : 0);
        Assert.True(canUp());
    }

    [Fact]
    public void Hero_OwnUpgradeCostsStats_SaveSurvivesReload()
    {
        Action restore = KeepHeroes();
        int id = Heroes.Count - 1;
        HeroInfo h = DataHero.GetHero(id);
        try
        {
            // Starts the target hero unowned at level 1 in every track, so the owned count and the
            // costs read below are known.
            h.isOwn = 0; h.level = h.hpLevel = h.atkLevel = h.scoreLevel = 1;
            int owned = DataHero.HeroOwnCount();
            DataHero.SetHeroOwn(id);
            Assert.True(DataHero.CheckhasHero(id));
            Assert.Contains(id, DataHero.HeroOwnsIds());
            Assert.Equal(owned + 1, DataHero.HeroOwnCount());

            // HeroCanUp and AttCanUp take no id; they check the hero selected here.
            HeroAgent.ID = id;
            AssertCost(false, h.levCast, DataHero.HeroCanUp);
            // The next-level values are read before Upgrade, because afterwards they describe the
            // following level.
            int hpNext = h.baseHPNext, atkNext = h.baseATKNext;
            DataHero.Upgrade(id);
            Assert.Equal(2, h.level);
            Assert.Equal(hpNext + h.plusHP, h.HP);
            Assert.Equal(atkNext, h.baseATK);

            AssertCost(false, h.plusHPCast, DataHero.AttCanUp);
            int plusHp = h.plusHPNext, plusAtk = h.plusATKNext;
            DataHero.UpgradePlusHP(id);
            DataHero.UpgradePlueAtk(id);
            Assert.Equal(plusHp, h.plusHP);
            Assert.Equal(h.baseATK + plusAtk, h.ATK);
            // Unowns the first hero before the last upgrade, so the check after reload can show it
            // comes back owned regardless.
            Heroes[0].isOwn = 0;
            DataHero.UpgradePlueScore(id);
            Assert.Equal(2, h.scoreLevel);

            var saved = Heroes.Select(State).ToList();
            Heroes.Clear();
            // Init refills the emptied list from the save, so the comparison checks what was
            // persisted rather than the objects in memory.
            DataHero.Init();
            Assert.Equal(saved.Skip(1), Heroes.Skip(1).Select(State));
            Assert.True(Heroes[0].IsOwn, "the first hero is owned after loading whatever the save says");
            // Substring(1) drops the leading isOwn digit and compares only the four levels, which
            // holds while isOwn prints as one character.
            Assert.Equal(saved[0].Substring(1), State(Heroes[0]).Substring(1));
        }
        finally { restore(); }
    }

    [Fact]
    public void Hero_FifthLevelsCostDiamonds_LevelCapsAt25_TalentsAt10_TablesCoverEveryLevel()
    {
        Action restore = KeepHeroes();
        int id = Heroes.Count - 1;
        HeroInfo h = DataHero.GetHero(id);
        try
        {
            foreach (HeroInfo x in Heroes)
            {
                // Levels 1 to 24 must each have a positive cost and a positive next HP, and level
                // 25 must have both at 0, which marks the cap.
                for (byte lv = 1; lv <= 25; lv++)
                {
                    x.level = lv;
                    Assert.True(lv == 25 ? x.levCast == 0 && x.baseHPNext == 0 : x.levCast > 0 && x.baseHPNext > 0, x.name + lv);
                }
                for (byte t = 1; t <= 10; t++)
                {
                    x.hpLevel = x.atkLevel = x.scoreLevel = t;
                    // Below talent level 10 all three talent costs must be positive; at 10 the HP
                    // talent cost must be 0.
                    Assert.True(t == 10 ? x.plusHPCast == 0 : x.plusHPCast > 0 && x.plusATKCast > 0 && x.plusScoreRateCast > 0, x.name + t);
                }
            }

            HeroAgent.ID = id;
            // Upgrading from level 4 to 5 is charged in diamonds, while from level 5 it is back to
            // coins.
            h.level = 4;
            AssertCost(true, h.levCast, DataHero.HeroCanUp);
            h.level = 5;
            AssertCost(false, h.levCast, DataHero.HeroCanUp);

            // Attack and score talents are capped here with no cost, so AttCanUp depends only on
            // the HP talent, whose step from 4 to 5 must be paid in diamonds.
            h.hpLevel = 4; h.atkLevel = h.scoreLevel = 10;
            Assert.Equal(0, h.plusATKCast + h.plusScoreRateCast);
            AssertCost(true, h.plusHPCast, DataHero.AttCanUp);

            h.level = 24;
            DataHero.Upgrade(id);
            // The second call starts at the cap and must leave the level at 25; the same holds for
            // the HP talent at 10 below.
            DataHero.Upgrade(id);
            Assert.Equal(25, h.level);
            h.hpLevel = 9;
            DataHero.UpgradePlusHP(id);
            DataHero.UpgradePlusHP(id);
            Assert.Equal(10, h.hpLevel);
            // With a million of each currency, both checks can fail only because the caps are
            // reached.
            SetMoney(1000000, 1000000);
            Assert.False(DataHero.HeroCanUp());
            Assert.False(DataHero.AttCanUp());

            h.level = 1;
            int[] before = DataHero.HeroStats();
            h.level = 12;
            // Going from level 1 to 12 must raise only the first two of the five stat entries,
            // each by exactly one.
            Assert.Equal(new[] { 1, 1, 0, 0, 0 }, DataHero.HeroStats().Zip(before, (a, b) => a - b));
        }
        finally { restore(); }
    }

    static DataLevel Levels(bool hard) => hard ? DataLevelHard.Instance : DataLevelNormal.Instance;

    /// <summary>
    /// Writes the target level, the locked flag and the comma list of stars under the mode's key
    /// prefix, then reloads that mode from them.
    /// </summary>
    static void LoadLevels(bool hard, int target, int locked, string stars)
    {
        string k = hard ? "LevelHard" : "LevelNormal";
        DataHelper.Save(k + "Target", target);
        DataHelper.Save(k + "Locked", locked);
        DataHelper.Save(k + "Stars", stars);
        Reload(hard);
    }

    static void Reload(bool hard) { if (hard) DataLevelHard.Instance.Init(); else DataLevelNormal.Instance.Init(); }

    /// <summary>
    /// Reads the three keys now; the returned action writes them back and reloads.
    /// </summary>
    static Action KeepLevels(bool hard)
    {
        string k = hard ? "LevelHard" : "LevelNormal";
        int t = DataHelper.LoadInt(k + "Target"), l = DataHelper.LoadInt(k + "Locked");
        string s = DataHelper.LoadString(k + "Stars");
        return () => LoadLevels(hard, t, l, s);
    }

    [Fact]
    public void Level_StarsLockForwardBoxes_SurviveReload()
    {
        Action restore = KeepLevels(false), restoreHard = KeepLevels(true);
        try
        {
            LoadLevels(false, 0, 0, "");
            DataLevel d = Levels(false);
            // From an empty save, target 0 and unlocked, one step forward must succeed and leave
            // level 1 as a locked target.
            Assert.True(d.LevelForward());
            Assert.Equal(1, d.TargetLevID);
            Assert.True(d.Locked);
            d.UnLockLev();
            Assert.False(d.Locked);
            // After these calls the stars are 3, 3, 2, 0, 3, 0, and their total 3+3+2+3 gives the
            // expected 11.
            d.UpdateLevelStar(0, 3);
            Assert.Equal(3, d.ReceiveRMBBox(1).star);
            Assert.Equal(2, d.ReceiveFreeBox(2).star);
            Assert.Equal(3, d.ReceiveFreeBox(4).star);
            Assert.Equal(11, d.Star);

            Reload(false);
            Assert.Equal(1, d.TargetLevID);
            Assert.False(d.Locked);
            Assert.Equal(new[] { 3, 3, 2, 0, 3, 0 }, d.LeveList.Take(6).Select(l => l.star));

            // The hard levels load and save the same way (DataLevelHard inherits it), under their own keys.
            LoadLevels(true, 2, 1, "1,2");
            DataLevel h = Levels(true);
            // The star list "1,2" gives level 0 one star and level 1 two.
            Assert.True(h.Locked && h.TargetLevID == 2 && h.LeveList[1].star == 2);
            h.UnLockLev();
            Assert.Equal(0, DataHelper.LoadInt("LevelHardLocked"));
            // Unlocking the hard mode must rewrite only the hard keys; the normal stars saved
            // earlier must still be there.
            Assert.StartsWith("1,2,0,", DataHelper.LoadString("LevelHardStars"));
            Assert.StartsWith("3,3,2,0,3,0,", DataHelper.LoadString("LevelNormalStars"));
        }
        finally { restore(); restoreHard(); }
    }

    [Fact]
    public void Level_LockFollowsTargetLevelStars_ForwardStopsAtLast()
    {
        Action restore = KeepLevels(false);
        try
        {
            LoadLevels(false, 0, 0, "");
            DataLevel d = Levels(false);
            d.LevelForward();
            d.LevelForward();
            Assert.Equal(2, d.GetLevel(d.TargetLevID).unlockStar);
            Assert.True(d.Locked);
            // Target level 2 needs 2 stars. One star on level 5 keeps it locked, a second on level
            // 6 unlocks it, and taking that star away locks it again. This matches a star total
            // checked against the unlockStar value.
            d.UpdateLevelStar(5, 1);
            Assert.True(d.Locked);
            d.UpdateLevelStar(6, 1);
            Assert.False(d.Locked);
            d.UpdateLevelStar(6, 0);
            Assert.True(d.Locked);

            int last = d.LeveList.Count - 1;
            // Stepping until LevelForward fails must end on the last index, and a further call
            // must fail again and leave the new target locked.
            while (d.LevelForward()) { }
            Assert.False(d.LevelForward());
            Assert.Equal(last, d.TargetLevID);
            Assert.True(d.Locked);
        }
        finally { restore(); }
    }

    [Fact]
    public void PowerUp_UpgradeCostsUntilMaxLevel_ThenStops_StockNeverNegative()
    {
        var all = DataPowerUp.PowerUpDic.Values.ToList();
        var snap = all.Select(p => (p.level, p.num)).ToList();
        try
        {
            foreach (PowerUp p in all)
            {
                // Every level below the maximum must cost coins and the maximum must cost nothing.
                // Any type other than Consume must also have a positive duration at every level.
                for (p.level = 1; p.level <= p.maxLevel; p.level++)
                    Assert.True((p.level < p.maxLevel ? p.CoinCast > 0 : p.CoinCast == 0) && (p.type == PowerUp.Type.Consume || p.Duration > 0), p.name + p.level);
            }
            PowerUp m = DataPowerUp.GetPowerUp(203);
            m.level = 1;
            DataPowerUp.Upgrade(203);
            Assert.Equal(2, m.level);
            m.level = m.maxLevel - 1;
            DataPowerUp.Upgrade(203);
            // The second call starts at the maximum and must leave the level there.
            DataPowerUp.Upgrade(203);
            Assert.Equal(m.maxLevel, m.level);
            Assert.Equal(0, m.CoinCast);
            // Removing five more than the stock must stop at 0, never below.
            DataPowerUp.ModifyNum(203, -m.num - 5);
            Assert.Equal(0, m.num);
            // The saved text must hold this power-up as id:level:stock.
            Assert.Contains("203:" + m.maxLevel + ":0", DataHelper.LoadString("PowerUpData"));
        }
        finally
        {
            for (int i = 0; i < all.Count; i++) { all[i].level = snap[i].level; all[i].num = snap[i].num; }
            // A zero change made after the fields are restored, so the saved PowerUpData is
            // written again, now from the restored values.
            DataPowerUp.ModifyNum(203, 0);
        }
    }

    static Action KeepTasks()
    {
        // Captures each task's progress and status and the saved TaskData text, and the returned
        // action writes both back.
        var snap = DataTask.TaskDic.Values.Select(t => (t, t.curProgress, t.curStatus)).ToList();
        string saved = DataHelper.LoadString("TaskData");
        return () =>
        {
            foreach (var s in snap) { s.t.curProgress = s.curProgress; s.t.curStatus = s.curStatus; }
            DataHelper.Save("TaskData", saved);
        };
    }

    [Fact]
    public void DailyTasks_LevelPassCountsUnfinishedOnly_RewardOnce()
    {
        Action restore = KeepTasks();
        int coin = Player.Coin, diamond = Player.Diamond, phy = Player.Phy;
        try
        {
            DataTask.DailyReset();
            Assert.False(DataTask.HasReward);
            // Three level passes must leave the saved tasks as "0:1:1,1:3:1,2:3:0", read as
            // id:progress:status. Task 0 finishes after one pass and stops counting, while tasks 1
            // and 2 reach 3.
            for (int i = 0; i < 3; i++) DataTask.LevelPass();
            Assert.True(DataTask.HasReward);
            Assert.Equal("0:1:1,1:3:1,2:3:0", DataHelper.LoadString("TaskData"));

            // Claiming finished task 0 must return two rewards and add exactly 500 coins.
            Assert.Equal(2, DataTask.ReceiveReward(0).Length);
            Assert.Equal(coin + 500, Player.Coin);
            Assert.Equal(COMPLETED, DataTask.TaskDic[0].curStatus);
            // A second claim on task 0 and a claim on unfinished task 2 must both return nothing
            // and leave the coins unchanged.
            Assert.Empty(DataTask.ReceiveReward(0));
            Assert.Empty(DataTask.ReceiveReward(2));
            Assert.Equal(coin + 500, Player.Coin);
        }
        finally
        {
            restore();
            SetMoney(coin, diamond);
            Player.ModifyPhy(phy - Player.Phy);
        }
    }

    [Fact]
    public void NewDay_ResetsDailyStateOnce_RefillsStaminaOnlyUpToMax()
    {
        string[] keys = { "LastDay", "IsSign", "IsJuneSign", "SignedDays", "MonthCardDays", "MonthCardReward", "MonthCardExpire", "LifelongReward" };
        var ints = keys.ToDictionary(k => k, k => DataHelper.LoadInt(k));
        int draw = DataProp.LuckDrawHasFree, phy = Player.Phy;
        Action restoreTasks = KeepTasks();
        // The local date counted in whole days, so saving today - 1 as LastDay makes the next
        // check see a new day.
        int today = (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);
        // Puts every daily mark in its used state: both signs taken, the free draw spent, stamina
        // at 1 and one level pass counted.
        Action markDay = () =>
        {
            DataHelper.Save("IsSign", 1);
            DataHelper.Save("IsJuneSign", 1);
            DataProp.UseLuckDrawFree();
            Player.ModifyPhy(1 - Player.Phy);
            DataTask.LevelPass();
        };
        // Joins the five daily values: sign, June sign, free draw, stamina and the progress of
        // task 1.
        Func<string> marks = () => string.Join(",", DataHelper.LoadInt("IsSign"), DataHelper.LoadInt("IsJuneSign"),
            DataProp.LuckDrawHasFree, Player.Phy, DataTask.TaskDic[1].curProgress);
        try
        {
            DataTask.DailyReset();
            markDay();
            DataHelper.Save("LastDay", today - 1);
            NetTimeUtil.CheckNewDay();
            Assert.Equal(today, DataHelper.LoadInt("LastDay"));
            // After the day changes the signs and progress must be cleared, the free draw restored
            // and stamina refilled to MaxPhy.
            Assert.Equal("0,0,1," + Player.MaxPhy + ",0", marks());
            markDay();
            // A second check on the same day must change nothing, so the marks stay exactly as
            // markDay left them.
            NetTimeUtil.CheckNewDay();
            Assert.Equal("1,1,0,1,1", marks());

            // Stamina already five above MaxPhy must not be cut down by the new-day refill.
            Player.ModifyPhy(Player.MaxPhy + 5 - Player.Phy);
            DataHelper.Save("LastDay", today - 1);
            NetTimeUtil.CheckNewDay();
            Assert.Equal(Player.MaxPhy + 5, Player.Phy);
        }
        finally
        {
            foreach (var kv in ints) DataHelper.Save(kv.Key, kv.Value);
            DataHelper.Save("LuckDrawFree", draw);
            Player.ModifyPhy(phy - Player.Phy);
            restoreTasks();
        }
    }
}
