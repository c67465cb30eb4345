/// <summary>
/// PVP排行一项：胜/负/平 score_a/b/c，value 为榜单值
/// </summary>
public class PVPRanker
{
    public string nickname;
    public int score_a;
    public int score_b;
    public int score_c;
    public int value;
    public int rank;
}
