/*
 * Runs the two-player race mode. A loading coroutine spawns the local hero, builds the level,
 * tells the peer it has loaded and waits for the peer before starting. ReadyGo then builds a
 * half-transparent shadow hero, driven by a ControlPlayer or TallaRenControlPlayer, for the other
 * side. Each frame GameUpdate adds distance score, swaps figures with ViewPVPMatch.pvpAI,
 * refreshes the hints and scores, and ends the run once the other side has finished and trails by
 * more than 25. ActiviteSkill fires local skills and sends them to the peer, while
 * ActiviteSkillByP2 replays incoming ones against the local hero.
 */
using UnityEngine;
using System.Collections;
using System;

/**
 * PVP模式 Controller
 */
public class PVPController : GameController {

	/// <summary>
	/// Created on the first read of Instance and reused for every later read.
	/// </summary>
	private static PVPController instance;

    public static PVPController Instance {
		get
		{
			if (instance == null){
				instance = new PVPController();
			}
			return instance;
		}
	}

	/// <summary>
	/// Local hero's z truncated to whole units; refreshed in GameUpdate and compared with the
	/// shadow's z for the ahead and behind hints.
	/// </summary>
	private int heroPosZ;

    private float preSocre;
    
    //双人模式下对方的得分
    private float playerScore;

	/// <summary>
	/// Component that moves the shadow hero. It is set in AssembleShadowHero by PVP mode and
	/// destroyed with its GameObject in GameQuit, so skills that target it need it set first.
	/// </summary>
	public ControlPlayerBase controlPlayer;

    private int playerKill;

    private int playerCoin;

    private static Action go;

    private int mapLength = 1080;

    /// <summary>
    /// Copied from ViewPVPMatch.playerName on each GameBuild.
    /// </summary>
    private string playerName = string.Empty;

    /// <summary>
    /// The loading bar is driven by Time.deltaTime, not by real work: the first 0.3 passes before
    /// anything is built, and the rest up to 1 passes after the hero, level and game view exist.
    /// </summary>
    protected override IEnumerator GameLoadRunner()
    {
        float progress = 0;
        while (progress < 0.3f)
        {
            progress += Time.deltaTime;
            ViewLoad.UpdateBar(progress);
            yield return 1;
        }

		// In real PVP the host's hero starts 10 units further along z; AssembleShadowHero places
		// the shadow the same way from the other side.
		if(ViewPVPMatch.pvpMode == PVPMode.RealPVP && TallaRenMgr.instance.isHost){
			HeroAgent.HeroBirth(GameAttribute.defaultBirthPos + new Vector3(0, 0, 10), GameAttribute.defaultLane);
		}else{
			HeroAgent.HeroBirth(GameAttribute.defaultBirthPos, GameAttribute.defaultLane);
		}

        GameBuild();

        ViewGame.Open();

		while (progress < 1f)
		{
			progress += Time.deltaTime;
			ViewLoad.UpdateBar(progress);
			yield return 1;
		}

		// 发送自己的加载完成消息
		LitJson.JsonData sendData = new LitJson.JsonData();
		sendData["type"] = 4;
		var _json = sendData.ToJson();
		TallaRenMgr.instance.SendEvent(_json);

		// The wait applies only in real PVP; other modes fall straight through. After 5 seconds
		// without the peer loading, the game quits, closes loading and leaves the room.
		float timer = 0;
		// 等待对手也加载完成
		while(!TallaRenMgr.instance.p2.isLoaded && ViewPVPMatch.pvpMode == PVPMode.RealPVP){
			timer += Time.deltaTime;
			if(timer >= 5){
                ViewMsg.Open("等待超时！", "提示");
				GameQuit();
				ViewLoad.Close();
				TallaRenMgr.instance.SendLeaveRoomEvent();
				TallaRenMgr.instance.LeaveRoom();
				CoroutineRunner.StopRunner(gameLoadRunner);
			}
			yield return null;
		}

		// Outside real PVP this always takes the else branch. In real PVP, a peer that is not in
		// the room aborts the match; otherwise the room starts and ReadyGo begins the countdown.
		if(ViewPVPMatch.pvpMode == PVPMode.RealPVP && !TallaRenMgr.instance.p2.isEnterRoom){
			GameQuit();
			ViewLoad.Close();
			TallaRenMgr.instance.LeaveRoom();
		}else{
			TallaRenMgr.instance.GameStart();
            ViewLoad.Close();
			ReadyGo();
		}
    }

