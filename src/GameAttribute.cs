using UnityEngine;

/// <summary>
/// 游戏全局属性
/// </summary>
public static class GameAttribute
{
    public enum GameType
    {
        PASS,
        HARD,
        CLASSIC,
        PVP,
        RUSH
    }

    //当前关卡
    public static int CurLevelID = 1;

    public static GameType gameType = GameType.PASS;

    public static GameController curController;

    public static bool InGame;

    public static Vector3 defaultBirthPos = Vector3.zero;

    public static HeroController.Lane defaultLane = HeroController.Lane.Middle;

    //三条跑道的x
    public static float[] lanePos = new float[] { -2, 0, 2 };

    //行进20米加1分
    public static float disScoreRate = 0.05f;

    public static float monsterScoreRate = 1;

    //难度等级与速度系数
    public static float speedRate = 1;

    public static void SetPassController()
    {
        gameType = GameType.PASS;
        curController = PassController.Instance;
    }

    public static void SetHardController()
    {
        gameType = GameType.HARD;
        curController = PassController.Instance;
    }

    public static void SetClassicController()
    {
        gameType = GameType.CLASSIC;
        curController = ClassicController.Instance;
    }

    public static void SetPVPController()
    {
        gameType = GameType.PVP;
        // PVPController.ScoreAdd scales points by the level: the player's level progress.
        CurLevelID = DataLevelNormal.Instance.TargetLevID;
        curController = PVPController.Instance;
    }

    /// <summary>
    /// Each hard level makes the run 2% faster, up to 60%: level 15 runs at 1.3 times the speed.
    /// </summary>
    public static void SetHardLevel(int n)
    {
        speedRate = 1 + Mathf.Min(n, 30) * 0.02f;
    }

    public static void LevelHardReset()
    {
        speedRate = 1;
    }
}
