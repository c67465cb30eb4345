using System.Collections.Generic;

/// <summary>
/// 困难模式关卡数据，存档保存当前关卡、锁定与每关星数
/// </summary>
public class DataLevelHard : DataLevel
{
    static DataLevelHard instance;
    public static DataLevelHard Instance
    {
        get
        {
            if (instance == null)
                instance = new DataLevelHard();
            return instance;
        }
    }

    public void Init()
    {
        leveList = ParseLevelFile("LevelHard");
        targetLevID = DataHelper.LoadInt("LevelHardTarget", 0);
        locked = DataHelper.LoadInt("LevelHardLocked", 0);
        string stars = DataHelper.LoadString("LevelHardStars", string.Empty);
        if (stars == string.Empty)
            return;
        string[] arr = stars.Split(',');
        for (int i = 0; i < arr.Length && i < leveList.Count; i++)
            leveList[i].star = int.Parse(arr[i]);
    }

    public override void Save()
    {
        DataHelper.Save("LevelHardTarget", targetLevID);
        DataHelper.Save("LevelHardLocked", locked);
        List<string> list = new List<string>();
        foreach (Level level in leveList)
            list.Add(level.star.ToString());
        DataHelper.Save("LevelHardStars", string.Join(",", list.ToArray()));
    }
}
