/*
 * Reads four event switches from the Settings file once, in the static constructor, and runs every
 * store's daily reset the first time CheckNewDay sees a new local date, also refilling stamina to
 * its maximum.
 */
using System;
using System.Collections;

/// <summary>
/// 活动开关（Settings 配置）与每日重置
/// </summary>
public class NetTimeUtil
{
    public static bool isJuneDay;
    public static bool springSale;
    public static bool isBlack;
    public static bool doubleBlack;

    static NetTimeUtil()
    {
        Hashtable settings = (Hashtable)MiniJSON.jsonDecode(DataHelper.ReadFile("Settings"));
        isJuneDay = (bool)settings["isJuneDay"];
        springSale = (bool)settings["springSale"];
        isBlack = (bool)settings["isBlack"];
        doubleBlack = (bool)settings["doubleBlack"];
    }

    /// <summary>
    /// 每个自然日第一次调用时执行每日重置
    /// </summary>
    public static void CheckNewDay()
    {
        // The day number counts whole days since the tick epoch, so any change of date, forward or
        // back, resets.
        int today = (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);
        int lastDay = DataHelper.LoadInt("LastDay", 0);
        if (today == lastDay)
            return;
        DataHelper.Save("LastDay", today);
        DataJuneSign.DailyReset();
        DataSign.DailyReset();
        DataTask.DailyReset();
        DataProp.DailyReset();
        // DataShop gets the days passed; with no saved day, lastDay is 0 and this is the whole
        // count.
        DataShop.DailyReset(today - lastDay);
        // 体力每日补满
        if (Player.Phy < Player.MaxPhy)
            Player.ModifyPhy(Player.MaxPhy - Player.Phy);
    }
}
