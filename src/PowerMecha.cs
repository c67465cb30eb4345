/*
 * When added, this power-up turns the current hero into the mecha and switches the HP bar to its
 * evolved cells. When it ends, it reverts both. Each step then redraws the HP values so the bar
 * matches the hero afterwards.
 */
using UnityEngine;

/// <summary>
/// 机甲(204)：变身机甲，撞飞障碍，不受伤，金色血格
/// </summary>
public class PowerMecha : PowerProp
{
    public PowerMecha(int id) : base(id)
    {
    }

    public override void OnAdd()
    {
        Hero hero = HeroAgent.curHero;
        hero.StartEvolve();
        ViewGame.HPCellEVO();
        ViewGame.UpdateHP(hero.hp, hero.maxHp);
    }

    public override void OnEnd()
    {
        base.OnEnd();
        Hero hero = HeroAgent.curHero;
        hero.Degenerate();
        ViewGame.HPCellReset();
        ViewGame.UpdateHP(hero.hp, hero.maxHp);
    }
}
