/*
 * Runs a networked PVP match through TallaRenMgr. StartMatch launches a coroutine that joins a
 * room, joins again about every 2 seconds while p1 is not ready, and gives up after 15 seconds.
 * The join callback calls the success callback only when the matched p2 is not a robot. During
 * play, the player's score goes out through SendScoreEvent and the rival's stats are read back
 * from the manager's p2 record. Player death sends a final score and runs the base game-over one
 * frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RealPVPAI : PVPAI
{
    static RealPVPAI instance = null;
    public static RealPVPAI Instance
    {
        get
        {
            if (instance == null) instance = new RealPVPAI();
            return instance;
        }
    }

    /// <summary>
    /// Compared with the time since the last join attempt, which is checked on each 0.5 second
    /// poll.
    /// </summary>
    float login_timeout = 2f;//2秒 如果没有加入过房间,就再加入一次
    float login_timeout_timer = 0;
    float start_time;
    float match_timeout = 15;//15秒如果没匹配到人，就结束匹配 返回false
    float match_start_time = 0;
    bool matchEnd;
    bool matchSuccess;
    UnityAction callback_fail;
    UnityAction callback_success;

    public override void StartMatch(UnityAction match_success, UnityAction match_fail)
    {
        login_timeout_timer = 0;
        matchEnd = false;
        matchSuccess = false;
        callback_fail = match_fail;
        callback_success = match_success;
        // Clearing the name makes the end of match() wait until the rival's nickname has arrived.
        this.rival_name = string.Empty;
        run1 = CoroutineRunner.StartCoroutineRunner(match());
    }

    Coroutine run1, run2;
    IEnumerator match()
    {
        start_time = Time.realtimeSinceStartup;
        TallaRenMgr.instance.ResetState();
        // A robot opponent goes to the fail callback even though matchSuccess becomes true, so the
        // coroutine still goes on to wait for the rival's name.
        TallaRenMgr.instance.JoinRoom(() =>
        {
            matchEnd = true;
            matchSuccess = true;

            if (TallaRenMgr.instance.p2.isRobot)
            {
                callback_fail();
            }
            else
            {
                callback_success();
            }
        });
        // Set once and never reset by retries, so the 15 second limit covers the whole search.
        match_start_time = Time.realtimeSinceStartup;
        while (!matchEnd)
        {
            yield return new WaitForSeconds(0.5f);
            login_timeout_timer = Time.realtimeSinceStartup - start_time;
            // Resetting start_time after a retry means the next retry comes at least 2 seconds
            // later; with 0.5 second polling, retries land near 2 s, 4 s, 6 s while p1 stays
            // unready.
            if (login_timeout_timer >= login_timeout && !TallaRenMgr.instance.p1.isReady)
            {
                TallaRenMgr.instance.JoinRoom(() =>
                {
                    matchEnd = true;
                    matchSuccess = true;
                    if (TallaRenMgr.instance.p2.isRobot)
                    {
                        callback_fail();
                    }
                    else
                    {
                        callback_success();
                    }
                });

                start_time = Time.realtimeSinceStartup;
            }

            if (Time.realtimeSinceStartup - match_start_time >= match_timeout)
            {
                matchEnd = true;
                matchSuccess = false;
                callback_fail();
            }
        }

        // On timeout the runner handle is passed to StopRunner instead of entering the name wait
        // below.
        if (!matchSuccess)
            CoroutineRunner.StopRunner(run1);

        // Polls every 0.2 seconds and copies the hero id along with the nickname.
        while (this.rival_name == null || this.rival_name.Length == 0)
        {
            yield return new WaitForSeconds(0.2f);
            this.rival_name = TallaRenMgr.instance.p2.nickName;
            this.rival_heroid = TallaRenMgr.instance.p2.heroId;
        }
    }

    /// <summary>
    /// 更新p2的数据
    /// </summary>
    protected override void Update_P1ToP2(float posZ, int s, int k, int c)
    {
        TallaRenMgr.instance.SendScoreEvent(
            s,
            k,
            c);
    }

    /// <summary>
    /// 更新p1的数据
    /// </summary>
    protected override void Update_P2ToP1(float posZ, int s, int k, int c)
    {
        // Only posZ is taken from the arguments; score, kills and coins come from the manager's p2
        // record.
        p2_posZ = posZ;
        p2_score = TallaRenMgr.instance.p2.score;
        p2_killcount = TallaRenMgr.instance.p2.killcount;
        p2_coin = TallaRenMgr.instance.p2.coin;
    }

    public override void P1Die()
    {
        TallaRenMgr.instance.SendScoreEvent(
            p1_score,
            p1_killcount,
            p1_coin);

        // Sends the player's final score first, then defers the base game-over.
        run2 = CoroutineRunner.StartCoroutineRunner(DelayGameOver());
    }

    public override void P2Die()
    {
        base.P2Die();

        // Records the player's current z as the die distance when the rival dies.
        cp.DieDistance = p1_posZ;
    }

    IEnumerator DelayGameOver()
    {
        // Refreshes p2's stats from the manager one frame before the base game-over reads them.
        Update_P2ToP1(0, 0, 0, 0);
        yield return null;
        base.P1Die();
    }

    public override void Destory()
    {
        base.Destory();
        // Stops both the match coroutine and any pending delayed game-over.
        CoroutineRunner.StopRunner(run1);
        CoroutineRunner.StopRunner(run2);
    }
}
