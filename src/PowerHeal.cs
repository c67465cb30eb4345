/*
 * Restores the current hero to full health when added, then redraws the HP bar and plays the heal
 * sound.
 */
using UnityEngine;

/// <summary>
/// 血瓶(300)：回满生命
/// </summary>
public class PowerHeal : PowerProp
{
    public PowerHeal(int id) : base(id)
    {
    }

    public override void OnAdd()
    {
        Hero hero = HeroAgent.curHero;
        hero.hp = hero.maxHp;
        ViewGame.UpdateHP(hero.hp, hero.maxHp);
        SoundManage.PlaySound("hero_heal");
    }
}
