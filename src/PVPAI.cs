/*
 * Holds the state for a two-player run: each side's score, kill count, coins and z position, plus
 * whether each has ended. GameUpdate is called every frame. Its first tick comes after 0.2 s and
 * later ticks every 0.1 s. Each tick calls Update and then passes every still-running player's
 * values to the exchange hook. The base hooks and StartMatch are empty. The game ends only once
 * P1Die and P2Die have both run.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class PVPAI
{
    public float die_pos_z;
    protected ControlPlayerBase cp;
    public float map_len =2100;

    public int p1_score, p1_killcount, p1_coin;
    public int p2_score, p2_killcount, p2_coin;
    public float p1_posZ, p2_posZ;

    Transform p2_trans;

    public int rival_heroid;
    public string rival_name=string.Empty;

    public bool isGameEnd;
    public bool p1_end, p2_end;

    /// <summary>
    /// The first delay is 0.2 s, but later ticks reset it to 0.1 s.
    /// </summary>
    float timer=0.2f;

    Coroutine runner;

    protected virtual void Update_P1ToP2(float posZ, int s, int k, int c)
    {
    }

    protected virtual void Update_P2ToP1(float posZ, int s, int k, int c)
    {
    }

    protected virtual void Update()
    {

    }

    public virtual void P1Die()
    {
        p1_end = true;
        // p1_end was just set, so the game ends exactly when p2_end is already true.
        if (p1_end && p2_end)
        {
            isGameEnd = true;
        }
        Debug.Log("===> P1Die");
    }

    public virtual void P2Die()
    {
        p2_end = true;
        if (p1_end && p2_end)
        {
            isGameEnd = true;
        }
        Debug.Log("===> P2Die");
    }

    public virtual void StartGame()
    {
        p1_score = p1_killcount = p1_coin = 0;
        p2_score = p2_killcount = p2_coin = 0;
        isGameEnd = false;
        p1_end = false;
        p2_end = false;
        // Needs an active object named "Model_Shadow" that carries a ControlPlayerBase. Without
        // it, .transform throws.
        this.p2_trans = GameObject.Find("Model_Shadow").transform;
        this.cp = p2_trans.GetComponent<ControlPlayerBase>();
    }

    public void GameUpdate()
    {
        if (!isGameEnd)
        {
            timer-= Time.deltaTime;
            if (timer < 0)
            {
                timer = 0.1f;
                Update();
                if (!p1_end)
                {
                    Update_P1ToP2(p1_posZ, p1_score, p1_killcount, p1_coin);
                }
                if (!p2_end)
                {
                    Update_P2ToP1(p2_posZ, p2_score, p2_killcount, p2_coin);
                }
            }
        }
        else
        {
            // This logs on every frame after the game ends.
            Debug.LogError("===> GameEnd");
        }
    }

    public virtual void StartMatch(UnityAction match_success,UnityAction match_fail)
    {

    }

    public virtual void Destory()
    {
        p2_trans = null;
        cp = null;
    }
}
