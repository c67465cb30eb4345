/*
 * Keeps coins, diamonds and stamina in saved data, falling back to the starting values from the
 * Settings file until a value is saved; each change saves the new total and refreshes the title
 * bar.
 */
using System.Collections;

/// <summary>
/// 玩家货币与体力，初始值在 Settings 配置中
/// </summary>
public class Player
{
    static Hashtable settings;

    /// <summary>
    /// Settings is decoded once, on first use, and kept for every later lookup.
    /// </summary>
    static int Setting(string key)
    {
        if (settings == null)
        {
            settings = (Hashtable)MiniJSON.jsonDecode(DataHelper.ReadFile("Settings"));
        }
        return int.Parse(settings[key].ToString());
    }

    public static int Coin { get { return DataHelper.LoadInt("Coin", Setting("coin")); } }
    public static int Diamond { get { return DataHelper.LoadInt("Diamond", Setting("diamond")); } }
    public static int Phy { get { return DataHelper.LoadInt("Phy", Setting("phy")); } }
    /// <summary>
    /// MaxPhy comes only from Settings, never from saved data.
    /// </summary>
    public static int MaxPhy { get { return Setting("maxPhy"); } }

    public static bool CoinEnough(int value)
    {
        return Coin >= value;
    }

    public static bool DiamondEnough(int value)
    {
        return Diamond >= value;
    }

    public static bool PhyEnough(int value)
    {
        return Phy >= value;
    }

    public static void ModifyCoin(int value)
    {
        DataHelper.Save("Coin", Coin + value);
        ViewTitle.UpdateValue();
    }

    public static void ModifyDiamond(int value)
    {
        DataHelper.Save("Diamond", Diamond + value);
        ViewTitle.UpdateValue();
    }

    public static void ModifyPhy(int value)
    {
        // A negative value spends: with Phy at 5, ModifyPhy(-3) saves 2.
        DataHelper.Save("Phy", Phy + value);
        ViewTitle.UpdateValue();
    }
}
