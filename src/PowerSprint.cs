/*
 * While active, this power-up marks the hero as sprinting, doubles the speed factor over
 * GameAttribute.speedRate, shows speed lines and moves the camera distance to -2. OnEnd undoes
 * each of these and returns the distance to 0.
 */
using UnityEngine;

/// <summary>
/// 冲刺(302)：双倍速度，撞飞障碍和怪物，不受伤
/// </summary>
public class PowerSprint : PowerProp
{
    public PowerSprint(int id) : base(id)
    {
    }

    public override void OnAdd()
    {
        HeroAgent.curHero.isSprint = true;
        // Doubles the base rate, not the current factor, so a second OnAdd cannot stack to four
        // times the rate.
        HeroAgent.GetCurController().SetSpeedFactor(GameAttribute.speedRate * 2);
        GameCamera.Instance.ShowSpeedLine(true);
        GameCamera.Instance.SetDistance(-2, 0.5f);
    }

    public override void OnEnd()
    {
        base.OnEnd();
        HeroAgent.curHero.isSprint = false;
        HeroAgent.GetCurController().SetSpeedFactor(GameAttribute.speedRate);
        GameCamera.Instance.ShowSpeedLine(false);
        GameCamera.Instance.SetDistance(0, 0.5f);
    }
}
