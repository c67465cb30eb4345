/// <summary>
/// 功能开放
/// </summary>
public class DataGuide
{
    /// <summary>
    /// 通过第2关后开放成就
    /// </summary>
    public static bool achvSysIsOpen { get { return DataLevelNormal.Instance.TargetLevID >= 2; } }
}
