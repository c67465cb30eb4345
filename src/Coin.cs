/// <summary>
/// 金币. The hero picks it up on contact (Hero.OnTriggerEnter) and hands it back to the pool.
/// </summary>
public class Coin : Unit {
}