    public override void GameBuild()
    {
        isEnd = false;

		//构建场景
		PVPClassicGenerator.Instance.Build();

        playerScore = preSocre = 0;
        playerName = ViewPVPMatch.playerName;

        Umeng.Analytics.Event("pvp_mode");
		if(ViewPVPMatch.pvpMode == PVPMode.RealPVP && TallaRenMgr.instance.isHost){
			// Only the host in real PVP gets 10 points here, alongside its hero spawning 10 units
			// further ahead.
			score = 10;
		}
    }

    /// <summary>
    /// Difficulty is reset to the target level before the shadow is built, and DelayGO starts the
    /// hero and the match AI only after the shadow exists.
    /// </summary>
    public override void ReadyGo()
    {
        GameCamera.Instance.SetGameLens();
		GameAttribute.LevelHardReset();
		GameAttribute.SetHardLevel(DataLevelNormal.Instance.TargetLevID);
        
		AssembleShadowHero();

		CoroutineRunner.StartCoroutineRunner(DelayGO());
    }

    public GameObject shadow;
    /**加入另一个真人玩家**/
    private void AssembleShadowHero()
    {
        // The root carries both hero models, its own CharacterController and a HeroController.
        // Layer 10 is set on the root only, so the instantiated children keep their prefab layers.
        shadow = new GameObject();
        shadow.layer = 10;
        shadow.name = "Model_Shadow";

        GameObject model_1 = GameObject.Instantiate(Resources.Load<GameObject>("Hero/Model/" + "Model_" + ViewPVPMatch.heroId));
        GameObject model_2 = GameObject.Instantiate(Resources.Load<GameObject>("Hero/ModelMech/" + "ModelMech_" + ViewPVPMatch.heroId));

        model_1.name = "model";
        model_2.name = "modelMech";

        model_1.transform.SetParent(shadow.transform);
        model_2.transform.SetParent(shadow.transform);
        // Only the normal model is visible at spawn.
        model_2.SetActive(false);

        // With radius 0.4 and height 1 centred at y 0.5, the capsule's bottom sits at the root's
        // origin (0.5 minus half of 1 is 0).
        CharacterController ct = shadow.AddComponent<CharacterController>();
        ct.radius = 0.4f;
        ct.height = 1f;
        ct.center = new Vector3(0, 0.5f, 0);

        HeroController heroController = shadow.gameObject.AddComponent<HeroController>();
		// This is the reverse of the hero rule: when the local player is the guest, the shadow
		// stands for the host and gets the +10 z start. The shadow always starts in the middle
		// lane.
		if(ViewPVPMatch.pvpMode == PVPMode.RealPVP && !TallaRenMgr.instance.isHost){
			heroController.Birth(GameAttribute.defaultBirthPos + new Vector3(0, 0, 10), HeroController.Lane.Middle);
		}else{
			heroController.Birth(GameAttribute.defaultBirthPos, HeroController.Lane.Middle);
		}

        //修改色调
		Material material_1 = model_1.GetComponentInChildren<Renderer>().material;
		material_1.shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
		material_1.color = new Color(1, 1, 1, 0.48f);

		// The true argument is needed because model_2 was just deactivated; without it the search
		// skips inactive children and finds no renderer.
		Material material_2 = model_2.GetComponentInChildren<Renderer>(true).material;
		material_2.shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
		material_2.color = new Color(1, 1, 1, 0.48f);

		// Without includeInactive this finds only active children, so it takes the animator of the
		// visible normal model.
		Animator ator = shadow.GetComponentInChildren<Animator>();
		ator.Play("run");
		heroController.SetAnimator(ator);

		// In any mode other than these two, controlPlayer is left as it was. If the peer has
		// already evolved, the shadow starts evolved.
		if(ViewPVPMatch.pvpMode == PVPMode.FakePVP){
            controlPlayer = shadow.gameObject.AddComponent<ControlPlayer>();
            controlPlayer.Init(model_1, model_2);
        }else if(ViewPVPMatch.pvpMode == PVPMode.RealPVP){
			controlPlayer = shadow.gameObject.AddComponent<TallaRenControlPlayer>();
            controlPlayer.Init(model_1, model_2);
			if(TallaRenMgr.instance.p2.isEvolve){
				controlPlayer.StartEvolve();
			}
		}

    
    }

    
    /// <summary>
    /// 开场延迟
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayGO()
    {
        // The zero-second wait moves the start onto a later resume of the coroutine instead of
        // running it inside ReadyGo.
        yield return new WaitForSeconds(0);
        HeroAgent.ReadyGo();
        ShowGo();
        ViewPVPMatch.pvpAI.StartGame();
    }

