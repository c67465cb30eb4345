using System.Collections.Generic;

/// <summary>
/// 普通模式关卡数据，存档保存当前关卡、锁定与每关星数
/// </summary>
public class DataLevelNormal : DataLevel
{
    static DataLevelNormal instance;
    public static DataLevelNormal Instance
    {
        get
        {
            if (instance == null)
                instance = new DataLevelNormal();
            return instance;
        }
    }

    public void Init()
    {
        leveList = ParseLevelFile("LevelNormal");
        targetLevID = DataHelper.LoadInt("LevelNormalTarget", 0);
        locked = DataHelper.LoadInt("LevelNormalLocked", 0);
        string stars = DataHelper.LoadString("LevelNormalStars", string.Empty);
        if (stars == string.Empty)
            return;
        string[] arr = stars.Split(',');
        for (int i = 0; i < arr.Length && i < leveList.Count; i++)
            leveList[i].star = int.Parse(arr[i]);
    }

    public override void Save()
    {
        DataHelper.Save("LevelNormalTarget", targetLevID);
        DataHelper.Save("LevelNormalLocked", locked);
        List<string> list = new List<string>();
        foreach (Level level in leveList)
            list.Add(level.star.ToString());
        DataHelper.Save("LevelNormalStars", string.Join(",", list.ToArray()));
    }
}
