/*
 * Base class for game modes. GameStart resets the run values, opens the loading view and runs
 * GameLoadRunner as a coroutine; that coroutine spawns the hero, calls the subclass's GameBuild,
 * opens the game view and ends with ReadyGo. Score builds up through ScoreAdd using scoreRate plus
 * the hero bonus, while subclasses supply the build, start, per-frame and end steps. Restart, quit
 * and pause go through HeroAgent, the views and the object pool.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 游戏模式控制基类
/// </summary>
public abstract class GameController
{
    public int levelID;

    public bool isEnd;

    //已经计分的最远位置
    protected int prePosZ;

    public float score;
    public int killCount;
    public int bossKillCount;
    public int coin;

    //金币加成/结算积分加成
    public float coinplusRate;
    public float endScoreRate;

    //积分倍率/英雄积分加成
    public float scoreRate = 1;
    public float plusScoreRate;

    //消灭怪物额外积分
    public float monsterScoreExtra;

    protected Coroutine gameLoadRunner;

    /// <summary>
    /// 开始游戏：加载界面，然后加载流程
    /// </summary>
    public void GameStart()
    {
        Time.timeScale = 1;
        GameAttribute.InGame = true;
        GameAttribute.LevelHardReset();
        // Runs before loading and reads the hero bonus from HeroAgent.ID, the hero chosen at that
        // moment.
        ResetValue();
        ViewLoad.Open();
        ViewLoad.UpdateBar(0);
        gameLoadRunner = CoroutineRunner.StartCoroutineRunner(GameLoadRunner());
    }

    /// <summary>
    /// Clears the run values. The hero's score talent adds to the score rate, and the hero's skill
    /// gives hero 0 extra points per kill and heroes 3 and 4 a coin bonus.
    /// </summary>
    protected void ResetValue()
    {
        isEnd = false;
        prePosZ = 0;
        score = 0;
        killCount = bossKillCount = coin = 0;
        scoreRate = 1;
        coinplusRate = endScoreRate = monsterScoreExtra = 0;

        HeroInfo hero = DataHero.GetHero(HeroAgent.ID);
        // ScoreRate is a percent: 20 adds 0.2 to each point's multiplier.
        plusScoreRate = hero.ScoreRate / 100f;
        if (HeroAgent.ID == 0)
            monsterScoreExtra = hero.skillValue;
        else if (HeroAgent.ID >= 3)
            coinplusRate = hero.skillValue / 100f;
    }

    protected virtual IEnumerator GameLoadRunner()
    {
        float progress = 0;
        // Uses scaled time (timeScale is 1 here): the bar fills to 0.3 in about 0.3 s before the
        // hero spawns, then takes about 0.7 s more to reach 1.
        while (progress < 0.3f)
        {
            progress += Time.deltaTime;
            ViewLoad.UpdateBar(progress);
            yield return 1;
        }

        HeroAgent.HeroBirth(GameAttribute.defaultBirthPos, GameAttribute.defaultLane);

        GameBuild();

        ViewGame.Open();

        while (progress < 1f)
        {
            progress += Time.deltaTime;
            ViewLoad.UpdateBar(progress);
            yield return 1;
        }

        ViewLoad.Close();
        ReadyGo();
    }

    /// <summary>
    /// 构建场景
    /// </summary>
    public abstract void GameBuild();

    /// <summary>
    /// 准备开始
    /// </summary>
    public abstract void ReadyGo();

    /// <summary>
    /// 每帧更新，posZ为英雄位置
    /// </summary>
    public abstract void GameUpdate(float posZ);

    public abstract void End();

    public virtual int ScoreAdd(float value)
    {
        // With scoreRate 1, plusScoreRate 0.2 and value 10, 12 points are added; the return value
        // is truncated.
        float res = value * (scoreRate + plusScoreRate);
        score += res;
        ViewGame.UpdateScore((int)score);
        return (int)res;
    }

    public virtual int KillCountAdd()
    {
        killCount++;
        // A kill is 100 × monsterScoreRate scaled through ScoreAdd, plus monsterScoreExtra added
        // unscaled.
        return ScoreAdd(100 * GameAttribute.monsterScoreRate) + MonsterScoreExtra(monsterScoreExtra);
    }

    public virtual int MonsterScoreExtra(float value)
    {
        score += value;
        ViewGame.UpdateScore((int)score);
        return (int)value;
    }

    public virtual void BossDie()
    {
        bossKillCount++;
    }

    public virtual void Victory()
    {
        // Sets isEnd first, so GameUpdate overrides that check it stop scoring.
        isEnd = true;
        HeroAgent.ForceDown();
    }

    /// <summary>
    /// 死亡：提供复活
    /// </summary>
    public virtual bool GameDie()
    {
        ViewGame.ShowReviveDialog("是否复活？");
        return true;
    }

    /// <summary>
    /// 重新开始：新英雄从起点出发
    /// </summary>
    public virtual void GameReStart()
    {
        // Resets timeScale to 1, because a pause may have left it at 0.
        Time.timeScale = 1;
        ResetValue();
        HeroAgent.HeroBirth(GameAttribute.defaultBirthPos, GameAttribute.defaultLane);
        ViewGame.Open();
        ReadyGo();
    }

    /// <summary>
    /// 退出：清除英雄和对象池
    /// </summary>
    public virtual void GameQuit()
    {
        Time.timeScale = 1;
        isEnd = true;
        GameAttribute.InGame = false;
        HeroAgent.ClearHero();
        ObjectPool.RecoveryAll();
        GameCamera.Instance.Stop();
    }

    public virtual void GamePause()
    {
        // Freezes scaled time and blocks input; CancelPause restores both.
        Time.timeScale = 0;
        HeroAgent.GetCurController().SetInputEnable(false);
    }

    public virtual void CancelPause()
    {
        Time.timeScale = 1;
        HeroAgent.GetCurController().SetInputEnable(true);
    }

    /// <summary>
    /// 进入新段落：加速
    /// </summary>
    public virtual void ChangeSection()
    {
        HeroAgent.GetCurController().SpeedAdd();
    }

    public virtual void ShowGo()
    {
        ViewGame.ShowGo();
    }
}
