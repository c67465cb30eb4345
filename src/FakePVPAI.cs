//这是一个模拟的假的PVP流程管理器
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using DG.Tweening;

public class FakePVPAI : PVPAI
{
    static FakePVPAI instance = null;
    /// <summary>
    /// Created lazily; Destory clears the field so the next access builds a fresh instance with
    /// reset state.
    /// </summary>
    public static FakePVPAI Instance
    {
        get
        {
            if (instance == null) instance = new FakePVPAI();
            return instance;
        }
    }

    float random_time;
    float random_time_timer = 0;
    bool matchEnd;
    UnityAction callback_fail;
    UnityAction callback_success;
    float delay_time;

    float dieDist = -1;
    float dist_from_endpoint;

    public override void StartMatch(UnityAction match_success, UnityAction match_fail)
    {
        // The fake search succeeds after a random 5 to 10 seconds, measured with the accumulated
        // frame time in match().
        random_time = UnityEngine.Random.Range(5f, 10f);
        matchEnd = false;
        callback_fail = match_fail;
        callback_success = match_success;
        CoroutineRunner.StartCoroutineRunner(match());
    }

    IEnumerator match()
    {
        while (!matchEnd)
        {
            // A plain value yields for one frame, so the timer grows by one Time.deltaTime per
            // frame.
            yield return 1;
            random_time_timer += Time.deltaTime;
            if (random_time_timer >= random_time)
            {
                matchEnd = true;
                // The random rival name is set before the success callback so it is ready when
                // that callback runs.
                this.rival_name = DataRank.RandomName();
                callback_success();
            }
        }
    }

    float time_now;

    int preP2_poz;
    protected override void Update_P2ToP1(float posZ, int s, int k, int c)
    {
        // The fake rival's stats are pushed into the manager's p2 record.
        TallaRenMgr.instance.p2.score = s;
        TallaRenMgr.instance.p2.killcount = k;
        TallaRenMgr.instance.p2.coin = c;
    }

    protected override void Update_P1ToP2(float posZ, int s, int k, int c)
    {
        TallaRenMgr.instance.SendScoreEvent(
            s,
            k,
            c);
    }

    public override void StartGame()
    {
        base.StartGame();

        #region 配置假AI 是否会死亡

        // With a 5% chance the fake rival dies at a random distance between 200 and map_len; -1
        // means it never dies.
        if (UnityEngine.Random.Range(0f, 1f) < 0.05f)
        {
            dieDist = UnityEngine.Random.Range(200f, this.map_len);
        }
        else
        {
            //假AI不会死亡
            dieDist = -1;
        }
        this.cp.DieDistance = this.dieDist;
        #endregion
    }

    protected override void Update()
    {
        #region 假AI需要每帧跟着玩家的活动AI循环调用

        if (PVPController.Instance.shadow != null)
        {
            // While no shadow exists, p2_posZ keeps its previous value and no progress is counted.
            p2_posZ = PVPController.Instance.shadow.transform.position.z;
        }

        // Progress is truncated to whole units; for example, with a previous 10 and a current
        // 13.7, dist is 3 and preP2_poz becomes 13.
        int dist = (int)(p2_posZ - preP2_poz);
        if (dist > 0)
        {
            preP2_poz = (int)p2_posZ;

            p2_score = p2_score +
                (UnityEngine.Random.Range(0f, 1f) < 0.95f ?
                dist :
                0);

            // The integer Range(1, 2) excludes its upper bound and returns 1, so the coin gain
            // equals dist 95% of the time.
            int addcoin = UnityEngine.Random.Range(0f, 1f) < 0.95 ?
                UnityEngine.Random.Range(1, 2) * dist :
                0;

            p2_coin = p2_coin + addcoin;


            // Each frame with forward progress has a 1 in 100 chance of adding one kill.
            p2_killcount = p2_killcount +
                (UnityEngine.Random.Range(0, 100) < 1 ? 1 : 0);
        }


        #endregion
    }

    public override void Destory()
    {
        base.Destory();

        if(instance != null)
            instance = null;
    }



    public override void P1Die()
    {
        base.P1Die();
        // The fake rival dies together with the player, so both sides end at once.
        P2Die();
    }
}
