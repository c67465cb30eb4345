/// <summary>
/// 道具：id 0金币 1钻石 2体力 300/203/302/204能力道具 10015糖果
/// </summary>
public class Prop
{
    public int id;
    public string name;
    public int num;

    public Prop(int id, string name, int num)
    {
        this.id = id;
        this.name = name;
        this.num = num;
    }
}
