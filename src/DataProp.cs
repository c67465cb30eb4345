/*
 * Turns reward strings into Prop arrays, taking display names from a fixed table, and pays each
 * prop out. Coin, diamond and stamina go to Player, the candy id goes to a task check, and any
 * other id goes to power-up stock if that id exists there. It also keeps a daily count of free
 * lucky draws.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 道具发放
/// </summary>
public class DataProp
{
    static Dictionary<int, string> names = new Dictionary<int, string>
    {
        { 0, "金币" }, { 1, "钻石" }, { 2, "体力" }, { 300, "血瓶" }, { 203, "磁铁" }, { 302, "大招" }, { 204, "召唤机甲" }, { 10015, "糖果" }
    };

    /// <summary>
    /// "id-数量&id-数量" 转成道具数组，空串得到空数组
    /// </summary>
    public static Prop[] ParseProps(string str)
    {
        if (string.IsNullOrEmpty(str))
            return new Prop[0];
        string[] arr = str.Split('&');
        Prop[] props = new Prop[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            int id = int.Parse(arr[i].Split('-')[0]);
            // "0-500&2-5" gives id 0 with 500 and id 2 with 5; an id missing from the name table
            // gets an empty name.
            props[i] = new Prop(id, names.ContainsKey(id) ? names[id] : string.Empty, int.Parse(arr[i].Split('-')[1]));
        }
        return props;
    }

    public static void GetAeward(Prop prop)
    {
        switch (prop.id)
        {
            case 0:
                Player.ModifyCoin(prop.num);
                break;
            case 1:
                Player.ModifyDiamond(prop.num);
                break;
            case 2:
                Player.ModifyPhy(prop.num);
                break;
            case 10015:
                DataJuneDay.CheckCandyTask(prop.num);
                break;
            default:
                // An id that is neither special nor a power-up is only logged, and nothing is
                // granted.
                if (DataPowerUp.PowerUpDic.ContainsKey(prop.id))
                    DataPowerUp.ModifyNum(prop.id, prop.num);
                else
                    Debug.LogWarning("GetAeward unknown prop:" + prop.id);
                break;
        }
    }

    /// <summary>
    /// 今日剩余免费抽奖次数
    /// </summary>
    public static int LuckDrawHasFree { get { return DataHelper.LoadInt("LuckDrawFree", 1); } }

    public static void UseLuckDrawFree()
    {
        // With no save the count reads 1; it never drops below 0.
        DataHelper.Save("LuckDrawFree", Mathf.Max(0, LuckDrawHasFree - 1));
    }

    public static void DailyReset()
    {
        DataHelper.Save("LuckDrawFree", 1);
    }
}
