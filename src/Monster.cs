using UnityEngine;

/// <summary>
/// 怪物. Shot by the hero; a boss (monster_&lt;id&gt; spawned by PassController) keeps ahead of
/// the hero until it is killed.
/// </summary>
public class Monster : Unit {

    public int hp = 100;
    public bool isBoss;

    //boss与英雄的距离
    float bossDistance = 12;

    int hurt;
    bool isDead;

    void Update()
    {
        if (isBoss && !isDead)
        {
            Vector3 pos = HeroAgent.heroPos;
            transform.position = new Vector3(pos.x, 0, pos.z + bossDistance);
        }
    }

    /// <summary>
    /// 被击中. Once the shots add up to hp it dies: a kill for the controller (BossDie for a
    /// boss), then back to the pool.
    /// </summary>
    public void Hit(int atk)
    {
        if (isDead)
        {
            return;
        }
        hurt += atk;
        Effect.Play("Monster_Hit", transform.position + new Vector3(0, 1, 0));
        if (hurt < hp)
        {
            return;
        }
        isDead = true;
        Effect.Play("Monster_Die", transform.position);
        SoundManage.PlaySound("monster_die");
        if (isBoss)
        {
            GameAttribute.curController.BossDie();
        }
        else
        {
            GameAttribute.curController.KillCountAdd();
        }
        Destroy();
    }

    public override void Reset()
    {
        hurt = 0;
        isDead = false;
    }
}
