/*
 * Shows the daily task panel, built once by Init. Open and Click both call Refresh, which rebuilds
 * every row from DataTask.TaskDic. The status on each row decides whether its button works and
 * what its label says. Claiming goes through DataTask.ReceiveReward, and the returned props are
 * shown with ViewAward. Closing returns to the home screen.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日任务. Lists DataTask's tasks with their progress; a finished one is claimed through
/// DataTask.ReceiveReward.
/// </summary>
public class ViewDailyTask
{
    static GameObject panel;
    static GameObject item;
    static Transform itemParent;

    /// <summary>
    /// True while some task waits for its reward to be claimed.
    /// </summary>
    public static bool CheckNew()
    {
        return DataTask.HasReward;
    }

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewDailyTask");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
        item = panel.transform.Find("list/item").gameObject;
        itemParent = item.transform.parent;
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        Refresh();
    }

    static void Refresh()
    {
        // The template stays first and hidden; the rows are rebuilt from the task data.
        while (itemParent.childCount > 1)
        {
            // DestroyImmediate is needed here: Destroy is deferred to the end of the frame, so
            // childCount would never drop and the loop would not end.
            GameObject.DestroyImmediate(itemParent.GetChild(1).gameObject);
        }
        foreach (Task task in DataTask.TaskDic.Values)
        {
            int id = task.id;
            GameObject temp = GameObject.Instantiate<GameObject>(item);
            temp.transform.SetParent(itemParent);
            temp.name = "item_" + id;
            temp.transform.Find("name").GetComponent<Text>().text = task.name;
            temp.transform.Find("des").GetComponent<Text>().text = task.des;
            // Clamped, so progress 12 against a need of 10 shows "10/10".
            temp.transform.Find("progress").GetComponent<Text>().text = Mathf.Min(task.curProgress, task.neededCount) + "/" + task.neededCount;
            Button btn = temp.transform.Find("btn_get").GetComponent<Button>();
            // Only a task waiting for its reward can be clicked; running and completed rows stay
            // visible but inert.
            btn.enabled = task.curStatus == Task.TaskStatus.WAITRECEIVE;
            // Captures the task id, not the loop position, so Click looks the task up by key.
            btn.onClick.AddListener(() => Click(id));
            string label = "进行中";
            if (task.curStatus == Task.TaskStatus.WAITRECEIVE)
                label = "领取";
            else if (task.curStatus == Task.TaskStatus.COMPLETED)
                label = "已完成";
            temp.transform.Find("btn_get/label").GetComponent<Text>().text = label;
            temp.SetActive(true);
        }
    }

    static void Click(int id)
    {
        // The key must exist in TaskDic, or the lookup throws.
        if (DataTask.TaskDic[id].curStatus != Task.TaskStatus.WAITRECEIVE)
            return;
        ViewAward.Open("任务奖励", DataTask.ReceiveReward(id), null);
        // Rebuilds so the claimed task shows its new status.
        Refresh();
    }

    static void Close()
    {
        panel.SetActive(false);
        ViewHome.Open();
    }
}
