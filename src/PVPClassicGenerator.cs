/*
 * Streams an endless track for a PVP match: a coroutine follows the hero's Z position and, while
 * fewer than ten floor tiles lie ahead, lays another tile, places scenery from the current scene's
 * layout and spawns obstacle groups. Obstacles come from a 50-entry fragment id list. The host, or
 * a FakePVP match, rolls and sends this list; in RealPVP a guest gets it through GetObsIdList.
 * Generation idles until one of these paths sets isStart. After five key points the track places a
 * landmark, moves to the next of three scene types, reloads the layout and calls ChangeSection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPClassicGenerator
{
    static PVPClassicGenerator instance;

    bool canGeneratorOBS = true;

    /// <summary>
    /// Parsed scenery entries of the current scene, placed in order by EnvGenerator.
    /// </summary>
    List<Env> commonEnvList = new List<Env>();

    bool canGeneratorENV = true;
    //场景总数
    int totalSceneNum = 3;
    //现在场景的类型id 1 2 3
    public int sceneTypeID = 1;
    //当前要到达的位置点
    int curSegment;

    /// <summary>
    /// Entry count of the layout, entries placed per EnvGenerator call (a tenth of the count), and
    /// the next entry to place.
    /// </summary>
    int evnCommonCount;
    int evnFragmentNum;
    int evnCommonIndex;

    //每段的偏移量
    int offest;
    //每片段的大小
    float meshSize = 10;
    /// <summary>
    /// Half a tile, added so the hero's Z rounds to the nearest tile index.
    /// </summary>
    float halfSize = 5;

    int curIndex;
    bool isStart;
    int pointIndex;
    /// <summary>
    /// Tiles laid since the last scene change; every 21st one is a key point.
    /// </summary>
    int indexCount;
    float lastKeyPointPosZ;

    private int checkDis = 10;

    //场景切换
    bool isChanged;

    /// <summary>
    /// One fragment id per obstacle group, used in order through obstaclesNum.
    /// </summary>
    int[] obsIdList = new int[50];

    /// <summary>
    /// Last rolled id, so RandomID never returns the same id twice in a row.
    /// </summary>
    int preFragmentID = -1;

    int obstaclesNum;

    public static PVPClassicGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PVPClassicGenerator();
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads keys id0 to id49; a missing key or a non-integer value throws before isStart is set,
    /// so generation stays paused.
    /// </summary>
    public void GetObsIdList(string msg)
    {
        LitJson.JsonData jd = LitJson.JsonMapper.ToObject(msg);

        for (int i = 0; i < obsIdList.Length; i++)
        {
            int obsid = int.Parse(jd["id" + i].ToString());
            obsIdList[i] = obsid;
        }

        isStart = true;
    }

    /// <summary>
    /// Rolls all 50 ids, sends them as a type 3 JSON message and starts generation locally.
    /// </summary>
    private void SetObsIdList()
    {
        LitJson.JsonData jd = new LitJson.JsonData();
        jd["type"] = 3;

        for (int i = 0; i < obsIdList.Length; i++)
        {
            obsIdList[i] = RandomID(i);
            jd["id" + i] = obsIdList[i];
        }

        string content = jd.ToJson();

        TallaRenMgr.instance.SendEvent(content);

        isStart = true;
    }

    /// <summary>
    /// Reset runs before the list is rolled so counters start at zero. A RealPVP guest rolls
    /// nothing here and waits for the host's list.
    /// </summary>
    public void Build()
    {
        ObjectPool.Init();
        LevelFragment.Init();
        Reset();

        if (ViewPVPMatch.pvpMode == PVPMode.RealPVP)
        {
            if (TallaRenMgr.instance.isHost)
            {
                SetObsIdList();
            }
        }
        else if (ViewPVPMatch.pvpMode == PVPMode.FakePVP)
        {
            SetObsIdList();
        }

        CoroutineRunner.StartGameRunner(Generator());
    }

    public void Stop()
    {
        CoroutineRunner.StopGameRunner();
        ObjectPool.RecoveryAll();
        // The next match waits for its own list again.
        isStart = false;
    }

    public void ReStart()
    {
        ObjectPool.RecoveryAll();
        Reset();
    }

    void Reset()
    {
        curIndex = curSegment = offest = evnCommonIndex = pointIndex = indexCount = 0;
        lastKeyPointPosZ = 0;
        sceneTypeID = 1;
        isChanged = false;
        preFragmentID = -1;

        canGeneratorENV = canGeneratorOBS = true;
        evnCommonIndex = 0;
        obstaclesNum = 0;

        LoadENV();
    }

    IEnumerator Generator()
    {
        while (true)
        {          
            if (!isStart)
            {
                yield return null;
            }
            else
            {
                // In a Unity coroutine an int yield waits one frame, so the loop checks once per
                // frame.
                yield return 1;

                //角色所在的片段位置
                int heroIndex = (int)((HeroAgent.heroPos.z + halfSize) / meshSize);

                // With curIndex 11 and heroIndex 2 the gap is 9, so one more tile is laid; this
                // keeps about ten tiles ahead.
                if (curIndex - heroIndex < checkDis)
                {
                    CheckPoint(heroIndex);

                    //5个点之内  普通地表 
                    if (pointIndex < 5)
                    {
                        //生成3D场景
                        EnvGenerator();

                        //生成障碍物
                        ObstaclesGenerator();
                    }                
                }
            }
        }
    }
    /// <summary>
    /// 地表生成块数:5*20 100
    /// </summary>
    void CheckPoint(int heroIndex)
    {
        GameObject m_MeshObj = null;

        if (pointIndex < 5)
        {
            //1.地表生成
            if ((indexCount + 1) % 21 == 0)
            {
                canGeneratorENV = canGeneratorOBS = true;

                pointIndex++;

                // 地表偏移量:3*10*7 = 210
                // 3块一组 10的大小  7的偏移量是 背景的块间的Z轴距离
                offest += 210;

                m_MeshObj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "01");

                Debug.Log("pointIndex:" + pointIndex);
            }
            else
            {
                m_MeshObj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "00");
            }

            m_MeshObj.transform.localPosition = new Vector3(0, 0, curIndex * meshSize);

            indexCount++;
            curIndex++;
        }
        else
        {
            // Fifth key point passed: isChanged is cleared so ChangeEnvironment can fire for the
            // new landmark.
            isChanged = false;
            indexCount = 0;
            pointIndex = 0;

            //2.大场景模型生成
            lastKeyPointPosZ = (curIndex + 1) * meshSize;
            m_MeshObj = ObjectPool.GetSpeObj("obs_170");
            m_MeshObj.transform.localPosition = new Vector3(0, 0, lastKeyPointPosZ);          

            //3.地表生成
            for (int i = 0; i < 3; i++)
            {
                m_MeshObj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "00");
                m_MeshObj.transform.localPosition = new Vector3(0, 0, (curIndex + i) * meshSize);
            }

            //地表偏移量:3*10*1 = 30
            //3块一组 10的大小 1的偏移量就是 背景的块间的Z轴距离
            offest += 30;

            //因为预加载3段 所以达到第N个点位，开始加载下一个点需要3步
            curIndex += 3;
            curSegment++;
            sceneTypeID++;
            // Scene types run 1, 2, 3, then wrap back to 1.
            if (sceneTypeID > totalSceneNum)
            {
                sceneTypeID = 1;
            }

            LoadENV();

            canGeneratorENV = canGeneratorOBS = true;

            //关键点触发     
            GameAttribute.curController.ChangeSection();
        }
        // Runs after every tile so the environment switches once the hero reaches the landmark.
        ChangeEnvironment();
    }
    /// <summary>
    /// 环境场景切换
    /// </summary>
    void ChangeEnvironment()
    {
        // lastKeyPointPosZ > 0 说明到达一个新的关键点位，加载完毕后接着加载一个新的相同类型 3D场景,
        // 加载场景由 生成关键点触发，所以ssceneID 需要-1
        if (isChanged)
        {
            return;
        }

        // lastKeyPointPosZ == 0 只有第一次加载的时候满足条件。
        if (Mathf.Abs(lastKeyPointPosZ - HeroAgent.heroPos.z) < 10 || lastKeyPointPosZ == 0)
        {
            isChanged = true;
            Environment.Instance.BuildEnvironment(sceneTypeID - 1);
            Debug.Log("fade to ebv");
        }
    }

    void EnvGenerator()
    {
        if (!canGeneratorENV)
        {
            return;
        }

        GameObject m_EnvObj = null;

        // Continues from evnCommonIndex; when every entry has been placed the index wraps and
        // scenery stops until canGeneratorENV is set again.
        for (int i = 0; i < evnFragmentNum; i++)
        {
            //满足条件就停止
            if (evnCommonIndex >= evnCommonCount)
            {
                evnCommonIndex = 0;
                canGeneratorENV = false;
                break;
            }

            //从列表中获取
            Env m_Env = commonEnvList[evnCommonIndex];
            //从池中拿一个出来
            m_EnvObj = ObjectPool.GetEnvObj(m_Env.name);
            //设置位置和旋转
            m_EnvObj.transform.localPosition = new Vector3(m_Env.x, 0, m_Env.z + offest);
            m_EnvObj.transform.localRotation = Quaternion.Euler(new Vector3(0, m_Env.angle, 0));

            evnCommonIndex++;
        }
    }

    //加载新的3D环境文件
    public void LoadENV()
    {
        // Each entry is a string name&x&z&angle.
        string m_Json = Resources.Load<TextAsset>("Scene/Environments/Env/env_" + (sceneTypeID) + "00").text;
        ArrayList arrayData = MiniJSON.jsonDecode(m_Json) as ArrayList;

        evnCommonCount = arrayData.Count;
        // Example: 45 entries give 4 per call, so the layout is spread over about 12 calls.
        evnFragmentNum = evnCommonCount / 10;

        commonEnvList.Clear();
        for (int i = 0; i < arrayData.Count; i++)
        {
            string[] m_StrArray = arrayData[i].ToString().Split('&');
            commonEnvList.Add(new Env(m_StrArray[0], float.Parse(m_StrArray[1]), float.Parse(m_StrArray[2]), int.Parse(m_StrArray[3])));
        }

        Debug.Log(" commonEnvList:" + evnCommonCount + " fragmentEnv:" + evnFragmentNum);
    }

    void ObstaclesGenerator()
    {
        if (!canGeneratorOBS)
        {
            return;
        }
        // Spawns one group and waits until canGeneratorENV and canGeneratorOBS are re-enabled.
        canGeneratorOBS = false;
        
        int m_CurId = obsIdList[obstaclesNum];
      
        List<Obs> m_List = LevelFragment.GetFragment(m_CurId);
        foreach (var item in m_List)
        {
            GameObject m_ObsObj = ObjectPool.GetObsObj(item.name);
            // item.lane indexes GameAttribute.lanePos for X; Z is shifted by the running offest.
            m_ObsObj.transform.position = new Vector3(GameAttribute.lanePos[item.lane], item.posY, item.posZ + offest);
        }

        obstaclesNum++;
        if (obstaclesNum >= obsIdList.Length)
        {
            obstaclesNum = 0;
            // After 50 groups the host (or the local AI match) rolls and sends a new list, and the
            // index starts again at 0. The guest keeps its list until the host's arrives.
            if (ViewPVPMatch.pvpMode != PVPMode.RealPVP || TallaRenMgr.instance.isHost)
                SetObsIdList();
        }
    }

    /// <summary>
    /// Places the id at the message's offset without touching obstaclesNum or the list.
    /// </summary>
    public void GenerateObstaclesByHostMsg(string msg)
    {
        Debug.LogError(msg);

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject(msg);
        int obsid = int.Parse(jd["id"].ToString());
        int ost = int.Parse(jd["offset"].ToString());

        List<Obs> m_List = LevelFragment.GetFragment(obsid);
        foreach (var item in m_List)
        {
            GameObject m_ObsObj = ObjectPool.GetObsObj(item.name);
            m_ObsObj.transform.position = new Vector3(GameAttribute.lanePos[item.lane], item.posY, item.posZ + ost);
        }
    }

    // 随机ID
    int RandomID(int i)
    {
        int result = 0;

        // The first group is type 0, the next five type 1; later ones are type 1 for rolls 0–2,
        // type 2 for 3–5, type 3 for 6–9.
        if (i == 0)
            result = RandomObs(0);
        else if (i <= 5)
            result = RandomObs(1);
        else
        {
            int type = Random.Range(0, 10);
            if (type < 3)
                result = RandomObs(1);
            else if (type >= 3 && type < 6)
                result = RandomObs(2);
            else
                result = RandomObs(3);
        }

        // A repeat of the previous id is rolled again; preFragmentID spans calls and is reset to
        // -1 in Reset.
        if (preFragmentID == result)
        {
            return RandomID(i);
        }
        else
        {
            preFragmentID = result;
        }

        return result;
    }

    //随机障碍物
    int RandomObs(int type)
    {
        //根据类型挑出障碍物组
        int[] group = LevelFragment.GetFragmentGroupByType(type);
        //idx = 0 到 group 长度之间产生的一个随机数
        int idx = group[Random.Range(0, group.Length)];

        return idx;
    }
}
