/*
 * Runs a timed power-up: Trigger stores type and duration, calls OnAdd, then ends at once if the
 * duration is not positive, or else starts a coroutine that adds frame time to curTime, reports
 * progress through Update and calls OnEnd once the duration is reached. Remove stops that
 * coroutine and ends early; OnEnd drops the id from HeroAgent and destroys any effect object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//能力基类：无敌/冲撞
public class PowerProp
{
    public int id;

    //敌人2/地刺3
    private int type;
    public float curTime = 0;
    public float dura;//持续时间

    protected GameObject effectObj = null;

    protected Coroutine coroutine;
    public PowerProp(int id)
    {
        this.id = id;
    }

    /// <summary>
    /// 使用
    /// </summary>
    /// <param name="typeVale"></param>
    public void Trigger(int typeVale, float duraValue)
    {

        type = typeVale;

        dura = duraValue;
        OnAdd();
        if (dura > 0)
        {
            coroutine = CoroutineRunner.StartCoroutineRunner(Continued());
        }
        else
        {
            OnEnd();
        }


    }

    public virtual void OnAdd()
    {
    }
    public virtual void OnEnd()
    {
        HeroAgent.PowerUpRemove(id);
        if (effectObj != null) { GameObject.Destroy(effectObj); }
    }

    private IEnumerator Continued()
    {
        curTime = 0;
        while (curTime < dura)
        {
            curTime += Time.deltaTime;
            Update();
            yield return 1;
        }
        OnEnd();

    }

    public virtual void Update()
    {
        // Reports elapsed time as a fraction of the duration; with dura 5 and curTime 2.5 this
        // sends 0.5.
        ViewGame.UpdatePowerUpCool(id, curTime / dura);
    }

    public void Remove()
    {
        CoroutineRunner.StopRunner(coroutine);
        /// 通知结束 
        OnEnd();
    }
}
