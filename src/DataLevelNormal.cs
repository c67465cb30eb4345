/*
 * Holds normal-mode level progress. Init loads the level list from the file named by name, then
 * restores the target level, the lock value and per-level stars from save keys that carry the same
 * prefix. Save writes all three back. Init has to run before the list or Save is used.
 */
using System.Collections.Generic;

/// <summary>
/// 普通模式关卡数据，存档保存当前关卡、锁定与每关星数（困难模式同样存取，只换名字）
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

    // 关卡文件名，也是存档键的前缀
    readonly string name;

    protected DataLevelNormal(string name = "LevelNormal")
    {
        this.name = name;
    }

    public void Init()
    {
        leveList = ParseLevelFile(name);
        targetLevID = DataHelper.LoadInt(name + "Target", 0);
        locked = DataHelper.LoadInt(name + "Locked", 0);
        string stars = DataHelper.LoadString(name + "Stars", string.Empty);
        if (stars == string.Empty)
            return;
        // Stars are comma-joined in level order, as in "3,2,0". Entries beyond the level count are
        // ignored, and levels past the end of the saved list keep their defaults.
        string[] arr = stars.Split(',');
        for (int i = 0; i < arr.Length && i < leveList.Count; i++)
            leveList[i].star = int.Parse(arr[i]);
    }

    public override void Save()
    {
        DataHelper.Save(name + "Target", targetLevID);
        DataHelper.Save(name + "Locked", locked);
        List<string> list = new List<string>();
        foreach (Level level in leveList)
            list.Add(level.star.ToString());
        DataHelper.Save(name + "Stars", string.Join(",", list.ToArray()));
    }
}
