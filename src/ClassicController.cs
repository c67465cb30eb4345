/*
 * Runs the classic mode on a fixed course. PVPGenerator builds the course and reports its length,
 * which GameUpdate uses for the progress bar and the finish check. GameUpdate scores each whole
 * unit the hero advances through ScoreAdd, and speeds the hero up whenever it crosses a 210-unit
 * boundary. Passing the course length calls End, which applies the coin bonus, pays out the coins
 * and opens the result view.
 */
using UnityEngine;

/// <summary>
/// 经典模式：按距离计分，跑完赛道或死亡后结算
/// </summary>
public class ClassicController : GameController
{
    private static ClassicController instance;

    public static ClassicController Instance
    {
        get
        {
            // Created lazily on first access; the mode keeps this one object across runs.
            if (instance == null)
            {
                instance = new ClassicController();
            }
            return instance;
        }
    }

    //赛道长度
    private int mapLength;

    //每段长度，进入新段落加速
    private const int sectionLength = 210;

    public override void GameBuild()
    {
        levelID = GameAttribute.CurLevelID;
        isEnd = false;
        mapLength = PVPGenerator.Instance.Build();
        Umeng.Analytics.Event("classic_mode");
    }

    public override void ReadyGo()
    {
        GameCamera.Instance.SetGameLens();
        HeroAgent.ReadyGo();
        ShowGo();
    }

    /// <summary>
    /// One point per unit run, and every 210 units (one fragment) the hero speeds up. The
    /// generator lays obstacles for its whole course only, so the run ends at the course's end.
    /// </summary>
    public override void GameUpdate(float posZ)
    {
        if (isEnd) return;
        // Truncating means fractional progress scores only once a whole unit is crossed.
        int heroPosZ = (int)posZ;
        if (heroPosZ > prePosZ)
        {
            // Compares section indexes instead of testing for an exact multiple: moving from 209
            // to 211 gives 0 and then 1, so the speed-up still fires when a frame skips past 210.
            if (heroPosZ / sectionLength > prePosZ / sectionLength)
                ChangeSection();
            // Only distance beyond prePosZ is scored, so standing still adds nothing.
            ScoreAdd(heroPosZ - prePosZ);
            prePosZ = heroPosZ;
            ViewGame.UpdateRunBar(Mathf.Min(posZ / mapLength, 1));
            if (posZ > mapLength)
                End();
        }
    }

    public override bool GameDie()
    {
        ViewGame.ShowReviveDialog("已跑" + prePosZ + "米！\n是否复活？");
        return true;
    }

    public override void GameReStart()
    {
        // Stops the old generator before the base restart respawns the hero, then builds a new
        // course and takes its length.
        PVPGenerator.Instance.Stop();
        base.GameReStart();
        mapLength = PVPGenerator.Instance.Build();
    }

    public override void GameQuit()
    {
        PVPGenerator.Instance.Stop();
        base.GameQuit();
        ViewGame.Close();
        Environment.Instance.SwichToMenu();
        ViewHome.Open();
    }

    public override void End()
    {
        isEnd = true;
        HeroAgent.SetEnable(false);

        // With coinplusRate 0.2, 50 coins become 60; the cast drops any fraction.
        coin = (int)(coin * (1 + coinplusRate));
        Player.ModifyCoin(coin);

        ViewResult.OpenFail((int)score, coin, HeroAgent.PlusScoreRate);
    }
}
