/// <summary>
/// 困难模式关卡数据：与普通模式相同的存取，文件与存档键为 LevelHard
/// </summary>
public class DataLevelHard : DataLevelNormal
{
    static DataLevelHard instance;
    /// <summary>
    /// The new modifier hides the base Instance, so hard and normal data are separate objects.
    /// </summary>
    public static new DataLevelHard Instance
    {
        get
        {
            if (instance == null)
                instance = new DataLevelHard();
            return instance;
        }
    }

    /// <summary>
    /// Both the level file and every save key use this prefix.
    /// </summary>
    DataLevelHard() : base("LevelHard") { }
}
