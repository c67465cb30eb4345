/*
 * Tracks three fixed daily tasks defined in code, restoring progress and status from a save
 * string. LevelPass advances every unfinished task, ReceiveReward pays out once and marks the task
 * completed, and DailyReset zeroes everything. Every change saves the whole table.
 */
using System.Collections.Generic;

/// <summary>
/// 每日任务：通关推进，每天重置
/// </summary>
public class DataTask
{
    public static Dictionary<int, Task> TaskDic = new Dictionary<int, Task>();

    public static void Init()
    {
        // Add throws on a duplicate key, so Init must run only once. Reward strings pair a prop id
        // with an amount, as in "0-500" for 500 of id 0.
        TaskDic.Add(0, new Task(0, 0, "通关1次", "完成任意关卡1次", 1, 0, 0, new string[] { "0-500", "2-5" }, 0));
        TaskDic.Add(1, new Task(1, 0, "通关3次", "完成任意关卡3次", 3, 1, 0, new string[] { "0-1000", "1-10" }, 0));
        TaskDic.Add(2, new Task(2, 0, "通关5次", "完成任意关卡5次", 5, 2, 0, new string[] { "0-2000", "1-20" }, 0));
        // 存档格式 任务ID:进度:状态
        string data = DataHelper.LoadString("TaskData", string.Empty);
        if (data == string.Empty)
            return;
        foreach (string item in data.Split(','))
        {
            string[] v = item.Split(':');
            int id = int.Parse(v[0]);
            if (TaskDic.ContainsKey(id))
            {
                TaskDic[id].curProgress = int.Parse(v[1]);
                // The status is saved as the enum's int value.
                TaskDic[id].curStatus = (Task.TaskStatus)int.Parse(v[2]);
            }
        }
    }

    public static void LevelPass()
    {
        foreach (Task task in TaskDic.Values)
        {
            if (task.curStatus != Task.TaskStatus.UNFINISH)
                continue;
            // A task needing 3 passes reaches WAITRECEIVE on the third and is skipped after that.
            task.curProgress++;
            if (task.curProgress >= task.neededCount)
                task.curStatus = Task.TaskStatus.WAITRECEIVE;
        }
        Save();
    }

    public static bool HasReward
    {
        get
        {
            foreach (Task task in TaskDic.Values)
                if (task.curStatus == Task.TaskStatus.WAITRECEIVE)
                    return true;
            return false;
        }
    }

    /// <summary>
    /// 领取奖励，返回发放的道具；不可领时返回空数组
    /// </summary>
    public static Prop[] ReceiveReward(int id)
    {
        Task task = TaskDic[id];
        // Only a waiting task pays, so a second call returns an empty array.
        if (task.curStatus != Task.TaskStatus.WAITRECEIVE)
            return new Prop[0];
        task.curStatus = Task.TaskStatus.COMPLETED;
        // "0-1000" and "1-10" join into "0-1000&1-10", which parses into two props.
        Prop[] props = DataProp.ParseProps(string.Join("&", task.packReward));
        foreach (Prop prop in props)
            DataProp.GetAeward(prop);
        Save();
        return props;
    }

    public static void DailyReset()
    {
        foreach (Task task in TaskDic.Values)
        {
            task.curProgress = 0;
            task.curStatus = Task.TaskStatus.UNFINISH;
        }
        Save();
    }

    static void Save()
    {
        List<string> list = new List<string>();
        foreach (Task task in TaskDic.Values)
            list.Add(task.id + ":" + task.curProgress + ":" + (int)task.curStatus);
        DataHelper.Save("TaskData", string.Join(",", list.ToArray()));
    }
}
