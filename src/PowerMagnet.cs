using UnityEngine;

/// <summary>
/// 磁铁(203)：吸取附近的金币
/// </summary>
public class PowerMagnet : PowerProp
{
    public PowerMagnet(int id) : base(id)
    {
    }

    /// <summary>
    /// Every frame the coins within 8 units of a point 4 ahead of the hero are collected.
    /// </summary>
    public override void Update()
    {
        base.Update();
        foreach (Collider c in Physics.OverlapSphere(HeroAgent.heroPos + new Vector3(0, 0, 4), 8))
        {
            Coin coin = Hero.GetUnit<Coin>(c);
            if (coin != null && coin.gameObject.activeInHierarchy)
            {
                HeroAgent.AddCoin(1);
                coin.Destroy();
            }
        }
    }
}