    public override void GameReStart()
    {
    }

    public override void GameUpdate(float posZ)
    {
        if (isEnd) return;
        heroPosZ = (int)posZ;
		
		// The shadow more than 30 units ahead lights the upper hint, and more than 3 behind lights
		// the lower one; between those, both are cleared. Example: with the hero at 100, a shadow
		// at 131 shows the upper hint and one at 96 shows the lower.
		if((int)shadow.transform.position.z > heroPosZ + 30){
			ViewGame.SetP2HintUp(true, ViewPVPMatch.heroId);
		}else{
			ViewGame.SetP2HintUp(false, 0);
		}

		if((int)shadow.transform.position.z < heroPosZ - 3){
			ViewGame.SetP2HintDown(true, TallaRenMgr.instance.p2.heroId);
		}else{
			ViewGame.SetP2HintDown(false, 0);
		}

		// Score grows only when the truncated z passes its highest value so far, giving one
		// ScoreAdd(1) per new whole unit; moving back never scores twice.
		if(heroPosZ > prePosZ){
			prePosZ = heroPosZ;
			// 分数改为实时更新
			ScoreAdd(1);
		}

        // 双人模式，不断传递状态(改成快主状态)
        ViewPVPMatch.pvpAI.p1_score = (int)score;
        ViewPVPMatch.pvpAI.p1_killcount = killCount;
        ViewPVPMatch.pvpAI.p1_coin = coin;
        ViewPVPMatch.pvpAI.p1_posZ = heroPosZ;

        // These read the other side's values as they stand before this frame's pvpAI.GameUpdate
        // runs.
        playerScore = ViewPVPMatch.pvpAI.p2_score;
        playerKill = ViewPVPMatch.pvpAI.p2_killcount;
        playerCoin = ViewPVPMatch.pvpAI.p2_coin;

        if (ViewPVPMatch.pvpAI != null)
        {
            ViewPVPMatch.pvpAI.GameUpdate();
        }

        // The UI shows TallaRenMgr's p1 and p2 scores, not this class's score field.
        ViewGame.UpdateScore(TallaRenMgr.instance.p1.score);

        ViewGame.UpdatePVPScore(TallaRenMgr.instance.p1.score, TallaRenMgr.instance.p2.score);

        // The finish is decided only after the other side has ended, and the local player must
        // lead by more than 25. Example: with p2 at 300, p1 must exceed 325.
        if(ViewPVPMatch.pvpAI.p2_end){
            if(TallaRenMgr.instance.p1.score > TallaRenMgr.instance.p2.score + 25){
				ViewGame.UpdatePVPScore(TallaRenMgr.instance.p1.score, TallaRenMgr.instance.p2.score);
                HeroAgent.curHero.SetEnable(false);
                End();
            }
        }
    }

    public override int ScoreAdd(float value)
    {
        // Points scale with level and the summed rates. Example: value 1 at level 3 with rates 1
        // and 0.5 adds 4.5 to score and returns 4; the fraction stays in score.
        float res = value * GameAttribute.CurLevelID * (scoreRate + plusScoreRate);
        score += res;
        return (int)res;
    }

