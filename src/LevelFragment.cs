using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 段落配置 (Resources/Data/Fragment.json): obstacle fragments by id, the fragment groups by type
/// and the pass levels' layouts by Level.fileID.
/// </summary>
public class LevelFragment
{
    static Dictionary<int, List<Obs>> fragmentDic;
    static List<int[]> groupList = new List<int[]>();
    static Dictionary<int, int[]> levelDic = new Dictionary<int, int[]>();
    static Dictionary<int, int> bossDic = new Dictionary<int, int>();

    /// <summary>
    /// Reads the file once. A fragment is a list of "name&amp;lane&amp;posY&amp;posZ" entries whose z
    /// counts from the start of its 210-unit section.
    /// </summary>
    public static void Init()
    {
        if (fragmentDic != null)
        {
            return;
        }
        fragmentDic = new Dictionary<int, List<Obs>>();
        Hashtable data = (Hashtable)MiniJSON.jsonDecode(DataHelper.ReadFile("Fragment"));

        Hashtable fragments = (Hashtable)data["fragments"];
        foreach (DictionaryEntry entry in fragments)
        {
            List<Obs> list = new List<Obs>();
            foreach (object item in (ArrayList)entry.Value)
            {
                string[] temp = item.ToString().Split('&');
                list.Add(new Obs(temp[0], int.Parse(temp[1]), float.Parse(temp[2]), float.Parse(temp[3])));
            }
            fragmentDic[int.Parse(entry.Key.ToString())] = list;
        }

        // groups[type] lists the fragment ids of that type.
        foreach (object group in (ArrayList)data["groups"])
        {
            groupList.Add(ToIntArr((ArrayList)group));
        }

        Hashtable levels = (Hashtable)data["levels"];
        foreach (DictionaryEntry entry in levels)
        {
            Hashtable level = (Hashtable)entry.Value;
            int fileID = int.Parse(entry.Key.ToString());
            levelDic[fileID] = ToIntArr((ArrayList)level["fragments"]);
            bossDic[fileID] = int.Parse(level["boss"].ToString());
        }
    }

    static int[] ToIntArr(ArrayList arr)
    {
        int[] result = new int[arr.Count];
        for (int i = 0; i < arr.Count; i++)
        {
            result[i] = int.Parse(arr[i].ToString());
        }
        return result;
    }

    public static List<Obs> GetFragment(int id)
    {
        return fragmentDic[id];
    }

    public static int[] GetFragmentGroupByType(int type)
    {
        return groupList[type];
    }

    /// <summary>
    /// 关卡的段落列表
    /// </summary>
    public static int[] GetLevelFragments(int fileID)
    {
        return levelDic[fileID];
    }

    public static int GetLevelBoss(int fileID)
    {
        return bossDic[fileID];
    }
}

/// <summary>
/// 障碍物: prefab name, lane index (GameAttribute.lanePos), height and z within the fragment.
/// </summary>
public class Obs
{
    public string name;
    public int lane;
    public float posY;
    public float posZ;

    public Obs(string name, int lane, float posY, float posZ)
    {
        this.name = name;
        this.lane = lane;
        this.posY = posY;
        this.posZ = posZ;
    }
}

/// <summary>
/// 场景物件: prefab name, x, z within the section and the y rotation.
/// </summary>
public class Env
{
    public string name;
    public float x;
    public float z;
    public int angle;

    public Env(string name, float x, float z, int angle)
    {
        this.name = name;
        this.x = x;
        this.z = z;
        this.angle = angle;
    }
}
