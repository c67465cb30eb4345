/*
 * Holds static game data for heroes, a candy task event, a five-day sign-in event and level
 * progress; each part is loaded by its Init call and written back through DataHelper when it
 * changes. DataHero parses a JSON hero table into HeroInfo objects and then lays saved per-hero
 * progress over them. Each DataHero method that changes a hero saves every hero and then sends one
 * analytics event per hero. HeroInfo turns its level and its three talent levels into stats and
 * costs by indexing the parsed arrays. The event classes keep their state in static dictionaries
 * and counters, while DataLevel's Save does nothing unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;


/// <summary>
/// Static registry of heroes where list position is the key for every id lookup, for the saved
/// progress map and for the analytics loop, so Init has to run before any other member is used.
/// </summary>
public class DataHero
{
    /// <summary>
    /// Filled in file order by Init; position 0 is forced to owned.
    /// </summary>
    private static List<HeroInfo> heroList = new List<HeroInfo>();

    public static void Init()
    {
        // The static table is read first, and one HeroInfo is built per JSON entry in order, so
        // heroList indexes follow each entry's position in the file rather than its id field.
        string json = DataHelper.ReadFile("Hero");
        ArrayList arrTemp = (ArrayList)MiniJSON.jsonDecode(json);
        for (int i = 0; i < arrTemp.Count; i++)
        {
            Hashtable temp = (Hashtable)arrTemp[i];
            var id = int.Parse(temp["id"].ToString());
            var name = temp["name"].ToString();
            var talentDes = temp["talentDes"].ToString();
            var skillDes = temp["skillDes"].ToString();
            var maxHP = int.Parse(temp["maxHP"].ToString());
            var maxAtk = int.Parse(temp["maxAtk"].ToString());
            var maxScorePlus = int.Parse(temp["maxScorePlus"].ToString());
            var mpRate = int.Parse(temp["mpRate"].ToString());
            // Stat and cost columns are slash-separated integer lists, e.g. "0/120/150" becomes
            // {0, 120, 150}; HeroInfo indexes these arrays directly by level or talent level.
            var hpArr = ToIntArr(temp["hpArr"].ToString().Split('/'));
            var mpArr = ToIntArr(temp["mpArr"].ToString().Split('/'));
            var atkArr = ToIntArr(temp["atkArr"].ToString().Split('/'));
            var scoreArr = ToIntArr(temp["scoreArr"].ToString().Split('/'));
            var skillArr = ToIntArr(temp["skillArr"].ToString().Split('/'));
            var plusHPArr = ToIntArr(temp["plusHPArr"].ToString().Split('/'));
            var plusATKArr = ToIntArr(temp["plusATKArr"].ToString().Split('/'));
            var plusScoreArr = ToIntArr(temp["plusScoreArr"].ToString().Split('/'));
            var levCaseArr = ToIntArr(temp["levelCast"].ToString().Split('/'));
            var plusLevCaseArr = ToIntArr(temp["plusLevCast"].ToString().Split('/'));

            HeroInfo info = new HeroInfo(
                id, name, talentDes, skillDes, maxHP, maxAtk, maxScorePlus, mpRate, hpArr, mpArr, atkArr, scoreArr, skillArr, plusHPArr, plusATKArr, plusScoreArr, levCaseArr, plusLevCaseArr);

            heroList.Add(info);
        }

        // Saved progress is optional; when present it is a JSON object keyed by list position, and
        // each value holds [isOwn, level, hpLevel, atkLevel, scoreLevel] in the order Save writes
        // them, replacing the constructor defaults.
        string heroData = DataHelper.LoadString("HeroData", string.Empty);
        if (!string.IsNullOrEmpty(heroData))
        {
            Hashtable map = (Hashtable)MiniJSON.jsonDecode(heroData);
            foreach (DictionaryEntry entry in map)
            {
                var index = int.Parse(entry.Key.ToString());
                ArrayList valueArr = (ArrayList)entry.Value;
                heroList[index].isOwn = byte.Parse(valueArr[0].ToString());
                heroList[index].level = byte.Parse(valueArr[1].ToString());
                heroList[index].hpLevel = byte.Parse(valueArr[2].ToString());
                heroList[index].atkLevel = byte.Parse(valueArr[3].ToString());
                heroList[index].scoreLevel = byte.Parse(valueArr[4].ToString());
            }
        }
        // Applied after the saved overlay, so the first hero is owned even if saved data says
        // otherwise.
        heroList[0].isOwn = 1;
    }
    /// <summary>
    /// Each piece goes through int.Parse, so an empty piece or non-numeric text throws
    /// FormatException and stops Init.
    /// </summary>
    private static int[] ToIntArr(string[] strArr)
    {
        var intArr = new int[strArr.Length];
        for (int i = 0; i < intArr.Length; i++)
        {
            intArr[i] = int.Parse(strArr[i]);
        }
        return intArr;
    }
    /// <summary>
    /// Plain list indexing with no range check, so an id outside 0..Count-1 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static HeroInfo GetHero(int id)
    {
        return heroList[id];
    }
    public static byte HeroOwnCount()
    {
        byte count = 0;
        for (int i = 0; i < heroList.Count; i++)
        {
            if (heroList[i].IsOwn)
            {
                count++;
            }
        }
        return count;
    }

    public static List<int> HeroOwnsIds()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < heroList.Count; i++)
        {
            if (heroList[i].IsOwn)
            {
                list.Add(heroList[i].id);
            }
        }
        return list;
    }

    /// <summary>
    /// Cumulative counts at level milestones, where nums[k] counts heroes whose level is at least
    /// 5*(k+1); a level-12 hero adds one to nums[0] and nums[1] only, and a level-25 hero adds to
    /// all five. Ownership is not checked.
    /// </summary>
    public static int[] HeroStats()
    {
        int[] nums = new int[5] { 0, 0, 0, 0, 0 };
        for (int i = 0; i < heroList.Count; i++)
        {
            HeroInfo heroInfo = heroList[i];
            if (heroInfo.level >= 5)
            {
                nums[0]++;
            }
            if (heroInfo.level >= 10)
            {
                nums[1]++;
            }
            if (heroInfo.level >= 15)
            {
                nums[2]++;
            }
            if (heroInfo.level >= 20)
            {
                nums[3]++;
            }
            if (heroInfo.level >= 25)
            {
                nums[4]++;
            }
        }
        return nums;
    }

    /// <summary>
    /// Marks the hero at that position as owned and saves all heroes at once.
    /// </summary>
    public static void SetHeroOwn(int id)
    {
        Debug.Log("SetHeroOwn:" + id);
        HeroInfo heroInfo = heroList[id];
        heroInfo.isOwn = 1;
        Save();
    }
    public static bool CheckhasHero(int id)
    {
        HeroInfo heroInfo = heroList[id];
        if (heroInfo.IsOwn)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the hero selected by HeroAgent.ID against its next level cost. Levels where level % 5
    /// == 4 (4, 9, 14, 19, 24) are paid in diamonds and all others in coins; levCast is 0 at level
    /// 25, so the &gt; 0 test makes a maxed hero return false.
    /// </summary>
    public static bool HeroCanUp()
    {
        HeroInfo heroInfo = heroList[HeroAgent.ID];
        if (heroInfo.level % 5 == 4)
        {
            if (heroInfo.levCast > 0 && Player.Diamond >= heroInfo.levCast)
            {
                return true;
            }
        }
        else
        {
            if (heroInfo.levCast > 0 && Player.Coin >= heroInfo.levCast)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true as soon as any one of the HP, ATK or score talents is affordable, using the
    /// same diamond rule on talent level % 5 == 4; a talent at level 10 costs 0, which rules that
    /// talent out.
    /// </summary>
    public static bool AttCanUp()
    {
        HeroInfo heroInfo = heroList[HeroAgent.ID];

        if (heroInfo.hpLevel % 5 == 4)
        {
            if (heroInfo.plusHPCast > 0 && Player.Diamond >= heroInfo.plusHPCast)
            {
                return true;
            }
        }
        else
        {
            if (heroInfo.plusHPCast > 0 && Player.Coin >= heroInfo.plusHPCast)
            {
                return true;
            }
        }
        if (heroInfo.atkLevel % 5 == 4)
        {
            if (heroInfo.plusATKCast > 0 && Player.Diamond >= heroInfo.plusATKCast)
            {
                return true;
            }
        }
        else
        {
            if (heroInfo.plusATKCast > 0 && Player.Coin >= heroInfo.plusATKCast)
            {
                return true;
            }
        }
        if (heroInfo.scoreLevel % 5 == 4)
        {
            if (heroInfo.plusScoreRateCast > 0 && Player.Diamond >= heroInfo.plusScoreRateCast)
            {
                return true;
            }
        }
        else
        {
            if (heroInfo.plusScoreRateCast > 0 && Player.Coin >= heroInfo.plusScoreRateCast)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Adds one level, clamped at 25, so a call at max leaves 25 but still saves; currency is
    /// neither checked nor spent here.
    /// </summary>
    public static void Upgrade(int id)
    {
        HeroInfo heroInfo = heroList[id];
        heroInfo.level = (byte)Mathf.Min(heroInfo.level + 1, 25);
        Save();
    }
    /// <summary>
    /// 上传等级
    /// </summary>
    static void UmengAnalyze()
    {
        // Sends one event per hero whose value is "grade" followed by its level, e.g. level 7
        // sends "grade7"; positions 0 to 4 have fixed event ids and any later position uses the
        // unknow_hero_ prefix plus its index.
        for (int i = 0; i < heroList.Count; i++)
        {
            string eventID = "unknow_hero_" + i;
            switch (i)
            {
                case 0:
                    eventID = "paiqi_grade";
                    break;
                case 1:
                    eventID = "zhuguli_grade";
                    break;
                case 2:
                    eventID = "laidi_grade";
                    break;
                case 3:
                    eventID = "hanfeng_grade";
                    break;
                case 4:
                    eventID = "lanbo_grade";
                    break;
            }
            Umeng.Analytics.Event(eventID, "grade" + heroList[i].level);
        }

    }
    /// <summary>
    /// Talent levels clamp at 10, the same bound at which plusHPCast returns 0.
    /// </summary>
    public static void UpgradePlusHP(int id)
    {
        HeroInfo heroInfo = heroList[id];
        heroInfo.hpLevel = (byte)Mathf.Min(heroInfo.hpLevel + 1, 10);
        Save();
    }
    public static void UpgradePlueAtk(int id)
    {
        HeroInfo heroInfo = heroList[id];
        heroInfo.atkLevel = (byte)Mathf.Min(heroInfo.atkLevel + 1, 10);
        Save();
    }
    public static void UpgradePlueScore(int id)
    {
        HeroInfo heroInfo = heroList[id];
        heroInfo.scoreLevel = (byte)Mathf.Min(heroInfo.scoreLevel + 1, 10);
        Save();
    }
    /// <summary>
    /// Jumps straight to the level cap without touching talent levels or currency.
    /// </summary>
    public static void OneKeyFullLevel(int id)
    {
        HeroInfo heroInfo = heroList[id];
        heroInfo.level = 25;
        Save();
    }
    public static void OneKeyFullADVLevel(int id)
    {
        HeroInfo heroInfo = heroList[id];
        heroInfo.hpLevel = 10;
        heroInfo.atkLevel = 10;
        heroInfo.scoreLevel = 10;
        Save();
    }
    //id isOwn level hpLevel array
    static void Save()
    {
        // Every hero is serialized, owned or not, keyed by list position; the inner order isOwn,
        // level, hpLevel, atkLevel, scoreLevel has to stay as it is because Init reads the values
        // by these indexes. Every save also resends the level analytics for all heroes.
        Hashtable map = new Hashtable();

        for (int i = 0; i < heroList.Count; i++)
        {
            HeroInfo heroInfo = heroList[i];
            ArrayList innerList = new ArrayList();
            innerList.Add(heroInfo.isOwn);
            innerList.Add(heroInfo.level);
            innerList.Add(heroInfo.hpLevel);
            innerList.Add(heroInfo.atkLevel);
            innerList.Add(heroInfo.scoreLevel);
            map.Add(i, innerList);
        }
        string json = MiniJSON.jsonEncode(map);
        DataHelper.Save("HeroData", json);
        UmengAnalyze();
    }

}
/// <summary>
/// One hero's static table rows plus its mutable progress. DataHero's upgrade methods clamp level
/// to 25 and talent levels to 10, which keeps the array indexes below within those bounds.
/// </summary>
public class HeroInfo
{
    public int id;
    public string name;                // 英雄名
    public string talentDes;            // 天赋描述
    public string skillDes;            // 技能描述
    public byte isOwn;                  // 解锁
    public byte level;                  // 等级

    public byte hpLevel;                // hp天赋
    public byte atkLevel;               // Atk天赋
    public byte scoreLevel;             // score天赋

    /// <summary>
    /// Level tables; the Next getters read index level + 1, so at level 24 they read index 25 and a
    /// table needs at least 26 entries.
    /// </summary>
    private int[] hpArr;                // HP数组
    private int[] mpArr;                // 怒气
    private int[] atkArr;               // ATK数
    private int[] scoreArr;             // score数
    private int[] skillArr;             // 技能AP计算
    /// <summary>
    /// Talent tables indexed by hpLevel, atkLevel and scoreLevel; the Next getters read up to index
    /// 10, so each table needs at least 11 entries.
    /// </summary>
    private int[] plusHPArr;            // 天赋hp数组
    private int[] plusATKArr;           // 天赋ATK数组
    private int[] plusScoreArr;         // 天赋score数组
    /// <summary>
    /// levelCast is read for levels 1 to 24, and plusLevCast for talent levels 1 to 9; one
    /// plusLevCast table is shared by all three talents.
    /// </summary>
    private int[] levelCast;            // 等级培养花费
    private int[] plusLevCast;          // 天赋培养花费数组

    public int maxHP;
    public int mpRate;
    public int maxATK;
    public int maxScorePlus;
    public HeroInfo(int id, string name, string talentDes, string skillDes,
        int maxHP, int maxATK, int maxScorePlus, int mpRate, int[] hpArr, int[] mpArr,
        int[] atkArr, int[] scoreArr, int[] skillArr, int[] plusHPArr,
        int[] plusATKArr, int[] plusScoreArr, int[] levelCast, int[] plusLevCast)
    {
        this.id = id;
        this.name = name;
        this.talentDes = talentDes;
        this.skillDes = skillDes;
        this.maxHP = maxHP;
        this.maxATK = maxATK;
        this.maxScorePlus = maxScorePlus;
        this.mpRate = mpRate;
        this.hpArr = hpArr;
        this.mpArr = mpArr;
        this.atkArr = atkArr;
        this.scoreArr = scoreArr;
        this.skillArr = skillArr;
        this.plusHPArr = plusHPArr;
        this.plusATKArr = plusATKArr;
        this.plusScoreArr = plusScoreArr;
        this.levelCast = levelCast;
        this.plusLevCast = plusLevCast;

        // 默认
        isOwn = 0;
        // Defaults start at 1 because the getters index the tables by these values; saved data in
        // DataHero.Init may overwrite them.
        level = 1;
        hpLevel = 1;
        atkLevel = 1;
        scoreLevel = 1;
    }
    /// <summary>
    /// 已经解锁
    /// </summary>
    public bool IsOwn
    {
        get
        {
            return isOwn > 0;
        }
    }
    /// <summary>
    /// 是否开启天赋
    /// </summary>
    public bool isUnlockTalent
    {
        get
        {
            return level >= 10;
        }
    }
    /// <summary>
    /// 是否开启机械白虎
    /// </summary>
    public bool isUnlockMecha
    {
        get
        {
            return level >= 25;
        }
    }
    /// <summary>
    /// 玩家随等级的基础HP 
    /// </summary>
    public int baseHP
    {
        get
        {
            return hpArr[level];
        }
    }
    /// <summary>
    /// 下一等级增加HP
    /// </summary>
    public int baseHPNext
    {
        get
        {
            // Returns the stat at the next level, not the difference, and returns 0 once that
            // level would pass 25; e.g. at level 24 it reads hpArr[25], and at level 25 it returns
            // 0.
            return level + 1 <= 25 ? hpArr[level + 1] : 0;
        }
    }
    /// <summary>
    /// 天赋增加HP……
    /// </summary>
    public int plusHP
    {
        get
        {
            return plusHPArr[hpLevel];
        }

    }
    public int plusHPNext
    {
        get
        {
            return hpLevel + 1 <= 10 ? plusHPArr[hpLevel + 1] : 0;
        }
    }
    /// <summary>
    /// 玩家等级HP+天赋HP
    /// </summary>
    public int HP
    {
        get
        {
            // The level row plus the talent row, e.g. hpArr[3] + plusHPArr[2] for level 3 and
            // hpLevel 2.
            return baseHP + plusHP;
        }
    }
    /// <summary>
    /// 英雄怒气上限
    /// </summary>
    public int maxMP
    {
        get
        {
            return mpArr[level];
        }
    }
    /// <summary>
    /// 下一等级增加的怒气上限
    /// </summary>
    public int maxMPNext
    {
        get
        {
            return level + 1 <= 25 ? mpArr[level + 1] : 0;
        }
    }
    /// <summary>
    /// 怒气值满增幅的单位量 
    /// </summary>
    public int MPUpBound
    {
        get
        {
            // Reads the last entry of mpArr whatever the level, so this one value is the same for
            // every level.
            return mpArr[mpArr.Length - 1];
        }
    }
    /// <summary>
    /// 玩家随等级的基础Atk
    /// </summary>
    public int baseATK
    {
        get
        {
            return atkArr[level];
        }
    }
    /// <summary>
    /// 下一等级增加Atk
    /// </summary>
    public int baseATKNext
    {
        get
        {
            return level + 1 <= 25 ? atkArr[level + 1] : 0;
        }
    }
    /// <summary>
    /// 天赋增加Atk
    /// </summary>
    public int plusATK
    {
        get
        {
            return plusATKArr[atkLevel];
        }
    }
    public int plusATKNext
    {
        get
        {
            return atkLevel + 1 <= 10 ? plusATKArr[atkLevel + 1] : 0;
        }
    }

    /// <summary>
    /// 玩家等级Atk+天赋Atk
    /// </summary>
    public int ATK
    {
        get
        {
            return baseATK + plusATK;
        }
    }
    /// <summary>
    /// 玩家随等级的基础分数加成
    /// </summary>
    public int baseScoreRate
    {
        get
        {
            return scoreArr[level];
        }
    }
    /// <summary>
    /// 下一等级增加ScoreRate
    /// </summary>
    public int baseScoreRateNext
    {
        get
        {
            return level + 1 <= 25 ? scoreArr[level + 1] : 0;
        }
    }
    /// <summary>
    /// 天赋增加ScoreRate
    /// </summary>
    public int plusScoreRate
    {
        get
        {
            return plusScoreArr[scoreLevel];
        }
    }
    public int plusScoreRateNext
    {
        get
        {
            return scoreLevel + 1 <= 10 ? plusScoreArr[scoreLevel + 1] : 0;
        }

    }
    /// <summary>
    /// 玩家等级ScoreRate+天赋ScoreRate
    /// </summary>
    public int ScoreRate
    {
        get
        {
            return baseScoreRate + plusScoreRate;
        }
    }

    /// <summary>
    /// 技能AP计算..level/5 数组算得到的值
    /// </summary>
    public int skillValue
    {
        get
        {                  
            // Integer division moves the index once every five levels: levels 1-4 read
            // skillArr[0], 5-9 read [1], 20-24 read [4] and 25 reads [5], so the table needs six
            // entries.
            return skillArr[level / 5];
        }
    }
    /// <summary>
    /// 第一级到第25级英雄培养的花销......
    /// </summary>
    public int levCast
    {
        // levelCast[level] is the price of the step from level to level+1; HeroCanUp treats the 0
        // returned at level 25 as not upgradable.
        get
        {
            // 满级的 就是没钱升级.. 其他的可以升..
            return level < 25 ? levelCast[level] : 0;
        }
    }
    /// <summary>
    /// 英雄增加HP的花费
    /// </summary>
    public int plusHPCast
    {
        get
        {
            // All three talents read the same plusLevCast table, so HP, ATK and score talents at
            // equal levels cost the same.
            return hpLevel < 10 ? plusLevCast[hpLevel] : 0;
        }
    }
    /// <summary>
    /// 英雄增加ATK的花费
    /// </summary>
    public int plusATKCast
    {
        get
        {
            return atkLevel < 10 ? plusLevCast[atkLevel] : 0;
        }
    }
    /// <summary>
    /// 英雄增加ScoreRate的花费
    /// </summary>
    public int plusScoreRateCast
    {
        get
        {
            return scoreLevel < 10 ? plusLevCast[scoreLevel] : 0;
        }
    }
    
}
/// <summary>
/// 六一的数据层
/// </summary>
public class DataJuneDay : MonoBehaviour
{
    /// <summary>
    /// Running candy total shared by all three tasks and saved separately under CandyNum.
    /// </summary>
    private static int candyNum;

    /// <summary>
    /// Task id to task; Init adds ids 0 to 2, and CheckCandyTask reads exactly those keys.
    /// </summary>
    public static Dictionary<int, Task> JuneDayDic = new Dictionary<int, Task>();

    public static void Init()
    {
        #region 任务奖励描述

        // Each reward is "propId-amount"; ReceiveAchvReward splits the first two entries on '-',
        // so each array needs at least two entries in that form.
        string[] packReward1 = { "0-100000","1-50" };
        string[] packReward2 = { "0-300000", "1-200" };
        string[] packReward3 = { "0-500000", "1-300" };
        #endregion
        // A second Init call reaches Dictionary.Add with existing keys and throws
        // ArgumentException.
        JuneDayDic.Add(0, new Task(0, 0, "获得糖果", "10W金币+50钻石", 30, 3, 0,packReward1,0));
        JuneDayDic.Add(1, new Task(1, 0, "获得糖果", "30W金币+200钻石", 80, 3, 0,packReward2, 0));
        JuneDayDic.Add(2, new Task(2, 0, "获得糖果", "50W金币+300钻石", 120, 3, 0,packReward3, 0));

        // Saved progress is applied only after the three tasks exist, because loading updates only
        // keys that are already present.
        LoadJuneData();
    }
    static void LoadJuneData()
    {
        int i = 0;
        string[] task;
        // The saved format is "id:progress:status" joined by commas, e.g. "0:35:1,1:35:0"; unknown
        // ids are skipped, and an empty string returns before CandyNum is read.
        string data = DataHelper.LoadString("JuneData", string.Empty);
        if (data == string.Empty)
            return;
        string[] tasks = data.Split(',');
        foreach (var item in tasks)
        {
            task = item.Split(':');
            i = int.Parse(task[0]);
            if (JuneDayDic.ContainsKey(i))
            {
                JuneDayDic[i].curProgress = int.Parse(task[1]);
                JuneDayDic[i].curStatus = (Task.TaskStatus)(int.Parse(task[2]));
            }
        }
        candyNum = DataHelper.LoadInt("CandyNum", 0);
    }
    /// <summary>
    /// 检查任务状态
    /// </summary>
    /// <param name="value"></param>
    public static void CheckCandyTask(int value)
    {
        // Adds value, which is negative when spending, to the total, then sets every task's
        // progress to the total itself rather than to a per-task sum.
        candyNum += value;
        DataHelper.Save("CandyNum", candyNum);
        for (int i = 0; i < 3; i++)
        {
            Task task = JuneDayDic[i];
            task.curProgress = candyNum;

            // Completed tasks are left alone and the rest are rebuilt from the total, so a task
            // can fall from WAITRECEIVE back to UNFINISH after candy is spent; e.g. a total of 85
            // with a claim that spends 80 leaves 5, which resets any unclaimed task needing more
            // than 5.
            if (task.curStatus != Task.TaskStatus.COMPLETED)
            {
                // 检查进度
                if (task.curProgress >= task.neededCount)
                {
                    task.curStatus = Task.TaskStatus.WAITRECEIVE;
                }
                else
                {
                    task.curStatus = Task.TaskStatus.UNFINISH;
                }
            }
        }
        // The event view refreshes before the task state is saved.
        ViewJuneDay.Refresh();
        Save();
    }

    /// <summary>
    /// 检查任务状态
    /// </summary>
    /// <param name="task"></param>
    private static void CheckValue(Task task, int value)
    {
        task.curProgress += value;
        if (task.curStatus == Task.TaskStatus.UNFINISH)
        {
            // 检查进度
            if (task.curProgress >= task.neededCount)
            {
                task.curStatus = Task.TaskStatus.WAITRECEIVE;
            }
        }
    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    /// <param name="id">任务ID</param>
    public static void ReceiveAchvReward(int id)
    {
        // Set to COMPLETED before candy is spent, so the CheckCandyTask pass inside skips this
        // task instead of resetting it to UNFINISH.
        Task task = JuneDayDic[id];
        task.curStatus = Task.TaskStatus.COMPLETED;
        if(task.type ==0)
        {
            // A type 0 task is paid for in candy: the total drops by neededCount, and the other
            // tasks are rechecked against the new total.
            CheckCandyTask(-task.neededCount);
        }
        // 发奖
        string[] packReward = task.packReward;
        // E.g. "0-100000" gives keyA 0 and valueA 100000; the prop name is left empty.
        int keyA = int.Parse(packReward[0].Split('-')[0]);
        int valueA = int.Parse(packReward[0].Split('-')[1]);
        int keyB = int.Parse(packReward[1].Split('-')[0]);
        int valueB = int.Parse(packReward[1].Split('-')[1]);
        Prop[] aewards = new Prop[2];
        aewards[0] = new Prop(keyA, string.Empty, valueA);
        aewards[1] = new Prop(keyB, string.Empty, valueB);
        // The reward view opens before DataProp grants the props.
        ViewAward.Open("成功获得", aewards, null);
        // 发奖
        DataProp.GetAeward(aewards[0]);
        DataProp.GetAeward(aewards[1]);
        Save();
    }

    #region 存储
    /// <summary>
    /// 保存数据
    /// </summary>
    private static void Save()
    {
        //        数据格式  任务ID:进度:状态
        int i = 0;
        // Builds "key:progress:status" entries separated by commas, the format LoadJuneData splits
        // on; i only tracks whether a separator is needed.
        string data = string.Empty;
        foreach (KeyValuePair<int, Task> item in JuneDayDic)
        {
            if (i != 0)
            {
                data += ",";
            }
            data += item.Key + ":" + item.Value.curProgress + ":" + (int)item.Value.curStatus;
            i++;
        }
        DataHelper.Save("JuneData", data);
    }
    #endregion
}
/// <summary>
/// 6.1签到数据管理器
/// </summary>
public class DataJuneSign : MonoBehaviour
{
    /// <summary>
    /// One day's sign-in reward: an optional shop item plus optional extra props.
    /// </summary>
    public struct JuneSignItem
    {
        public ShopItem shopItem;
        public Prop[] props;
        public JuneSignItem(ShopItem shopItem, Prop[] props)
        {
            this.shopItem = shopItem;
            this.props = props;
        }
        public bool shopItemisNull
        {
            get { return shopItem == null; }
        }
        /// <summary>
        /// Merges the shop item's props with the extra props, shop item first; with no shop item it
        /// returns the extras alone, and with neither it logs an error and returns null.
        /// </summary>
        public Prop[] allProps
        {
            get
            {
                if (shopItemisNull)
                {
                    if (props != null)
                    {
                        return props;
                    }
                    else
                    {
                        Debug.LogError("allProps is Error");
                        return null;
                    }
                }
                else
                {
                    if (props != null)
                    {
                        return shopItem.props.Concat(props).ToArray();
                    }
                    else
                    {
                        return shopItem.props;
                    }

                }
            }
        }
    }
    /// <summary>
    /// Days already signed, from 0 to 5, loaded from JuneSignedDays.
    /// </summary>
    static int curDays;
    public static int CurDays { get { return curDays; } }
    /// <summary>
    /// Keys 0 to 4 give one reward per sign-in day; entries 2 to 4 take their base props from
    /// DataShop shop items.
    /// </summary>
    public static Dictionary<int, JuneSignItem> JuneDayDic = new Dictionary<int, JuneSignItem>();
    public static void Init()
    {
        //提供具体物品
        JuneSignItem item1 = new JuneSignItem(null, new Prop[] { new Prop(0, "金币", 100000), new Prop(10015, "糖果", 5) });
        JuneSignItem item2 = new JuneSignItem(null, new Prop[] { new Prop(1, "钻石", 100), new Prop(10015, "糖果", 5) });
        JuneSignItem item3 = new JuneSignItem(DataShop.GetShopItem("DDXZ.And.V1.Build"), new Prop[] { new Prop(10015, "糖果", 10) });
        JuneSignItem item4 = new JuneSignItem(DataShop.GetShopItem("DDXZ.And.V1.GiftPack3"), new Prop[] { new Prop(10015, "糖果", 10) });
        JuneSignItem item5 = new JuneSignItem(DataShop.GetShopItem("DDXZ.And.V1.Role2"), null);
        JuneDayDic.Add(0, item1);
        JuneDayDic.Add(1, item2);
        JuneDayDic.Add(2, item3);//机械基地
        JuneDayDic.Add(3, item4);//新手大礼包
        JuneDayDic.Add(4, item5);//捣蛋鬼皇帝
        curDays = DataHelper.LoadInt("JuneSignedDays", 0);
    }
    /// <summary>
    /// 签到数据是否可用
    /// </summary>
    /// <returns></returns>
    public static bool CheckJuneSignAvaible()
    {
        // Three gates are checked in order: the event flag from NetTimeUtil, fewer than five days
        // signed, and today's IsJuneSign flag still at 0.
        if (!NetTimeUtil.isJuneDay)
        {
            return false;
        }
        if (curDays >= 5)
        {
            return false;
        }
        int value = DataHelper.LoadInt("IsJuneSign", 0);
        if (value == 0)//每日可签签一次
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 签一次到
    /// </summary>
    public static void Sign()
    {
        // The day count stops at 5, but today's flag is set even when the count does not rise.
        if (curDays < 5)
        {
            curDays++;
        }
        DataHelper.Save("JuneSignedDays", curDays);
        DataHelper.Save("IsJuneSign", 1);//今日已签
    }

    /// <summary>
    /// Clears only today's flag and keeps the day count, so the five sign-ins are spread across
    /// separate days.
    /// </summary>
    public static void DailyReset()
    {
        DataHelper.Save("IsJuneSign", 0);//每日时间重置，今日重置为未签状态
    }
}
/// <summary>
/// Base for one mode's level progress: it holds the parsed level list, the index of the target
/// level and a lock flag, and SetCurrentData picks which instance Current returns. Save is an empty
/// virtual here, so changes persist only through an override.
/// </summary>
public class DataLevel
{
    static DataLevel current;
    protected int targetLevID;// 当前正在玩
    protected int locked;// 当前是否锁住
    protected List<Level> leveList = new List<Level>();
    public List<Level> LeveList { get { return leveList; } }
    /// <summary>
    /// Clamped to the last index, so a stored id past the end still names a real level; with an
    /// empty list it gives -1.
    /// </summary>
    public int TargetLevID { get { return Mathf.Min(targetLevID, leveList.Count - 1); } }
    public bool Locked
    {
        // Any nonzero stored value counts as locked.
        get { return locked == 0 ? false : true; }
    }
    public static DataLevel Current { get { return current; } }
    public static DataLevel SetCurrentData(DataLevel dataValue)
    {
        current = dataValue;
        return current;
    }

    public static void InitData()
    {
        DataLevelNormal.Instance.Init();   // 普通模式
        DataLevelHard.Instance.Init(); // 困难模式
    }
    /// <summary>
    /// Parses one mode's JSON file into Level objects in file order; goal and reward are
    /// '&amp;'-separated integer lists, e.g. "3&amp;50" becomes {3, 50}, and their lengths come
    /// from the data, not from the field defaults.
    /// </summary>
    protected List<Level> ParseLevelFile(string fileName)
    {
        List<Level> list = new List<Level>();
        string json = DataHelper.ReadFile(fileName);
        ArrayList arrTemp = (ArrayList)MiniJSON.jsonDecode(json);
        for (int i = 0; i < arrTemp.Count; i++)
        {
            Hashtable temp = (Hashtable)arrTemp[i];
            var id = int.Parse(temp["id"].ToString());
            var fileid = int.Parse(temp["fileID"].ToString());
            var name = temp["name"].ToString();
            var sceneType = byte.Parse(temp["sceneType"].ToString());
            var gameMode = byte.Parse(temp["gameMode"].ToString());
            var phyExpend = int.Parse(temp["phyExpend"].ToString());
            string[] goalArr = temp["goal"].ToString().Split('&');
            int[] goal_ = new int[goalArr.Length];
            for (int j = 0; j < goalArr.Length; j++)
            {
                goal_[j] = int.Parse(goalArr[j]);
            }
            goalArr = temp["reward"].ToString().Split('&');
            int[] reward_ = new int[goalArr.Length];
            for (int j = 0; j < goalArr.Length; j++)
            {
                reward_[j] = int.Parse(goalArr[j]);
            }
            var star = int.Parse(temp["unlockStar"].ToString());
            list.Add(new Level(id, fileid, name, sceneType, gameMode, phyExpend, goal_, reward_, star));
        }
        return list;
    }
    /// <summary>
    /// Sums stars only over levels with gameMode below 10, so the star forced onto online levels in
    /// LevelForward never counts toward unlock checks.
    /// </summary>
    public int Star
    {
        get
        {
            int star = 0;
            for (int i = 0; i < leveList.Count; i++)
            {
                if (leveList[i].gameMode < 10)//单机
                    star += leveList[i].star;
            }
            return star;
        }
    }
    public Level GetLevel(int id)
    {
        return leveList[id];
    }
    public void UpdateLevelStar(int levID, int star)
    {
        leveList[levID].star = star;
        // After any star change the lock on the target level is rebuilt: e.g. a total of 20
        // against unlockStar 24 sets locked to 1, and reaching 24 clears it. Targets with gameMode
        // 10 or above keep their earlier lock.
        Level targetLevel = leveList[targetLevID];
        if (targetLevel.gameMode < 10)//单机
        {
            Debug.Log("Star:" + Star + " unlockStar:" + targetLevel.unlockStar + "  targetLevID:" + targetLevID);
            locked = Star < targetLevel.unlockStar ? 1 : 0;
        }
        Save();
    }
    /// <summary>
    /// Saves and returns the same Level object, so the caller sees the new star count.
    /// </summary>
    public Level ReceiveFreeBox(int id)
    {
        Level level = leveList[id];
        // The free box gives 3 stars only for id 4 and 2 stars for the rest.
        if (id == 4)
        {
            level.star = 3;
        }
        else
        {
            level.star = 2;
        }
        Save();
        return level;

    }
    public Level ReceiveRMBBox(int id)
    {
        Level level = leveList[id];
        level.star = 3;
        Save();
        return level;
    }
    /// <summary>
    /// Advances only while a next level exists; at the last index it returns false and changes or
    /// saves nothing.
    /// </summary>
    public bool LevelForward()
    {
        if (targetLevID < leveList.Count - 1)
        {
            targetLevID++;
            Level targetLevel = leveList[targetLevID];
            if (targetLevel.gameMode < 10)//单机
            {
                Debug.Log("Star:" + Star + " unlockStar:" + targetLevel.unlockStar + "  targetLevID:" + targetLevID);
                locked = Star < targetLevel.unlockStar ? 1 : 0;
            }
            else//联网
            {
                targetLevel.star = 1;//联网关卡强制解锁针对服务器
            }
            Save();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Clears the lock whatever the star total is.
    /// </summary>
    public void UnLockLev()
    {
        locked = 0;
        Save();
    }
    // 这个东西在普通模式和困难模式中需要重写。。 targetLevID locked
    public virtual void Save() { }
}
/// <summary>
/// One level row from the level file plus its star progress.
/// </summary>
public class Level
{
    public int id;
    public int fileID;
    public string name;
    public byte sceneType;
    public byte gameMode;
    public int phyExpend;
    public int unlockStar;
    /// <summary>
    /// 星星数，0表示关卡是锁住的。
    /// </summary>
    public int star; 
    /// <summary>
    /// The constructor replaces these default arrays with parsed arrays of any length.
    /// </summary>
    public int[] goal = new int[2];
    public int[] reward = new int[3];
    public Level(int id, int fileID, string name, byte sceneType, byte gameMode, int phyExpend, int[] goal, int[] reward, int unlockStar)
    {
        this.id = id;
        this.fileID = fileID;
        this.name = name;
        this.sceneType = sceneType;
        this.gameMode = gameMode;
        this.phyExpend = phyExpend;
        this.goal = goal;
        this.reward = reward;
        this.unlockStar = unlockStar;
        star = 0;
    }
}
