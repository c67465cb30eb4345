/// <summary>
/// 能力道具：Common 可升级，Consume 只消耗
/// </summary>
public class PowerUp
{
    public enum Type { Common, Consume }

    public int id;
    public string name;
    public Type type;
    /// <summary>
    /// Starts at 1 and is used directly as the array index by CoinCast and Duration, so level 1
    /// reads coinCast[1] and dura[1].
    /// </summary>
    public int level = 1;
    public int maxLevel;
    public int num;
    public int price;
    public string des;
    int[] coinCast;   // 按等级的升级花费
    float[] dura;     // 按等级的持续时间

    public PowerUp(int id, string name, Type type, int maxLevel, int num, int price, string des, int[] coinCast, float[] dura)
    {
        this.id = id;
        this.name = name;
        this.type = type;
        this.maxLevel = maxLevel;
        this.num = num;
        this.price = price;
        this.des = des;
        this.coinCast = coinCast;
        this.dura = dura;
    }

    /// <summary>
    /// 升到下一级的金币花费，满级为0
    /// </summary>
    public int CoinCast { get { return level < maxLevel ? coinCast[level] : 0; } }

    /// <summary>
    /// Indexes dura by the current level without a bound check, so dura must be longer than the
    /// highest level ever reached.
    /// </summary>
    public float Duration { get { return dura[level]; } }
}
