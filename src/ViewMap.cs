/*
 * Shows the level map for the normal or hard level set. The Data property picks which set every
 * method reads, switched by the two tab buttons. Refresh creates a row per level on demand and
 * reuses it later. ClickLevel checks order, stars and energy, records the chosen level and
 * controller, then opens the level task view. StartLevel is handed to that view as its callback
 * and starts the run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡地图：普通/困难两组关卡，显示星级和锁，点击关卡经关卡任务进入游戏
/// </summary>
public class ViewMap
{
    static GameObject panel;
    static Transform list;
    static GameObject item;
    static Text title;
    static Text starLabel;
    static bool isHard;

    static DataLevel Data
    {
        // Every read of the level data goes through here, so isHard alone decides which set is
        // shown and entered.
        get { return isHard ? DataLevelHard.Instance : DataLevelNormal.Instance; }
    }

    /// <summary>
    /// 首页每次进地图前都会调用，只创建一次
    /// </summary>
    public static void Init()
    {
        // Safe to call repeatedly; only the first call builds the panel.
        if (panel != null)
        {
            return;
        }
        panel = ViewRoot.GetPanel("ViewMap");
        title = panel.transform.Find("title").GetComponent<Text>();
        starLabel = panel.transform.Find("star").GetComponent<Text>();
        list = panel.transform.Find("list");
        item = list.Find("level").gameObject;
        // The template is hidden so it never shows as a level.
        item.SetActive(false);
        panel.transform.Find("btn_normal").GetComponent<Button>().onClick.AddListener(() => { isHard = false; Refresh(); });
        panel.transform.Find("btn_hard").GetComponent<Button>().onClick.AddListener(() => { isHard = true; Refresh(); });
        panel.transform.Find("btn_back").GetComponent<Button>().onClick.AddListener(ClickBack);
        panel.SetActive(false);
    }

    public static void Open()
    {
        Init();
        panel.SetActive(true);
        ViewTitle.Open();
        Refresh();
    }

    /// <summary>
    /// The arguments are not used; the whole map is redrawn from the data.
    /// </summary>
    public static void UpdateStar(int id, int star)
    {
        // 星级已由 DataLevel 记录，重画即可
        if (panel != null)
        {
            Refresh();
        }
    }

    public static void SetCanForward()
    {
        if (panel != null)
        {
            Refresh();
        }
    }

    static void Refresh()
    {
        DataLevel data = Data;
        title.text = isHard ? "困难关卡" : "普通关卡";
        starLabel.text = "星星：" + data.Star;
        for (int i = 0; i < data.LeveList.Count; i++)
        {
            Level lv = data.GetLevel(i);
            Transform tran = list.Find("level_" + i);
            // Rows are created only the first time an index is needed and are found again by name
            // afterwards.
            if (tran == null)
            {
                tran = GameObject.Instantiate<GameObject>(item).transform;
                tran.SetParent(list);
                tran.localScale = Vector3.one;
                tran.name = "level_" + i;
                int id = i;
                tran.GetComponent<Button>().onClick.AddListener(() => ClickLevel(id));
            }
            tran.gameObject.SetActive(true);
            bool open = IsOpen(data, i);
            tran.Find("name").GetComponent<Text>().text = "第" + lv.fileID + "关";
            tran.Find("star").gameObject.SetActive(open);
            // lv.star must be 0 to 3; for example, 2 gives "★★☆", and a value above 3 makes the
            // negative count throw.
            tran.Find("star").GetComponent<Text>().text = new string('★', lv.star) + new string('☆', 3 - lv.star);
            tran.Find("lock").gameObject.SetActive(!open);
        }
        // Hides rows left from a longer list, for example after switching to a set with fewer
        // levels.
        for (int i = data.LeveList.Count; list.Find("level_" + i) != null; i++)
        {
            list.Find("level_" + i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 目标关卡之前的都已开放；目标关卡在星星不够(Locked)时锁住
    /// </summary>
    static bool IsOpen(DataLevel data, int id)
    {
        // With TargetLevID 4, levels 0 to 3 are open, level 4 is open unless Locked, and 5 and
        // above are closed.
        return id < data.TargetLevID || (id == data.TargetLevID && !data.Locked);
    }

    static void ClickLevel(int id)
    {
        DataLevel data = Data;
        Level lv = data.GetLevel(id);
        // Checked first, so a level beyond the target gets the order message instead of a star
        // count.
        if (id > data.TargetLevID)
        {
            ViewMsg.Open("请先通过前面的关卡", "提示");
            return;
        }
        if (!IsOpen(data, id))
        {
            // For example, unlockStar 30 with 24 stars shows "还需要6颗星星才能解锁".
            ViewMsg.Open("还需要" + (lv.unlockStar - data.Star) + "颗星星才能解锁", "提示");
            return;
        }
        if (!Player.PhyEnough(lv.phyExpend))
        {
            ViewMsg.Open("体力不足", "提示");
            return;
        }
        // The chosen set and level are stored globally, because StartLevel reads them back later.
        DataLevel.SetCurrentData(data);
        GameAttribute.CurLevelID = id;
        if (isHard)
            GameAttribute.SetHardController();
        else
            GameAttribute.SetPassController();
        ViewLevelTask.Open(false, StartLevel);
    }

    static void StartLevel()
    {
        // Energy is taken only when the level actually starts, not when the task view opens.
        Player.ModifyPhy(-DataLevel.Current.GetLevel(GameAttribute.CurLevelID).phyExpend);
        panel.SetActive(false);
        ViewTitle.Close();
        GameAttribute.curController.GameStart();
    }

    static void ClickBack()
    {
        panel.SetActive(false);
        Environment.Instance.SwichToMenu();
        ViewHome.Open();
    }
}
