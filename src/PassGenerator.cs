using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**关卡模式的生成器
 * 布局来自段落配置 (LevelFragment)，类似PVPGenerator
 */
public class PassGenerator
{
    private static PassGenerator instance;

    public static PassGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PassGenerator();
            }
            return instance;
        }
    }

    private float meshSize = 10f;
    private float halfSize = 5f;

    private int checkDis = 10;

    private int curIndex;

    private bool canGeneratorOBS;
    private bool canGeneratorEnv;

    //当前段落
    private int curFragment;

    //每段的公共物件数量
    private int evnFragmentNum;

    private int evnCommonIndex;

    //公共物件偏移
    private int offest;

    private int sceneTypeID;

    private Level level;

    private int[] fragmentArr;

    private List<Env> commonEnvList = new List<Env>();

    /// <summary>
    /// 建造
    /// </summary>
    /// <returns>"tiles&amp;bossID": the map is 21 tiles of 10 units per fragment</returns>
    public string Build(Level level)
    {
        this.level = level;
        ObjectPool.Init();
        LevelFragment.Init();

        fragmentArr = LevelFragment.GetLevelFragments(level.fileID);
        sceneTypeID = Mathf.Clamp(level.sceneType, 1, 3);
        LoadENV();

        Environment.Instance.BuildEnvironment(sceneTypeID - 1);

        Reset();
        CoroutineRunner.StartGameRunner(Generator());

        return fragmentArr.Length * 21 + "&" + LevelFragment.GetLevelBoss(level.fileID);
    }

    public void ReStart()
    {
        ObjectPool.RecoveryAll();
        Reset();
        // The recovery also took the goal that PassController placed at the map end.
        if (level.gameMode != 1)
        {
            GameObject goalObj = ObjectPool.GetSpeObj("env_190");
            goalObj.transform.position = new Vector3(0, 0, fragmentArr.Length * 210);
        }
    }

    public void Stop()
    {
        CoroutineRunner.StopGameRunner();
        ObjectPool.RecoveryAll();
    }

    void Reset()
    {
        curIndex = evnCommonIndex = offest = curFragment = 0;
        canGeneratorOBS = canGeneratorEnv = true;
    }

    /// <summary>
    /// 加载场景物件列表 (a JSON list of "name&amp;x&amp;z&amp;angle")
    /// </summary>
    void LoadENV()
    {
        string json = Resources.Load<TextAsset>("Scene/Environments/Env/env_" + sceneTypeID + "00").text;
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(json);
        // A tenth of the list goes with each tile, so a section's scenery is laid on its first ten.
        evnFragmentNum = arr.Count / 10;

        commonEnvList.Clear();
        for (int i = 0; i < arr.Count; i++)
        {
            string[] temp = arr[i].ToString().Split('&');
            commonEnvList.Add(new Env(temp[0], float.Parse(temp[1]), float.Parse(temp[2]), int.Parse(temp[3])));
        }
    }

    /// <summary>
    /// Ground is kept up to checkDis tiles ahead of the hero, one tile a frame, past the map end
    /// too (the boss fight runs on). Each fragment's obstacles are placed with its first tile.
    /// </summary>
    IEnumerator Generator()
    {
        while (true)
        {
            yield return 1;
            int heroIndex = (int)((HeroAgent.heroPos.z + halfSize) / meshSize);
            if (curIndex - heroIndex < checkDis)
            {
                EnvGenerator();
                ObstaclesGenerator();
                curIndex++;
                //生成完一段，段落计算+1，位置向前
                if (curIndex % 21 == 0)
                {
                    curFragment++;
                    offest += 210;
                    canGeneratorEnv = true;
                    canGeneratorOBS = true;
                }
            }
        }
    }

    void EnvGenerator()
    {
        GameObject obj = null;
        // The last tile of each section is the crossing (01) floor.
        if ((curIndex + 1) % 21 == 0)
        {
            obj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "01");
        }
        else
        {
            obj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "00");
        }
        obj.transform.localPosition = new Vector3(0, 0, curIndex * meshSize);

        if (!canGeneratorEnv)
            return;

        for (int i = 0; i < evnFragmentNum; i++)
        {
            Env env = commonEnvList[evnCommonIndex];
            obj = ObjectPool.GetEnvObj(env.name);
            obj.transform.localPosition = new Vector3(env.x, 0, env.z + offest);
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, env.angle, 0));

            evnCommonIndex++;
            if (evnCommonIndex >= commonEnvList.Count)
            {
                evnCommonIndex = 0;
                canGeneratorEnv = false;
                break;
            }
        }
    }

    void ObstaclesGenerator()
    {
        if (!canGeneratorOBS)
            return;
        canGeneratorOBS = false;

        // Past the last fragment the track runs on empty.
        if (curFragment >= fragmentArr.Length)
            return;

        foreach (Obs obs in LevelFragment.GetFragment(fragmentArr[curFragment]))
        {
            GameObject obj = ObjectPool.GetObsObj(obs.name);
            obj.transform.position = new Vector3(GameAttribute.lanePos[obs.lane], obs.posY, obs.posZ + offest);
        }
    }
}
