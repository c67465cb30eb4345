using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挑战模式英雄接力
/// </summary>
public static class TeamRelay
{
    //队伍中的英雄id，按出场顺序
    public static List<int> team = new List<int>();

    //当前出场的英雄
    public static int curIndex = -1;

    /// <summary>
    /// The chosen hero leads, followed by the other owned heroes, three at most.
    /// </summary>
    public static void SetDefaultTeam()
    {
        team.Clear();
        team.Add(HeroAgent.ID);
        foreach (int id in DataHero.HeroOwnsIds())
        {
            if (team.Count < 3 && id != HeroAgent.ID)
                team.Add(id);
        }
    }

    public static void Reset()
    {
        curIndex = -1;
    }

    /// <summary>
    /// The next hero of the team takes over where the last one stopped, in its lane, and runs on
    /// at once with 2 s of grace. Returns false when no hero is left.
    /// </summary>
    public static bool HeroRelay()
    {
        if (curIndex + 1 >= team.Count)
            return false;
        curIndex++;

        HeroController cur = HeroAgent.GetCurController();
        HeroController.Lane lane = cur != null ? cur.CurLane : GameAttribute.defaultLane;
        Vector3 pos = new Vector3(GameAttribute.lanePos[(int)lane], 0, HeroAgent.heroPos.z);
        HeroAgent.HeroBirth(pos, lane, team[curIndex]);
        HeroAgent.ReadyGo();
        HeroAgent.curHero.Invincible(2);
        return true;
    }
}
