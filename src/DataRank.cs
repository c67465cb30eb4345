/*
 * Supplies random names and the PVP ranking. Names come from the Names file, loaded once on first
 * use. The rank list is fetched through TallaRenMgr, and the callback runs inside the manager's
 * completion, after pvpRankerMe has been set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 排行与随机名字
/// </summary>
public class DataRank
{
    static ArrayList names;

    public static PVPRanker pvpRankerMe;

    public static string RandomName()
    {
        if (names == null)
            names = (ArrayList)MiniJSON.jsonDecode(DataHelper.ReadFile("Names"));
        return names[UnityEngine.Random.Range(0, names.Count)].ToString();
    }

    /// <summary>
    /// 向平台取PVP胜场榜，取前 count 名
    /// </summary>
    public static void GetPVPRankList(Action<PVPRanker[]> callback, int count)
    {
        TallaRenMgr mgr = TallaRenMgr.instance;
        mgr.GetRankList(() =>
        {
            List<PVPRanker> list = new List<PVPRanker>();
            pvpRankerMe = null;
            foreach (TallaRenMgr.RankItem item in mgr.rankItemList)
            {
                PVPRanker ranker = new PVPRanker { nickname = item.UserName, score_a = item.Value, value = item.Value, rank = item.Rank };
                // Keeps the first count items in the order received, but still scans the whole
                // list to find the player.
                if (list.Count < count)
                    list.Add(ranker);
                // Matches the player by nickname and takes only the first match.
                if (pvpRankerMe == null && item.UserName == mgr.p1.nickName)
                    pvpRankerMe = ranker;
            }
            // A player who is not on the list gets a placeholder ranked one past the end: with 50
            // entries, rank 51.
            if (pvpRankerMe == null)
                pvpRankerMe = new PVPRanker { nickname = mgr.p1.nickName, rank = mgr.rankItemList.Count + 1 };
            callback(list.ToArray());
        });
    }
}
