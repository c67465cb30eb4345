/// <summary>
/// 任务：进度达到 neededCount 后待领取，领取后完成
/// </summary>
public class Task
{
    /// <summary>
    /// The constructor casts the saved status int: 0 is UNFINISH, 1 is WAITRECEIVE and 2 is
    /// COMPLETED.
    /// </summary>
    public enum TaskStatus { UNFINISH, WAITRECEIVE, COMPLETED }

    public int id;
    public int type;
    public string name;
    public string des;
    public int neededCount;
    public int curProgress;
    public string[] packReward;     // "道具id-数量"
    public TaskStatus curStatus;

    public Task(int id, int type, string name, string des, int neededCount, int order, int curProgress, string[] packReward, int status)
    {
        this.id = id;
        this.type = type;
        this.name = name;
        this.des = des;
        this.neededCount = neededCount;
        this.curProgress = curProgress;
        this.packReward = packReward;
        // An int outside 0-2 is cast without a check and matches no named status.
        this.curStatus = (TaskStatus)status;
    }
}
