using UnityEngine;

/// <summary>
/// 玩家英雄：生命、受伤、射击、拾取、怒气
/// Rage grows by the hero's mpRate a second while running, up to maxMP for the hero's level; the
/// rage bar and the skill icon show it. At maxMP the skill is charged: hero 1 may jump once more in
/// the air, hero 2's shield blocks the next hit; using it empties the rage and the charge starts
/// again. Heroes 0, 3 and 4 have their bonus all run (GameController.ResetValue).
/// </summary>
public class Hero : ControlPlayerBase
{
    public int id;

    public int hp;
    public int maxHp;

    //冲刺中
    public bool isSprint;

    //开跑后每帧更新游戏
    private bool isRun;

    private float invincibleTime;

    private const int hurtValue = 200;

    //怒气
    private float mp;
    private bool skillReady;

    public HeroController heroController { get { return controller; } }

    public Vector3 heroPos { get { return transform.position; } }

    public bool IsMecha { get { return modelMesh.activeSelf; } }

    /// <summary>
    /// 开跑：满血，按难度设速度
    /// </summary>
    public void ReadyGo()
    {
        isDie = false;
        isRun = true;
        maxHp = hp = DataHero.GetHero(id).HP;
        ViewGame.HPCellReset();
        ViewGame.UpdateHP(hp, maxHp);

        controller.PlayAnimation("run");
        controller.SetSpeedFactor(GameAttribute.speedRate);
        controller.SetInputEnable(true);
        controller.SetEnable(true);
        controller.SetDefaultSpeed();
        controller.SetCallBack(SkillUsed);
    }

    public void SetEnable(bool value)
    {
        controller.SetEnable(value);
    }

    public void Invincible(float time)
    {
        invincibleTime = time;
    }

    void Update()
    {
        if (invincibleTime > 0)
            invincibleTime -= Time.deltaTime;

        // A hero replaced this frame (restart, relay) waits for its deferred destroy.
        if (isRun && GameAttribute.InGame && HeroAgent.curHero == this)
        {
            GameAttribute.curController.GameUpdate(transform.position.z);
            if (!isDie && !skillReady)
                SetMP(mp + DataHero.GetHero(id).mpRate * Time.deltaTime);
        }
    }

    void SetMP(float value)
    {
        HeroInfo info = DataHero.GetHero(id);
        mp = Mathf.Min(value, info.maxMP);
        ViewGame.UpdateMpBar(mp, mp / info.maxMP);
        ViewGame.UpdateSkillCool(mp / info.maxMP);
        skillReady = mp >= info.maxMP;
        if (skillReady && id == 1)
            controller.SetCanDoubleJump();
    }

    void SkillUsed()
    {
        SetMP(0);
    }

    /// <summary>
    /// Hits are ignored while dead, after the run has ended and for 1 s after the last hit. The
    /// mecha and the sprint take no damage; hero 2's charged shield takes one hit.
    /// </summary>
    public void Hurt(int value)
    {
        if (isDie || invincibleTime > 0 || IsMecha || isSprint || GameAttribute.curController.isEnd)
            return;

        invincibleTime = 1;
        if (skillReady && id == 2)
        {
            SkillUsed();
            return;
        }

        hp -= value;
        ViewGame.UpdateHP(Mathf.Max(hp, 0), maxHp);
        GameCamera.Instance.Shake();
        SoundManage.PlaySound("hero_hurt");
        if (hp <= 0)
            Die();
    }

    public override void Die()
    {
        isDie = true;
        controller.PlayDie();
        controller.SetEnable(false);
        GameAttribute.curController.GameDie();
    }

    /// <summary>
    /// 射击：消灭前方本跑道最近的怪物
    /// </summary>
    public void ActiveShoot()
    {
        if (isDie || !isRun) return;

        Vector3 pos = transform.position;
        Monster target = null;
        foreach (Collider c in Physics.OverlapSphere(pos + new Vector3(0, 0, 15), 15))
        {
            Monster m = GetUnit<Monster>(c);
            if (m == null || !m.gameObject.activeInHierarchy) continue;
            Vector3 mPos = m.transform.position;
            if (Mathf.Abs(mPos.x - pos.x) < 1 && mPos.z > pos.z &&
                (target == null || mPos.z < target.transform.position.z))
            {
                target = m;
            }
        }
        SoundManage.PlaySound("hero_shoot");
        if (target != null)
            target.Hit(DataHero.GetHero(id).ATK);
    }

    /// <summary>
    /// Obstacles. The mecha and the sprint knock them away. A hit while still moving between lanes
    /// rebounds to the lane the hero came from; any other hit hurts and slows down.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        ColliderUnit unit = GetUnit<ColliderUnit>(hit.collider);
        if (unit == null || isDie) return;

        if (IsMecha || isSprint)
        {
            unit.HitFly();
            return;
        }

        float offset = transform.position.x - GameAttribute.lanePos[(int)controller.CurLane];
        if (Mathf.Abs(offset) > 0.5f)
        {
            controller.Impact(offset);
            return;
        }

        if (invincibleTime > 0) return;
        controller.SetSlowDown();
        Hurt(hurtValue);
    }

    /// <summary>
    /// 拾取金币、技能道具，碰到怪物受伤
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (isDie) return;

        Coin coin = GetUnit<Coin>(other);
        if (coin != null)
        {
            HeroAgent.AddCoin(1);
            coin.Destroy();
            return;
        }

        Monster monster = GetUnit<Monster>(other);
        if (monster != null)
        {
            if (IsMecha || isSprint)
                monster.Hit(DataHero.GetHero(id).ATK);
            else
                Hurt(hurtValue);
            return;
        }

        SkillProp skill = GetUnit<SkillProp>(other);
        if (skill != null)
        {
            ViewGame.GetSkillProp();
            skill.Destroy();
        }
    }

    /// <summary>
    /// The unit on the collider's object, or else on its parent.
    /// </summary>
    public static T GetUnit<T>(Component c) where T : Component
    {
        T unit = c.GetComponent<T>();
        if (unit == null && c.transform.parent != null)
            unit = c.transform.parent.GetComponent<T>();
        return unit;
    }
}
