using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 当前英雄的代理：出生、开跑、道具
/// </summary>
public static class HeroAgent
{
    /// <summary>
    /// 选中的英雄（保存）
    /// </summary>
    public static int ID
    {
        get { return DataHelper.LoadInt("HeroID", 0); }
        set { DataHelper.Save("HeroID", value); }
    }

    public static Hero curHero;

    public static Transform tran;

    public static Vector3 heroPos
    {
        get { return curHero != null ? tran.position : GameAttribute.defaultBirthPos; }
    }

    //正在生效的道具
    private static Dictionary<int, PowerProp> powerUps = new Dictionary<int, PowerProp>();

    /// <summary>
    /// Builds the hero as PVPController.AssembleShadowHero builds the shadow: both models under one
    /// object with a CharacterController, a HeroController and the Hero component. id -1 is the
    /// chosen hero; team relay passes its own.
    /// </summary>
    public static void HeroBirth(Vector3 pos, HeroController.Lane lane, int id = -1)
    {
        if (id < 0) id = ID;
        ClearHero();

        GameObject hero = new GameObject("Hero");
        GameObject model = GameObject.Instantiate(Resources.Load<GameObject>("Hero/Model/Model_" + id));
        GameObject modelMech = GameObject.Instantiate(Resources.Load<GameObject>("Hero/ModelMech/ModelMech_" + id));
        model.name = "model";
        modelMech.name = "modelMech";
        model.transform.SetParent(hero.transform);
        modelMech.transform.SetParent(hero.transform);
        modelMech.SetActive(false);

        CharacterController ct = hero.AddComponent<CharacterController>();
        ct.radius = 0.4f;
        ct.height = 1f;
        ct.center = new Vector3(0, 0.5f, 0);

        HeroController controller = hero.AddComponent<HeroController>();
        controller.Birth(pos, lane);
        controller.SetAnimator(model.GetComponent<Animator>());

        curHero = hero.AddComponent<Hero>();
        curHero.id = id;
        curHero.Init(model, modelMech);
        tran = hero.transform;

        // The camera keeps following after a relay or a restart brings a new hero.
        if (GameCamera.Instance != null)
            GameCamera.Instance.target = tran;
    }

    public static HeroController GetCurController()
    {
        return curHero != null ? curHero.heroController : null;
    }

    public static void ReadyGo()
    {
        curHero.ReadyGo();
    }

    /// <summary>
    /// 复活：满血继续跑
    /// </summary>
    public static void Revive()
    {
        curHero.ReadyGo();
        curHero.Invincible(2);
    }

    public static void ForceDown()
    {
        curHero.heroController.SetInputEnable(false);
        curHero.heroController.ForceDown();
    }

    public static void SetEnable(bool value)
    {
        if (curHero != null)
            curHero.SetEnable(value);
    }

    /// <summary>
    /// 英雄积分加成（百分比）
    /// </summary>
    public static int PlusScoreRate
    {
        get { return DataHero.GetHero(ID).ScoreRate; }
    }

    public static void AddCoin(int value)
    {
        GameController ctrl = GameAttribute.curController;
        ctrl.coin += value;
        ViewGame.UpdateCoin(ctrl.coin);
        SoundManage.PlaySound("coin");
    }

    /// <summary>
    /// Uses a power-up; free is false when it comes out of stock. Using one that is still running
    /// starts it again. It lasts its level's duration from the data; the heal is instant.
    /// </summary>
    public static void UsePowerUp(int id, bool free)
    {
        if (curHero == null || curHero.IsDie) return;

        PowerProp prop;
        switch (id)
        {
            case 300: prop = new PowerHeal(id); break;
            case 203: prop = new PowerMagnet(id); break;
            case 302: prop = new PowerSprint(id); break;
            case 204: prop = new PowerMecha(id); break;
            default: return;
        }
        if (!free)
            DataPowerUp.ModifyNum(id, -1);

        PowerProp old;
        if (powerUps.TryGetValue(id, out old))
            old.Remove();

        powerUps[id] = prop;
        ViewGame.AddPowerUpIcon(id);
        prop.Trigger(0, DataPowerUp.GetPowerUp(id).Duration);
    }

    public static void PowerUpRemove(int id)
    {
        if (powerUps.Remove(id))
            ViewGame.RemovePowerUpIcon(id);
    }

    public static void PowerUpClear()
    {
        foreach (PowerProp prop in new List<PowerProp>(powerUps.Values))
            prop.Remove();
    }

    /// <summary>
    /// 清除英雄
    /// </summary>
    public static void ClearHero()
    {
        PowerUpClear();
        if (curHero != null)
        {
            tran.DOKill();
            GameObject.Destroy(curHero.gameObject);
        }
        curHero = null;
        tran = null;
    }
}
