/*
 * Builds the power-up table from the PowerUp JSON config, keyed by id, and then overlays each id's
 * saved level and stock. Every change rewrites the whole table under one save key. Init must run
 * first, because the other members index the dictionary directly, and that throws for an unknown
 * id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 能力道具数据：等级与库存
/// </summary>
public class DataPowerUp
{
    public static Dictionary<int, PowerUp> PowerUpDic = new Dictionary<int, PowerUp>();

    public static void Init()
    {
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(DataHelper.ReadFile("PowerUp"));
        foreach (Hashtable temp in arr)
        {
            // Slash-separated values, one per level: "100/200/400" gives three costs.
            string[] cast = temp["coinCast"].ToString().Split('/');
            string[] duraArr = temp["dura"].ToString().Split('/');
            int[] coinCast = new int[cast.Length];
            float[] dura = new float[duraArr.Length];
            for (int i = 0; i < cast.Length; i++)
                coinCast[i] = int.Parse(cast[i]);
            for (int i = 0; i < duraArr.Length; i++)
                dura[i] = float.Parse(duraArr[i]);
            PowerUp p = new PowerUp(int.Parse(temp["id"].ToString()), temp["name"].ToString(),
                (PowerUp.Type)System.Enum.Parse(typeof(PowerUp.Type), temp["type"].ToString()),
                int.Parse(temp["maxLevel"].ToString()), int.Parse(temp["num"].ToString()),
                int.Parse(temp["price"].ToString()), temp["des"].ToString(), coinCast, dura);
            // Assigning through the indexer means a duplicate id in the config replaces the
            // earlier entry instead of throwing.
            PowerUpDic[p.id] = p;
        }
        // 存档格式 id:等级:数量
        string data = DataHelper.LoadString("PowerUpData", string.Empty);
        if (data == string.Empty)
            return;
        // An entry "3:2:5" restores id 3 at level 2 with 5 in stock; ids missing from the config
        // are skipped.
        foreach (string item in data.Split(','))
        {
            string[] v = item.Split(':');
            int id = int.Parse(v[0]);
            if (PowerUpDic.ContainsKey(id))
            {
                PowerUpDic[id].level = int.Parse(v[1]);
                PowerUpDic[id].num = int.Parse(v[2]);
            }
        }
    }

    public static PowerUp GetPowerUp(int id)
    {
        return PowerUpDic[id];
    }

    public static void Upgrade(int id)
    {
        PowerUp p = PowerUpDic[id];
        // Clamped, so repeated upgrades stop at maxLevel.
        p.level = Mathf.Min(p.level + 1, p.maxLevel);
        Save();
    }

    public static void FullLevel(int id)
    {
        PowerUpDic[id].level = PowerUpDic[id].maxLevel;
        Save();
    }

    /// <summary>
    /// 增减库存
    /// </summary>
    public static void ModifyNum(int id, int value)
    {
        PowerUp p = PowerUpDic[id];
        // Stock never goes below 0: with 2 in stock, ModifyNum(id, -5) leaves 0.
        p.num = Mathf.Max(0, p.num + value);
        Save();
    }

    static void Save()
    {
        List<string> list = new List<string>();
        foreach (PowerUp p in PowerUpDic.Values)
            list.Add(p.id + ":" + p.level + ":" + p.num);
        DataHelper.Save("PowerUpData", string.Join(",", list.ToArray()));
    }
}
