/*
 * Runs a daily sign-in cycle whose per-day rewards come from the Sign config; Init must run first.
 * SignedDays counts days signed in the current cycle, and IsSign marks today as signed. Sign pays
 * out and sets both, while DailyReset clears today's mark and restarts the cycle once the last day
 * has been signed.
 */
using System.Collections;

/// <summary>
/// 每日签到：七天一轮，奖励在 Sign 配置中
/// </summary>
public class DataSign
{
    static Prop[][] rewards;

    public static void Init()
    {
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(DataHelper.ReadFile("Sign"));
        rewards = new Prop[arr.Count][];
        for (int i = 0; i < arr.Count; i++)
            rewards[i] = DataProp.ParseProps(arr[i].ToString());
    }

    /// <summary>
    /// 本轮已签天数
    /// </summary>
    public static int SignedDays { get { return DataHelper.LoadInt("SignedDays", 0); } }

    public static Prop[] GetReward(int day)
    {
        return rewards[day];
    }

    public static bool CheckSignAvaible()
    {
        // Reads the IsSign mark, which Sign sets and DailyReset clears.
        return DataHelper.LoadInt("IsSign", 0) == 0;
    }

    /// <summary>
    /// 签到并发放当天奖励
    /// </summary>
    public static Prop[] Sign()
    {
        // The modulo keeps the index in range: with 7 reward days and SignedDays at 7, day 0 is
        // paid.
        int day = SignedDays % rewards.Length;
        foreach (Prop prop in rewards[day])
            DataProp.GetAeward(prop);
        // Stores day + 1, so after a wrap the count starts again at 1.
        DataHelper.Save("SignedDays", day + 1);
        DataHelper.Save("IsSign", 1);
        return rewards[day];
    }

    public static void DailyReset()
    {
        DataHelper.Save("IsSign", 0);
        if (SignedDays >= rewards.Length)
            DataHelper.Save("SignedDays", 0);
    }
}
