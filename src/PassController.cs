/*
 * Runs the level-based mode. GameBuild reads the current level, has PassGenerator build it and
 * derives the map length and boss id; ReadyGo shows the task view, then starts the hero directly
 * or through the team relay in hard mode. GameUpdate scores distance and, past the map end, spawns
 * the boss in game mode 1 or wins. Victory grants one to three stars, pays coins and shows queued
 * rewards one after another. GameDie offers a revive unless the relay reports everyone down, and
 * End settles a failed run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;


public class PassController : GameController {
	private static PassController instance;

	public static PassController Instance {
		get{
			if (instance == null) {
				instance = new PassController();
			}
			return instance;
		}
	}

    /// <summary>
    /// 当或关卡
    /// </summary>
    private Level curLevel;

    /// <summary>
    /// 关卡长度
    /// </summary>
    private int mapLength;

    /// <summary>
    /// BossID
    /// </summary>
    private int bossID;

    /// <summary>
    /// 游戏模式
    /// </summary>
	private int gameMode;
	
	/// <summary>
	/// One for passing plus one each for reachScoreGoal and reachKillGoal.
	/// </summary>
	private int star;
	
	private bool reachScoreGoal;
	private bool reachKillGoal;

	private bool bossShow;

	private int heroPosZ;
    
    private DataLevel dataLevel;

    /// <summary>
    /// Holds "title&amp;coins" entries; PopReward fills it and CheckReward drains it one dialog at
    /// a time.
    /// </summary>
    private Queue<string> rewardQueue = new Queue<string>();

    /// <summary>
    /// 构建场景
    /// </summary>
    public override void GameBuild()
    {
        dataLevel = DataLevel.Current;
        levelID = GameAttribute.CurLevelID;
        if (GameAttribute.gameType == GameAttribute.GameType.HARD)
        {
			// 设置竞技模式默认英雄组
			TeamRelay.SetDefaultTeam();
            // Example: CurLevelID 3 sets hard level 13, while levelID stays 3 and analytics use
            // "jlevel3".
            GameAttribute.SetHardLevel(GameAttribute.CurLevelID + 10);
            Umeng.Analytics.Event("level_hard_mode");
            Umeng.GA.StartLevel("jlevel" + levelID);
        }
        else
        {
            Umeng.Analytics.Event("level_mode");
            Umeng.GA.StartLevel("level" + levelID);
        }
        curLevel = dataLevel.GetLevel(levelID);
        gameMode = curLevel.gameMode;
        Debug.Log("gameType:" + GameAttribute.gameType);
        string mapInfoStr = PassGenerator.Instance.Build(curLevel);
        string[] mapInfo = mapInfoStr.Split('&');

		// Build returns "count&bossId", and the first field times 10 is the length: "30&5" gives
		// mapLength 300 and boss 5.
		mapLength = int.Parse(mapInfo[0]) * 10;
		bossID = int.Parse(mapInfo[1]);
		reachScoreGoal = reachKillGoal = isEnd = bossShow = false;

		// Only levels without a boss get env_190 placed at the map end.
		if(gameMode != 1){
			GameObject goalObj = ObjectPool.GetSpeObj("env_190");
			goalObj.transform.position = new Vector3(0, 0, mapLength);
		}
    }

    /// <summary>
    /// 准备开始
    /// </summary>
    public override void ReadyGo()
    {
        GameCamera.Instance.SetGameLens();
        // ReadyGoRun is the task view's callback, so the hero does not start until that view calls
        // it.
        ViewLevelTask.Open(true, ReadyGoRun);        
    }

    private void ReadyGoRun()
    {
        if(GameAttribute.gameType == GameAttribute.GameType.HARD)
        {
			TeamRelay.Reset();
			// In hard mode the relay is reset and ViewTeamRelay later calls GoRun, which uses
			// TeamRelay.HeroRelay in place of HeroAgent.ReadyGo.
			ViewTeamRelay.Open(GoRun);
        }
        else{
			HeroAgent.ReadyGo();
			ShowGo();
        }
    }

	private void GoRun()
	{
        TeamRelay.HeroRelay();
        ShowGo();
	}

    public override void GameReStart()
	{
		reachScoreGoal = reachKillGoal = isEnd = bossShow = false;
		
		
		base.GameReStart();
		PassGenerator.Instance.ReStart();
    }

    public override void GameQuit()
    {
        PassGenerator.Instance.Stop();
			
		base.GameQuit();
		//关闭视图
        ViewGame.Close();
        //显示菜单页面
        
		if(levelID<4){
		    Environment.Instance.SwichToMenu();
    		ViewHome.Open();
		}else{
			ViewMap.Open();
			Environment.Instance.SkyHide();
		}
    }

    /// <summary>
    /// 游戏更新
    /// </summary>
    public override void GameUpdate(float posZ)
    {
        if (isEnd) return;
        heroPosZ = (int)posZ;
        // Each new whole unit refreshes progress as posZ/mapLength; for example, 150 of 300 shows
        // 0.5.
        if (heroPosZ > prePosZ) {
            prePosZ = heroPosZ;
            //刷新跑进度条
            ViewGame.UpdateRunBar(posZ / mapLength);

            if (posZ > mapLength) {
                // In boss mode the boss spawns once. Otherwise Victory sets isEnd, and the early
                // return stops later updates.
                if(gameMode == 1){
                    if(!bossShow){
                        bossShow = true;
                        ObjectPool.GetSpeObj("monster_" + bossID);
                    }
                }else{
                    //无boss直接战剩
                    Victory();
                }
            }
			
			// Distance score stops once the boss is out, so the boss phase adds only kill points.
			if(!bossShow){
				//行进20米加1分
				ScoreAdd(GameAttribute.disScoreRate);
				ViewGame.UpdateGoalScore((int)score + "/" + curLevel.goal[1]);
			}

			if(reachScoreGoal) return;

			if(score >= curLevel.goal[1]){
				reachScoreGoal = true;
				ViewGame.ReachGoalScore();
			}
        }
    }

	public override int KillCountAdd()
	{
		killCount++;
		ViewGame.UpdateGoalKill(killCount + "/" + curLevel.goal[2]);

		// The flag latches, so ReachGoalKill fires once while the counter text keeps updating.
		if(!reachKillGoal && killCount>=curLevel.goal[2]){
			reachKillGoal = true;
			ViewGame.ReachGoalKill();
		}

        return ScoreAdd(100*GameAttribute.monsterScoreRate) + MonsterScoreExtra(monsterScoreExtra);
    }

	public override void BossDie(){
		bossKillCount++;

		//如果积分目标已达成
		if(score >= curLevel.goal[1]){
			reachScoreGoal = true;
			ViewGame.ReachGoalScore();
		}

		if(gameMode == 1){
			Victory();
		}
	}

	public override void Victory(){
		HeroAgent.ForceDown();
		isEnd = true;
		
		//判定星级
		star = 1;
		if(reachScoreGoal) star++;
		if(reachKillGoal) star++;
		//保存记录
		if(star>curLevel.star){
			dataLevel.UpdateLevelStar(curLevel.id, star);
			ViewMap.UpdateStar(curLevel.id, star);
		}	

        // Bonus rates apply here: 200 coins with coinplusRate 0.5 pay 300, and the score is scaled
        // by endScoreRate before display.
        coin = (int)(coin * (1 + coinplusRate));
        score *= (1 + endScoreRate);
		Player.ModifyCoin(coin);
                
		int[] archiveInfo = new int[] { 1, (int)score, killCount };
		//UI界面
		ViewResult.OpenVictory(star, (int)score, coin, archiveInfo, curLevel, HeroAgent.PlusScoreRate);
		CoroutineRunner.StartCoroutineRunner(PopReward());

		DataTask.LevelPass();

        //关卡推进
        Debug.Log("levelID:" + levelID + "  TargetLevID:" + dataLevel.TargetLevID);
        // The level only advances when the target level itself was cleared.
        if(levelID == dataLevel.TargetLevID){
            bool isNew = dataLevel.LevelForward();
            if(isNew)
                ViewMap.SetCanForward();
        }

		if (GameAttribute.gameType == GameAttribute.GameType.HARD)
            Umeng.GA.FinishLevel("jlevel" + levelID);
        else
            Umeng.GA.FinishLevel("level" + levelID);
	}

    public override bool GameDie()
    {
        bool isAllDead;
        // PASS games always offer a revive. Other types ask TeamRelay.HeroRelay, and a true result
        // returns false with no dialog.
        if(GameAttribute.gameType == GameAttribute.GameType.PASS){
            isAllDead = false;
        }else{
            isAllDead = TeamRelay.HeroRelay();
        }
        if (!isAllDead)
        {
            // Clamped at 0, so a hero past the goal reads 0 meters.
            int dis = Mathf.Max(0, mapLength - heroPosZ);
            var value = "好可惜!还差" + dis + "米达到终点！\n是否复活？";
            ViewGame.ShowReviveDialog(value);
            return true;
        }
        return false;
    }

	IEnumerator PopReward(){
		// The base reward is always queued, plus one per reached goal; CheckReward then shows
		// them.
		yield return new WaitForSeconds(2);
        rewardQueue.Clear();
        rewardQueue.Enqueue("过关奖励&" + curLevel.reward[0]);
        if (reachScoreGoal){
            rewardQueue.Enqueue("达成积分奖励&" + curLevel.reward[1]);
        }
        if (reachKillGoal){
            rewardQueue.Enqueue("达成击杀奖励&" + curLevel.reward[2]);
        }
		CheckReward();
	}
    
    private void CheckReward(){
        // CheckReward is passed to ViewAward as its callback, and coins are added as each dialog
        // opens. Once the queue is empty and NetTimeUtil.isJuneDay holds in hard mode, rand 0–4
        // gives 3 candies, 5–19 gives 2, 20–49 gives 1 and 50 or above gives none.
        if(rewardQueue.Count>0){
            string[] temp = rewardQueue.Dequeue().Split('&');
    		int addCoin = int.Parse(temp[1]);
            ViewAward.Open(temp[0], addCoin, CheckReward);
            Player.ModifyCoin(addCoin);
        }else if(NetTimeUtil.isJuneDay && GameAttribute.gameType == GameAttribute.GameType.HARD)
        {
            int rand = UnityEngine.Random.Range(0, 100);
            if(rand<=49)
            {
                if(rand<=4)
                {
                    DataJuneDay.CheckCandyTask(3);
                    Prop[] props = {new Prop(10015, "糖果", 3)};
                    ViewAward.Open("额外获得", props, null);
                }
                else if(rand<=19)
                {
                    DataJuneDay.CheckCandyTask(2);
                    Prop[] props = {new Prop(10015, "糖果", 2)};
                    ViewAward.Open("额外获得", props, null);
                }
                else{
                    DataJuneDay.CheckCandyTask(1);
                    Prop[] props = {new Prop(10015, "糖果", 1)};
                    ViewAward.Open("额外获得", props, null);    
                }
            } 
        }
    }

    public override void End()
    {
        isEnd = true;

        // 设置猫无效
        HeroAgent.SetEnable(false);

        // A failed run still pays the boosted coins, but the score gets no endScoreRate bonus.
        coin = (int)(coin * (1 + coinplusRate));
        Player.ModifyCoin(coin);

        ViewResult.OpenFail((int)score, coin, HeroAgent.PlusScoreRate);

		ViewRedPaper.OpenGameFail();

        if (GameAttribute.gameType == GameAttribute.GameType.HARD)
        {
            Umeng.GA.FailLevel("jlevel" + levelID);
        }
        else
        {
            Umeng.GA.FailLevel("level" + levelID);
        }
    }
}