    public override int KillCountAdd()
    {
        killCount++;
        // A kill goes through ScoreAdd as 100 × monsterScoreRate, so it is also scaled by level
        // and rates, and MonsterScoreExtra's bonus is added to the returned points.
        return ScoreAdd(100 * GameAttribute.monsterScoreRate) + MonsterScoreExtra(monsterScoreExtra);
    }

    public override bool GameDie()
    {
        // Only the first death ends the match; later calls return false, so End's network messages
        // go out once.
        if (!isEnd)
        {
            End();
            return true;
        }
        return false;
    }

    public override void GameQuit()
    {		
		// The shadow is removed through controlPlayer's GameObject, which is the shadow root
		// because the component was added there.
		PVPClassicGenerator.Instance.Stop();
        base.GameQuit();
        //关闭视图
        ViewHome.Open();
        ViewGame.Close();

        Environment.Instance.SwichToMenu();

        // 销毁影子
        if (controlPlayer != null)
        {
			// 确保在创建新影子前先销毁旧影子
			GameObject.Destroy(controlPlayer.transform.gameObject);
			controlPlayer = null;
        }
    }

    public override void End()
    {
        // Setting isEnd first makes GameUpdate return early from then on. Final state goes to
        // pvpAI before P1Die, and score, kills and coins reach the peer before the die event.
        isEnd = true;
        HeroAgent.ForceDown();
		// 发送位置的时候发送一次状态
        ViewPVPMatch.pvpAI.p1_score = (int)score;
        ViewPVPMatch.pvpAI.p1_killcount = killCount;
        ViewPVPMatch.pvpAI.p1_coin = coin;
        ViewPVPMatch.pvpAI.p1_posZ = heroPosZ;
		ViewPVPMatch.pvpAI.P1Die();

		TallaRenMgr.instance.SendScoreEvent((int)score, killCount, coin);
		TallaRenMgr.instance.SendDieEvent();

        ViewPVPResult.Open();
    }

	/// <summary>
	/// Clouds and shelves spawn at the local hero, and this side's shelf loses its collider;
	/// rockets, dizziness and lightning target the shadow. Unknown ids show no effect but are still
	/// sent.
	/// </summary>
	public void ActiviteSkill(int id){
        // 主动显示技能效果
        // 播放动画
		HeroAgent.curHero.heroController.ActiviteSkill();
        switch(id){
            // 技能1，乌云
            // 雷电团，技能生的范围内，会掉雷劈，乌云是拿来提醒的
            case 1:
                DarkCloudsEffect(HeroAgent.curHero.heroController.transform.position);
                break;
            // 误导，在身前生成一堆宝箱
            // 宝箱是障碍物，要加到碰撞判断里面去，用掩护的技能要过滤掉生产出来的宝箱，不然会穿过宝箱反而被打
            case 2:
                ShelfEffect(HeroAgent.curHero.heroController.transform.position);
                break;
            // 导弹，追踪协议的那一种，在自己的身后会产生，然后会追击自己
            case 3:
                RocketEffect(controlPlayer.transform);
                break;
            // 眩晕，被攻击减速，并且会反向按钮，一定时间后卡顿一瞬间
            case 4:
                DizzinessEffect(controlPlayer.controller);
                break;
            // 闪电
            case 5:
                LightingEffect(controlPlayer.controller);
                break;
            default:
                break;
        }
        
        // 发送自动释放技能的协议2
        LitJson.JsonData sendData = new LitJson.JsonData();
		// The id travels under the key spelled skiilId, so the receiving side must read the same
		// spelling.
		sendData["type"] = 9;
		sendData["skiilId"] = id;
		var _json = sendData.ToJson();
		TallaRenMgr.instance.SendEvent(_json);
    }

