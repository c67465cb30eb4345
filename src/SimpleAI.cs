/*
 * Drives the hero automatically. Each frame, when idle, it casts a ray forward from the hero's
 * lane and picks a response from the name of whatever object it hits. Most responses go into a
 * queue as an action with a delay and a duration. Update runs a small state machine: it takes the
 * next action into the waiting state, runs it once its delay passes, and then waits out its
 * duration before scanning again. All raycasts write to the shared hit field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SimpleAI : MonoBehaviour {

    float ActionDuration = 0.15f;
    /// <summary>
    /// This is the height at which the lane and forward rays are cast.
    /// </summary>
    float centerY = 1.1f;

    /// <summary>
    /// LL and LR are the x positions of the left and right lanes. LC defaults to 0, the centre
    /// lane.
    /// </summary>
    float LL = -2;
    float LC;
    float LR = 2;

    /// <summary>
    /// ditectLength is how far ahead, in units, obstacles are detected. ditectDeepth is how far the
    /// downward fall check reaches.
    /// </summary>
    float ditectLength = 10;
    float ditectDeepth = 3;

    Queue<ActionData> ActionQueue = new Queue<ActionData>();

    RaycastHit hit;
    string hitname;

    HeroController controller;

    static Dictionary<string, Vector2> data;

    private void Start()
    {
        if (controller == null)
        {
            controller = HeroAgent.GetCurController();
        }
    }

    private bool isHandling;
    private bool isWaiting;

    private float ActionDelay;
    private float curTime;
    private Vector3 HeroPos;

    private ActionData curAct;
    void Update()
    {
        // The dequeue check runs before the state branches, so an action can enter the waiting
        // state while the previous one is still being handled. Its delay then starts counting once
        // handling ends.
        if ((!isWaiting) && ActionQueue.Count > 0)
        {
            curAct = ActionQueue.Dequeue();
            this.ActionDuration = curAct.duration;
            this.ActionDelay = curAct.delay;
            isWaiting = true;
            Debug.Log("Deque Act: dur=" + ActionDuration + ",delay=" + ActionDelay);
        }
        if (isHandling)
        {
            curTime += Time.deltaTime;
            Debug.Log("isHandling...  curTime=" + curTime);
            // For example, for obs_103 the waiting phase lasts 0.3 s, then Jump runs, then
            // handling lasts 0.4 s, so the next scan comes about 0.7 s after the queueing.
            if (curTime > ActionDuration)
            {
                isHandling = false;
                curTime = 0;
            }
        }
        else if (isWaiting == true)
        {
            curTime += Time.deltaTime;
            Debug.Log("isWaiting...  curTime=" + curTime);
            if (curTime > ActionDelay)
            {
                isWaiting = false;
                isHandling = true;
                curAct.Run();
                Debug.Log("Action Running...  ");
                curTime = 0;
            }
        }
        else
        {
            // Scanning happens only when nothing is waiting or being handled. After something is
            // queued, the next frame moves it into waiting, so the same obstacle is not queued
            // again.
            HeroPos = HeroAgent.heroPos;
            if (HitF())
            {
                hitname = hit.collider.gameObject.name;
                Debug.Log("hitname=" + hitname + " startPos=" + HeroPos);
                switch (hitname)
                {
                    // "box" and unlisted names queue nothing, so the ray is cast again on the next
                    // frame.
                    case "box":
                        break;
                    case "obs_121":
                        // The constructor takes duration first, then delay. Here that means wait
                        // 0.3 s, then handle for 0.7 s.
                        ActionQueue.Enqueue(new ActionData(0.7f, 0.3f, RandomLR()));
                        break;
                    case "obs_100":
                    case "obs_104":
                    case "obs_106":
                    case "obs_107":
                    case "obs_120":
                    case "obs_122":
                    case "obs_123":
                    case "obs_124":
                    case "obs_125":
                    case "obs_140":
                    case "obs_141":
                    case "obs_144":
                    case "obs_145":
                    case "obs_170":
                    case "obs_171":
                    case "obs_172":
                    case "obs_147":
                    case "obs_148":
                        ActionQueue.Enqueue(new ActionData(1.7f, 0.3f, RandomLR()));
                        break;
                    case "obs_101":
                        ActionQueue.Enqueue(new ActionData(1.7f, 0.3f, RandomUD()));
                        break;
                    case "obs_102":
                        // Method groups such as controller.Roll are bound to the controller
                        // instance at the moment of queueing.
                        ActionQueue.Enqueue(new ActionData(1.7f, 0.3f, controller.Roll));
                        break;
                    case "obs_103":
                        ActionQueue.Enqueue(new ActionData(0.4f, 0.3f, controller.Jump));
                        break;
                    case "obs_126":
                    case "obs_146":
                        ActionQueue.Enqueue(new ActionData(1.7f, 0.3f, controller.Jump));
                        break;
                    case "obs_105":
                        ActionQueue.Enqueue(new ActionData(1.5f, 0.3f, controller.Jump));
                        break;
                    case "pole":
                        // This bypasses the queue, so Roll is called on every frame that a pole
                        // stays in the ray.
                        controller.Roll();
                        break;
                    case "obs_173":

                        // HitL and HitR cast from the fixed side lanes. A hit on the left lane
                        // gives two right turns, and a hit on the right gives two left turns. If
                        // neither is hit, nothing happens.
                        if (HitL())
                        {
                            controller.TurnRight();
                            controller.TurnRight();
                        }
                        else if (HitR())
                        {
                            controller.TurnLeft();
                            controller.TurnLeft();
                        }
                        break;
                }

            }
        }
    }

    UnityAction RandomLR()
    {
        // Outside the middle band, the hero turns toward the centre.
        if (HeroPos.x < -1)
        {
            return controller.TurnRight;
        }
        else if (HeroPos.x > 1)
        {
            return controller.TurnLeft;
        }
        else
        {
            // Random.Range(0,1000) gives 0..999, so values above 500 (499 of them) turn right and
            // the other 501 turn left.
            int i = Random.Range(0, 1000);
            if (i > 500)
            {
                return controller.TurnRight;
            }
            else
            {
                return controller.TurnLeft;
            }
        }
    }

    UnityAction RandomUD()
    {
        int i = Random.Range(0, 1000);
        if (i > 500)
        {
            return controller.Roll;
        }
        else
        {
            return controller.Jump;
        }
    }

    void RandomCall(UnityAction[] calls)
    {
        int l = calls.Length;
        if (l == 0)
            return;
        // Taking Random.Range(100,1000) modulo the length picks an index. For example, with 3
        // calls, 100..999 gives indices 0..2.
        calls[Random.Range(100, 1000) % l]();
    }

    bool CantLeft()
    {
        // Being left of centre counts as blocked without casting a ray.
        if (HeroPos.x < 0)
            return true;
        return Physics.Raycast(HeroPos + new Vector3(0, centerY, 0), new Vector3(-1, 0, 0), out hit, ditectLength);
    }

    bool CantRight()
    {
        if (HeroPos.x > 0)
            return true;
        return Physics.Raycast(HeroPos + new Vector3(0, centerY, 0), new Vector3(1, 0, 0), out hit, ditectLength);
    }

    bool CantForward()
    {
        return Physics.Raycast(HeroPos + new Vector3(0, centerY, 0), new Vector3(0, 0, 1), out hit, ditectLength);
    }

    bool CantDown()
    {
        return Physics.Raycast(HeroPos + new Vector3(0, centerY, 0), new Vector3(0, 0, 1), out hit, ditectLength);
    }

    bool WillFall()
    {
        // The fall check applies only while the hero is above twice centerY (2.2). It casts down
        // from 3 units ahead.
        if (HeroAgent.curHero.transform.position.y <= centerY * 2)
            return false;
        return Physics.Raycast(HeroPos + new Vector3(0, 0, 3), new Vector3(0, -1, 0), out hit, ditectDeepth);
    }

    bool HitL()
    {
        return Physics.Raycast(new Vector3(LL, centerY, HeroPos.z), new Vector3(0, 0, 1), out hit, ditectLength);
    }

    bool HitC()
    {
        return Physics.Raycast(new Vector3(LC, centerY, HeroPos.z), new Vector3(0, 0, 1), out hit, ditectLength);
    }

    bool HitR()
    {
        return Physics.Raycast(new Vector3(LR, centerY, HeroPos.z), new Vector3(0, 0, 1), out hit, ditectLength);
    }

    bool HitF()
    {
        return Physics.Raycast(new Vector3(HeroPos.x, centerY, HeroPos.z), new Vector3(0, 0, 1), out hit, ditectLength);
    }

    /// <summary>
    /// Returns true when no turn was made, either because both sides are blocked or because neither
    /// is. Returns false after turning away from the blocked side.
    /// </summary>
    bool LeftOrRight()
    {
        if (CantLeft() && CantRight())
            return true;
        else if (CantLeft())
        {
            controller.TurnRight();
            return false;
        }
        else if (CantRight())
        {
            controller.TurnLeft();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pairs an action with the delay before it runs and the time after it runs before scanning
    /// resumes. A null action makes Run a no-op.
    /// </summary>
    private class ActionData
    {
        public float delay;
        public float duration;
        UnityAction act;

        public ActionData(float duration, float delay, UnityAction act)
        {
            this.delay = delay;
            this.act = act;
            this.duration = duration;
        }

        public void Run()
        {
            if (act != null)
            {
                act();
            }
        }
    }

}
