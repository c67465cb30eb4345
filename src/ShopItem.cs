/// <summary>
/// 商品：计费点 pid、类型、价格（元）、包含的道具、已购买次数
/// </summary>
public class ShopItem
{
    public enum Type { Prop, Role, FullPowerUp, MonthCard, LifelongCard }

    public string pid;
    public string name;
    public string des;
    public Type type;
    /// <summary>
    /// Price in yuan; the views print it followed by "元".
    /// </summary>
    public float price;
    /// <summary>
    /// The props the purchase contains.
    /// </summary>
    public Prop[] props;
    /// <summary>
    /// Left at 0 by the constructor; nothing shown here changes it.
    /// </summary>
    public int buyCount;

    public ShopItem(string pid, string name, string des, Type type, float price, Prop[] props)
    {
        this.pid = pid;
        this.name = name;
        this.des = des;
        this.type = type;
        this.price = price;
        this.props = props;
    }
}