    /// <summary>
    /// Mirrors ActiviteSkill with the targets swapped and nothing sent. The incoming shelf keeps
    /// its collider, the rocket gets a callback that hurts the local hero for 100, and dizziness
    /// also reverses controls.
    /// </summary>
    public void ActiviteSkillByP2(int id){
        controlPlayer.controller.ActiviteSkill();
        switch(id){
            // 技能1，乌云
            // 雷电团，技能生的范围内，会掉雷劈，乌云是拿来提醒的
            case 1:
                DarkCloudsEffect(controlPlayer.transform.position);
                break;
            // 误导，在身前生成一堆宝箱
            // 宝箱是障碍物，要加到碰撞判断里面去，用掩护的技能要过滤掉生产出来的宝箱，不然会穿过宝箱反而被打
            case 2:
                ShelfEffect(controlPlayer.transform.position, true);
                break;
            // 导弹，追踪协议的那一种，在自己的身后会产生，然后会追击自己
            case 3:
                RocketEffect(HeroAgent.curHero.heroController.transform, () => {
                    HeroAgent.curHero.Hurt(100);
                });
                break;
            // 眩晕，被攻击减速，并且会反向按钮，一定时间后卡顿一瞬间
            case 4:
                DizzinessEffect(HeroAgent.curHero.heroController, true);
                break;
            // 闪电
            case 5:
                LightingEffect(HeroAgent.curHero.heroController);
                break;
            default:
                break;
        }
    }

    public void DarkCloudsEffect(Vector3 pos){
        GameObject obj = Resources.Load<GameObject>("Effect/Game_darkClouds");
        GameObject _go  = GameObject.Instantiate(obj);
        // Only x and z follow the target; the cloud always sits at height 2.
        _go.transform.position = new Vector3(pos.x, 2, pos.z);
    }

    public void ShelfEffect(Vector3 pos, bool hasCollider = false){
        GameObject obj = Resources.Load<GameObject>("Effect/Game_shelf");
        GameObject _go  = GameObject.Instantiate(obj);
        _go.transform.position = pos;
        // Without hasCollider the shelf's BoxCollider is destroyed, leaving only the visual.
        if(!hasCollider){
            UnityEngine.GameObject.Destroy(_go.GetComponent<BoxCollider>());
        }        
    }

    public void RocketEffect(Transform trans, Action callback = null){
        GameObject obj = Resources.Load<GameObject>("Effect/Game_rocket");
        GameObject _go  = GameObject.Instantiate(obj);
        Rocket _rocket = _go.GetComponent<Rocket>();
        _rocket.SetTarget(trans, callback);
        // The rocket starts 30 units ahead of the target and 0.8 up, then turns to face the
        // target's point at that same height.
        _go.transform.position = trans.position + new Vector3(0, 0.8f, 30f);
        _go.transform.LookAt(trans.position + new Vector3(0, 0.8f, 0));
    }

    public void DizzinessEffect(HeroController controller, bool isReverse = false){
        GameObject obj = Resources.Load<GameObject>("Effect/Game_dizziness");
        GameObject _go  = GameObject.Instantiate(obj);
        _go.transform.position = controller.transform.position + new Vector3(0, 1.5f, 0);
        // Parented so the effect follows the target. The reverse flag is set only on request, but
        // the DelayDestroy callback clears it in every case.
        _go.transform.SetParent(controller.transform);
        if(isReverse)
        {
            controller.IsReverse = true;
        }
        _go.GetComponent<DelayDestroy>().AddCallback(()=>{
            controller.IsReverse = false;
        });
    }

    public void LightingEffect(HeroController controller){
        GameObject obj = Resources.Load<GameObject>("Effect/Game_lighting");
        GameObject _go  = GameObject.Instantiate(obj);
        _go.transform.position = controller.transform.position + new Vector3(0, 2.5f, 0);
        _go.transform.SetParent(controller.transform);

        // The hit effect and LightingHit run from the warning effect's DelayDestroy callback, so
        // the strike lands where the target is when that delay ends.
        _go.GetComponent<DelayDestroy>().AddCallback(()=>{

            GameObject obj2 = Resources.Load<GameObject>("Effect/Game_lightingHit");
            GameObject _go2  = GameObject.Instantiate(obj2);
            _go2.transform.position = controller.transform.position;
            _go2.transform.SetParent(controller.transform);
            controller.LightingHit();
        });

    }
}
