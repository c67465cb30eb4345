/*
 * A Unity singleton that survives scene loads, drives the engine's session steps (init, host list,
 * login, room join, ready, start, game over) and trades small JSON events with the opposing peer.
 * Outgoing events are JsonData objects with an integer "type" sent through SendEvent; incoming
 * ones reach ReceiveMsg, which switches on the same numbers to update p2 or the PVP scene. p1
 * holds this side's state and p2 the peer's, and GameStart, GameOver and the pause handling read
 * both. HTTP helpers fetch bag contents, rank lists and race data, parse the JSON replies inside
 * callbacks and pass results on through caller-supplied actions.
 */
using LitJson;
using TallaRen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

public class TallaRenMgr : MonoBehaviour
{
	[Serializable]
	public class Player1Info
	{
		public int userId;

		public string token;

		public string nickName;

		public string avatar;

		public int loginType;

		public bool isEnterRoom;

		public bool isReady;

		public bool isPause;

		public int score;

		public int killcount;

		public int coin;

		/// <summary>
		/// Clears only the room, ready and score state; userId, token, nickname, coin and isPause
		/// survive, so login data carries over between matches.
		/// </summary>
		public void Reset()
		{
			this.isEnterRoom = (this.isReady = false);
			this.score = (this.killcount = 0);
		}
	}

	/// <summary>
	/// ResetState swaps in a fresh object instead of clearing fields one by one.
	/// </summary>
	[Serializable]
	public class Player2Info
	{
		public int userId;

		public int heroId;

		public string nickName;

		public string avatar;

		public bool isRobot;

		public bool isEvolve;

		public bool isEnterRoom;

		public bool isReady;

		public bool isDie;

		public bool isLoaded;

		public bool isPause;

		public int score;

		public int killcount;

		public int coin;
	}

	public enum ExpectedState
	{
		Connected,
		None,
		DisConnected
	}

	public delegate void ImgCallback(ref Sprite sprite);

	public enum GameAction
	{
		Ready,
		CancelReady,
		GameStart,
		GameFinished
	}

	public enum PeerAction
	{
		Ready,
		CancelReady
	}

	public enum ResponseType
	{
		Success
	}

	/// <summary>
	/// Filled by GetMatchList from the first race in the reply; raceFieldId feeds JoinRoom in RACE
	/// mode, raceID feeds the race HTTP calls, and status is set by GetPointTimeStatus.
	/// </summary>
	[Serializable]
	public class RaceData
	{
		[Serializable]
		public class RaceSchedule
		{
			public string beginTime;

			public string finishTime;
		}

		[Serializable]
		public class RaceReward
		{
			public int elementID;

			public string elementName;

			public int count;
		}

		public string startTime;

		public string endTime;

		public int raceFieldId;

		public int raceID;

		public int raceType;

		public int status;

		public List<RaceReward> raceRewards = new List<RaceReward>();

		public RaceSchedule raceSchedule = new RaceSchedule();
	}

	/// <summary>
	/// One leaderboard row; both rank sources map their differing JSON keys into these four fields.
	/// </summary>
	public struct RankItem
	{
		public int Rank;

		public string Location;

		public string UserName;

		public int Value;
	}

	public const int GAMEID = 0;

	public const string APPKEY = "YOUR_APP_KEY";

	public const int VERSION = 1;

	/// <summary>
	/// Room field ids chosen by JoinRoom for FREE and SPORT; RACE takes its field id from raceData
	/// instead.
	/// </summary>
	public const int fieldId_Free = 1000000026;

	public const int fieldId_Sport = 2004;

	public PVPTYPE pvpType;

	/// <summary>
	/// When false, Login first loads userId and token from saved data; when true, p1 must already
	/// hold them.
	/// </summary>
	public bool isMiguPlatform;

	public TallaRenMgr.Player1Info p1 = new TallaRenMgr.Player1Info();

	public TallaRenMgr.Player2Info p2 = new TallaRenMgr.Player2Info();

	/// <summary>
	/// GameStart asks the engine to start only while this is set.
	/// </summary>
	public bool isHost;

	/// <summary>
	/// Set by OnStartCallback, cleared by ResetState and BackHomePage; gates the pause timeout and
	/// the handling of the peer's death.
	/// </summary>
	public bool isPlaying;

	/// <summary>
	/// Set by the pause watcher thread; checked on resume to send the player home.
	/// </summary>
	public bool istimedOut;

	// Counts pause changes, so a timeout thread acts only while its own pause lasts.
	private int pauseCount;

	/// <summary>
	/// Chooses Update's retry: Login when set, a full engine re-init when clear.
	/// </summary>
	public bool isGetHost;

	public int roundId;

	/// <summary>
	/// Update retries only while this is Connected; Disconnect sets it.
	/// </summary>
	public TallaRenMgr.ExpectedState expectedState;

	/// <summary>
	/// Seconds collected toward Update's five-second retry.
	/// </summary>
	private float timer;

	/// <summary>
	/// Passed with GAMEID to getHostList.
	/// </summary>
	private string channel = "Migu";

	private string platform = "alpha";

	private bool isNoReachable;

	/// <summary>
	/// Stored by JoinRoom and invoked by MatchFinishCallback after the hero event is sent.
	/// </summary>
	private Action matchFinishCallback;

	private TallaRenEngine tallaRenEngine = new TallaRenEngine();

	/// <summary>
	/// Registered as the engine's only response handler in MatVSEngineInit.
	/// </summary>
	private TallaRenResponseInner tallaRenResponseInner = new TallaRenResponseInner();

	/// <summary>
	/// Cleared by GetRankList and refilled asynchronously; it is complete only once that call's
	/// callback runs.
	/// </summary>
	public List<TallaRenMgr.RankItem> rankItemList = new List<TallaRenMgr.RankItem>();

	public TallaRenMgr.RaceData raceData;

	/// <summary>
	/// Set in Awake; if several instances wake, the last one wins.
	/// </summary>
	public static TallaRenMgr instance
	{
		get;
		private set;
	}

	public void ReceiveQZBInfo(string str)
	{
	}

	/// <summary>
	/// Returns at once; the callback runs later from the coroutine, and never if the download
	/// fails.
	/// </summary>
	public void SetSprite(string url, TallaRenMgr.ImgCallback callback)
	{
		base.StartCoroutine(this.LoadImage(url, callback));
	}

	/// <summary>
	/// Waits for the request, then builds a sprite covering the whole texture with its pivot at the
	/// bottom-left (Vector2.zero); on error the caller hears nothing.
	/// </summary>
	private IEnumerator LoadImage(string url, TallaRenMgr.ImgCallback callback)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				Texture2D texture2d = www.texture;
				Sprite sprite = Sprite.Create(texture2d, new Rect(0f, 0f, texture2d.width, texture2d.height), Vector2.zero);
				if (callback != null)
				{
					callback(ref sprite);
				}
			}
		}
	}

	/// <summary>
	/// p2 gets a new object, so anything still holding the old p2 reference keeps its stale values.
	/// </summary>
	public void ResetState()
	{
		this.p1.Reset();
		this.p2 = new TallaRenMgr.Player2Info();
		this.isHost = false;
		this.isPlaying = false;
		this.istimedOut = false;
	}

	/// <summary>
	/// Registers the singleton, starts engine init and the delayed host fetch, and keeps this
	/// object across scene loads.
	/// </summary>
	private void Awake()
	{
		TallaRenMgr.instance = this;
		this.MatVSEngineInit();
		DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// While online and Connected is expected, retries every 5 seconds: Login if hosts were
	/// fetched, otherwise init again. The timer only grows while both conditions hold and is not
	/// reset when they lapse, so e.g. 3 s online, then offline, then 2 s online again triggers the
	/// retry.
	/// </summary>
	private void Update()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable && this.expectedState == TallaRenMgr.ExpectedState.Connected)
		{
			this.timer += Time.deltaTime;
			if (this.timer >= 5f)
			{
				if (this.isGetHost)
				{
					this.Login();
				}
				else
				{
					this.MatVSEngineInit();
				}
				this.timer = 0f;
			}
		}
	}

	/// <summary>
	/// Shows the disconnect dialog and quits after 3 seconds even if the dialog is never dismissed.
	/// </summary>
	public void NoReachable()
	{
		base.StartCoroutine(this.delayApplicationQuit(3f));
		this.isNoReachable = true;
	}

	/// <summary>
	/// Dismissing the dialog quits at once; otherwise the wait still ends in a quit.
	/// </summary>
	private IEnumerator delayApplicationQuit(float delay)
	{
		ViewMsg.Open("与服务器断开连接,请重新启动游戏", delegate
		{
			Application.Quit();
		}, "提示");
		yield return new WaitForSeconds(delay);
		Application.Quit();
	}

	/// <summary>
	/// Inits the engine with the inner response handler, reads the launch intent, then fetches the
	/// host list after 2 seconds. A nonzero return code is only logged; the later steps still run.
	/// </summary>
	private void MatVSEngineInit()
	{
		Loom.QueueOnMainThread(delegate
		{
		});
		TallaRenMgr.Log("Init...");
		if (this.tallaRenEngine.init(new TallaRenResponse[]
		{
			this.tallaRenResponseInner
		}) != 0)
		{
			Debug.LogError("tallaRenEngine.init is error");
		}
		this.tallaRenEngine.getLaunchIntent();
		base.StartCoroutine(this.DelayGetHostList());
	}

	/// <summary>
	/// Waits 2 seconds after init before requesting hosts for GAMEID, channel and platform.
	/// </summary>
	private IEnumerator DelayGetHostList()
	{
		yield return new WaitForSeconds(2f);
		TallaRenMgr.Log("GetHostList");
		if (this.tallaRenEngine.getHostList(GAMEID, this.channel, this.platform) != 0)
		{
			Debug.LogError("tallaRenEngine.getHostList is error");
		}
	}

	public void RegisterUser()
	{
		TallaRenMgr.Log("RegisterUser");
		if (this.tallaRenEngine.registerUser() != 0)
		{
			Debug.LogError("tallaRenEngine.registerUser is error");
		}
	}

	/// <summary>
	/// Without saved data the defaults are user id 0 and an empty token, which are sent as they
	/// are; a nonzero engine return is only logged.
	/// </summary>
	public void Login()
	{
		TallaRenMgr.Log("Login");
		if (!this.isMiguPlatform)
		{
			this.p1.userId = DataHelper.LoadInt("TallaRen_USERID", 0);
			this.p1.token = DataHelper.LoadString("TallaRen_TOKEN", string.Empty);
		}
		if (this.tallaRenEngine.login(GAMEID, VERSION, APPKEY, this.p1.userId, this.p1.token) != 0)
		{
			Debug.LogError("tallaRenEngine.login is error");
		}
	}

	/// <summary>
	/// The callback is stored, replacing any earlier one, even when already in a room, but then no
	/// join request is sent. fieldId stays 0 for a pvpType without a case; RACE needs raceData
	/// already set, as by GetMatchList.
	/// </summary>
	public void JoinRoom(Action onReadyCallback)
	{
		this.matchFinishCallback = onReadyCallback;
		if (!this.p1.isEnterRoom)
		{
			TallaRenMgr.Log("JoinRoom");
			int fieldId = 0;
			switch (this.pvpType)
			{
			case PVPTYPE.FREE:
				fieldId = fieldId_Free;
				break;
			case PVPTYPE.SPORT:
				fieldId = fieldId_Sport;
				break;
			case PVPTYPE.RACE:
				fieldId = this.raceData.raceFieldId;
				break;
			}
			if (this.tallaRenEngine.joinRoom("RandomRoom", fieldId, 0, string.Empty) != 0)
			{
				Debug.LogError("tallaRenEngine.joinRoom is error");
			}
		}
	}

	public void LeaveRoom()
	{
		TallaRenMgr.Log("LeaveRoom");
		if (this.tallaRenEngine.leaveRoom(string.Empty) != 0)
		{
			Debug.LogError("tallaRenEngine.leaveRoom is error");
		}
	}

	/// <summary>
	/// Sends a type 5 event with this player's hero id and an evolve flag, then runs the callback
	/// stored by JoinRoom. Example: a hero at level 24 sends evolve 0, at level 25 it sends 1; the
	/// peer's ReceiveMsg case 5 stores both in its p2.
	/// </summary>
	public void MatchFinishCallback()
	{
		HeroInfo hero = DataHero.GetHero(HeroAgent.ID);
		JsonData jsonData = new JsonData();
		jsonData["type"] = 5;
		jsonData["heroId"] = HeroAgent.ID;
		int value;
		if (hero.level < 25)
		{
			value = 0;
		}
		else
		{
			value = 1;
		}
		jsonData["evolve"] = value;
		string msg = jsonData.ToJson();
		TallaRenMgr.instance.SendEvent(msg);
		if (this.matchFinishCallback != null)
		{
			this.matchFinishCallback.Invoke();
		}
	}

	/// <summary>
	/// Guarded by p1.isReady so a repeated call sends nothing; isReady itself is not changed here.
	/// </summary>
	public void GameReady()
	{
		if (!this.p1.isReady)
		{
			TallaRenMgr.Log("GameReady");
			if (this.tallaRenEngine.gameReady() != 0)
			{
				Debug.LogError("tallaRenEngine.gameReady is error");
			}
		}
	}

	/// <summary>
	/// Mirrors GameReady: sends only while p1.isReady is set, and leaves the flag alone.
	/// </summary>
	public void CancelReady()
	{
		if (this.p1.isReady)
		{
			TallaRenMgr.Log("CancelReady");
			if (this.tallaRenEngine.gameCancelReady() != 0)
			{
				Debug.LogError("tallaRenEngine.gameCancelReady is error");
			}
		}
	}

	/// <summary>
	/// All six conditions must hold: both players in the room and ready, this side the host, and no
	/// game running.
	/// </summary>
	public void GameStart()
	{
		if (this.p1.isEnterRoom && this.p1.isReady && this.p2.isEnterRoom && this.p2.isReady && this.isHost && !this.isPlaying)
		{
			TallaRenMgr.Log("GameStart");
			if (this.tallaRenEngine.gameStart() != 0)
			{
				Debug.LogError("tallaRenEngine.gameStart is error");
			}
		}
	}

	/// <summary>
	/// Marks the match as running and keeps the app running while unfocused.
	/// </summary>
	public void OnStartCallback()
	{
		this.isPlaying = true;
		Application.runInBackground = true;
	}

	/// <summary>
	/// Reports one score record per player. scoreA, scoreB and scoreC are 1 when that player's
	/// score is higher, lower or equal, else 0; extend carries score, killcount and coin. Example:
	/// p1 12 and p2 9 give p1 A=1 B=0 C=0 and p2 A=0 B=1 C=0; at 9 vs 9 both get only C=1.
	/// </summary>
	public void GameOver()
	{
		TallaRenMgr.Log("GameOver");
		MsGameScore msGameScore = new MsGameScore();
		msGameScore.userID = this.p1.userId;
		msGameScore.scoreA = ((this.p1.score <= this.p2.score) ? 0 : 1);
		msGameScore.scoreB = ((this.p1.score >= this.p2.score) ? 0 : 1);
		msGameScore.scoreC = ((this.p1.score != this.p2.score) ? 0 : 1);
		msGameScore.extend_num = 3;
		msGameScore.extend = new int[msGameScore.extend_num];
		msGameScore.extend[0] = this.p1.score;
		msGameScore.extend[1] = this.p1.killcount;
		msGameScore.extend[2] = this.p1.coin;
		if (this.tallaRenEngine.gameOver(msGameScore) != 0)
		{
			Debug.LogError("tallaRenEngine.gameOver(s1) is error");
		}
		MsGameScore msGameScore2 = new MsGameScore();
		msGameScore2.userID = this.p2.userId;
		msGameScore2.scoreA = ((this.p2.score <= this.p1.score) ? 0 : 1);
		msGameScore2.scoreB = ((this.p2.score >= this.p1.score) ? 0 : 1);
		msGameScore2.scoreC = ((this.p1.score != this.p2.score) ? 0 : 1);
		msGameScore2.extend_num = 3;
		msGameScore2.extend = new int[msGameScore2.extend_num];
		msGameScore2.extend[0] = this.p2.score;
		msGameScore2.extend[1] = this.p2.killcount;
		msGameScore2.extend[2] = this.p2.coin;
		if (this.tallaRenEngine.gameOver(msGameScore2) != 0)
		{
			Debug.LogError("tallaRenEngine.gameOver(s2) is error");
		}
		// In race mode, also reports points for raceData.raceID and roundId; the reply is only
		// logged.
		if (this.pvpType == PVPTYPE.RACE)
		{
			TallaRenHttp.ReportPoints(this, this.p1.userId, GAMEID, this.raceData.raceID, this.roundId, delegate(string response, string errorResponse)
			{
				Debug.LogError("请求成功：" + response + "请求失败：" + errorResponse);
			});
		}
	}

	/// <summary>
	/// Every outgoing peer message passes through here; the length sent is the string's character
	/// count.
	/// </summary>
	public void SendEvent(string msg)
	{
		TallaRenMgr.Log("SendEvent=>" + msg);
		this.tallaRenEngine.sendEvent(0, 0, new int[0], msg.Length, msg);
	}

	/// <summary>
	/// Type 2; the peer's ReceiveMsg marks its p2 as dead.
	/// </summary>
	public void SendDieEvent()
	{
		JsonData jsonData = new JsonData();
		jsonData["type"] = 2;
		string text = jsonData.ToJson();
		Debug.LogError("send json: " + text);
		this.SendEvent(text);
	}

	/// <summary>
	/// Type 6 carries the operation's integer value; the peer hands the whole message to its
	/// TallaRenControlPlayer.
	/// </summary>
	public void SendOperation(Operation operation)
	{
		JsonData jsonData = new JsonData();
		jsonData["type"] = 6;
		jsonData["operation"] = (int)operation;
		string msg = jsonData.ToJson();
		this.SendEvent(msg);
	}

	/// <summary>
	/// Type 10; the peer clears its p2.isEnterRoom and shows a notice. This does not leave the room
	/// itself.
	/// </summary>
	public void SendLeaveRoomEvent()
	{
		JsonData jsonData = new JsonData();
		jsonData["type"] = 10;
		string text = jsonData.ToJson();
		Debug.LogError("send json: " + text);
		this.SendEvent(text);
	}

	/// <summary>
	/// Switches on the integer type; types without a case are ignored. Values are read through
	/// ToString and parsed, so int.Parse or float.Parse throws on a value that is not a number.
	/// </summary>
	public void ReceiveMsg(string msg)
	{
		TallaRenMgr.Log("<<Rece>> " + msg);
		JsonData jsonData = JsonMapper.ToObject(msg);
		int type = int.Parse(jsonData["type"].ToString());
		switch (type)
		{
		// Keys match SendScoreEvent; the score view is refreshed only while PVPController reports
		// isEnd.
		case 1:
			this.p2.score = int.Parse(jsonData["grade"].ToString());
			this.p2.killcount = int.Parse(jsonData["killcount"].ToString());
			this.p2.coin = int.Parse(jsonData["coin"].ToString());
			if (PVPController.Instance.isEnd)
			{
				ViewGame.UpdatePVPScore(TallaRenMgr.instance.p1.score, TallaRenMgr.instance.p2.score);
			}
			break;
		// isDie is always recorded, but the death is played out only during a match once the peer
		// has reported loading with type 4.
		case 2:
			this.p2.isDie = true;
			if (this.isPlaying && this.p2.isLoaded)
			{
				if (PVPController.Instance.controlPlayer != null)
				{
					PVPController.Instance.controlPlayer.Die();
				}
				if (ViewPVPMatch.pvpAI != null)
				{
					ViewPVPMatch.pvpAI.P2Die();
				}
			}
			break;
		case 3:
			PVPClassicGenerator.Instance.GetObsIdList(msg);
			break;
		case 4:
			this.p2.isLoaded = true;
			break;
		case 5:
			this.p2.heroId = int.Parse(jsonData["heroId"].ToString());
			this.p2.isEvolve = (int.Parse(jsonData["evolve"].ToString()) != 0);
			break;
		case 6:
			if (PVPController.Instance.controlPlayer is TallaRenControlPlayer)
			{
				TallaRenControlPlayer tallaRenControlPlayer = PVPController.Instance.controlPlayer as TallaRenControlPlayer;
				tallaRenControlPlayer.GetOperationMsg(msg);
			}
			break;
		// Status 1 means paused. When the peer resumes during play, this side sends its position
		// as type 8, and the controller follows the peer's pause state unless the player is
		// mid-evolve.
		case 7:
			this.p2.isPause = (int.Parse(jsonData["status"].ToString()) == 1);
			if (!this.p2.isPause && this.isPlaying)
			{
				this.SendPositionEvent();
			}
			if (PVPController.Instance.controlPlayer != null && !PVPController.Instance.controlPlayer.isEvolveing)
			{
				PVPController.Instance.controlPlayer.controller.SetEnable(!TallaRenMgr.instance.p2.isPause);
			}
			break;
		// Places the control player at the coordinates sent by the peer's SendPositionEvent.
		case 8:
			PVPController.Instance.controlPlayer.gameObject.transform.position = new Vector3(float.Parse(jsonData["x"].ToString()), float.Parse(jsonData["y"].ToString()), float.Parse(jsonData["z"].ToString()));
			break;
		case 9:
		{
			// The id is read under the key skiilId exactly, so a sender must use that spelling.
			int skillId = int.Parse(jsonData["skiilId"].ToString());
			PVPController.Instance.ActiviteSkillByP2(skillId);
			break;
		}
		case 10:
			this.p2.isEnterRoom = false;
			ViewMsg.Open("对方离开了房间", "提示");
			break;
		}
	}

	/// <summary>
	/// Sent when the peer resumes from pause, so its case 8 can move the control player to this
	/// position.
	/// </summary>
	private void SendPositionEvent()
	{
		JsonData jsonData = new JsonData();
		jsonData["type"] = 8;
		jsonData["x"] = PVPController.Instance.controlPlayer.gameObject.transform.position.x;
		jsonData["y"] = PVPController.Instance.controlPlayer.gameObject.transform.position.y;
		jsonData["z"] = PVPController.Instance.controlPlayer.gameObject.transform.position.z;
		string msg = jsonData.ToJson();
		this.SendEvent(msg);
	}

	/// <summary>
	/// Stores the values in p1 first, so GameOver reports what was last sent; the key grade carries
	/// the score.
	/// </summary>
	public void SendScoreEvent(int score, int killcount, int coin)
	{
		this.p1.score = score;
		this.p1.killcount = killcount;
		this.p1.coin = coin;
		JsonData jsonData = new JsonData();
		jsonData["type"] = 1;
		jsonData["grade"] = score;
		jsonData["killcount"] = killcount;
		jsonData["coin"] = coin;
		string msg = jsonData.ToJson();
		this.SendEvent(msg);
	}

	public static void Log(string msg)
	{
		Debug.Log("TallaRenMgr:" + msg);
	}

	/// <summary>
	/// Logs the engine out when the application quits.
	/// </summary>
	private void OnApplicationQuit()
	{
		TallaRenMgr.Log("Engine Exit...");
		this.tallaRenEngine.logout();
	}

	/// <summary>
	/// Acts only in real PVP mode: sets expectedState to Connected so Update keeps retrying every 5
	/// seconds, tries a login now, and leaves the match.
	/// </summary>
	public void Disconnect()
	{
		if (ViewPVPMatch.pvpMode == PVPMode.RealPVP)
		{
			ViewMsg.Open("与服务器断开连接,正在尝试重连...", "提示");
			this.expectedState = TallaRenMgr.ExpectedState.Connected;
			this.Login();
			this.BackHomePage();
		}
	}

	/// <summary>
	/// Clears isPlaying first, then quits a running game, tears down the AI if present and closes
	/// the loading view.
	/// </summary>
	public void BackHomePage()
	{
		this.isPlaying = false;
		if (GameAttribute.InGame)
		{
			GameAttribute.curController.GameQuit();
		}
		if (ViewPVPMatch.pvpAI != null)
		{
			ViewPVPMatch.pvpAI.Destory();
		}
		ViewLoad.Close();
	}

	/// <summary>
	/// Each pause or resume bumps pauseCount under the lock and tells the peer with a type 7 event.
	/// During play, resuming after a timeout sends the player home, and pausing starts a 3-second
	/// watcher thread. Example: a pause makes pauseCount 4 and its thread captures 4; a resume and
	/// a new pause within 3 s bring it to 6, so the first thread does nothing and only the newest
	/// one can time out.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		lock (this)
		{
			this.p1.isPause = pause;
			this.pauseCount++;
		}
		JsonData jsonData = new JsonData();
		jsonData["type"] = 7;
		jsonData["status"] = ((!pause) ? 0 : 1);
		string msg = jsonData.ToJson();
		this.SendEvent(msg);
		if (this.isPlaying)
		{
			if (this.istimedOut && !pause)
			{
				ViewMsg.Open("连接超时！", "提示");
				this.BackHomePage();
			}
			else if (!this.istimedOut && pause)
			{
				int count = this.pauseCount;
				// After 3 s the thread sets istimedOut and leaves the room only if still paused
				// and pauseCount has not changed since.
				Thread thread = new Thread(() =>
				{
					Thread.Sleep(3000);
					lock (this)
					{
						if (this.p1.isPause && count == this.pauseCount)
						{
							this.istimedOut = true;
							this.LeaveRoom();
						}
					}
				});
				thread.Start();
			}
		}
	}

	/// <summary>
	/// Asynchronous: fetches the whole bag and calls back once for each product whose name matches,
	/// so no match means no callback and duplicates mean several calls.
	/// </summary>
	public void GetProductCount(string productName, UnityAction<int> callback)
	{
		TallaRenHttp.getMyBag(this, APPKEY, this.p1.userId, GAMEID, this.p1.token, delegate(string result, string error)
		{
			Debug.LogError(result);
			JsonData jsonData = JsonMapper.ToObject(result);
			JsonData data = jsonData["data"];
			JsonData products = data["products"];
			foreach (JsonData product in products)
			{
				if (product["productName"].ToString() == productName)
				{
					callback.Invoke(int.Parse(product["count"].ToString()));
				}
			}
		});
	}

	/// <summary>
	/// Same bag scan as GetProductCount, but hands back productID instead of count.
	/// </summary>
	public void GetProductId(string productName, Action<int> callback)
	{
		TallaRenHttp.getMyBag(this, APPKEY, this.p1.userId, GAMEID, this.p1.token, delegate(string result, string error)
		{
			Debug.LogError(result);
			JsonData jsonData = JsonMapper.ToObject(result);
			JsonData data = jsonData["data"];
			JsonData products = data["products"];
			foreach (JsonData product in products)
			{
				if (product["productName"].ToString() == productName)
				{
					callback.Invoke(int.Parse(product["productID"].ToString()));
				}
			}
		});
	}

	/// <summary>
	/// Looks up the product id by name first, then spends spendCount of it; the callback runs
	/// whatever the spend result. If no product name matches, nothing is spent and the callback
	/// never runs.
	/// </summary>
	public void SafeSpend(string productName, int spendCount, Action callback)
	{
		Product product = new Product();
		product.gameID = GAMEID;
		product.count = spendCount;
		this.GetProductId(productName, delegate(int id)
		{
			product.productID = id;
			TallaRenHttp.safeSpend(this, delegate(string result, string error)
			{
				callback.Invoke();
			}, APPKEY, this.p1.token, this.p1.userId, GAMEID, new Product[]
			{
				product
			}, 1);
		});
	}

	/// <summary>
	/// Clears the list at once, then fills it from the source for pvpType: named boards for FREE
	/// and SPORT, the race rank list for RACE. A pvpType without a case gets no callback.
	/// </summary>
	public void GetRankList(Action callback)
	{
		this.rankItemList.Clear();
		switch (this.pvpType)
		{
		case PVPTYPE.FREE:
			this.GetItemRank(callback, "PVP胜场榜");
			break;
		case PVPTYPE.SPORT:
			this.GetItemRank(callback, "dafault");
			break;
		case PVPTYPE.RACE:
			this.GetPointRaceRankList(callback);
			break;
		}
	}

	/// <summary>
	/// The reply's Message field goes through Base64ToString to get the inner JSON; position maps
	/// to Location and the URL-unescaped nickname to UserName.
	/// </summary>
	private void GetPointRaceRankList(Action callback)
	{
		TallaRenHttp.getPointRaceRankList(this, this.p1.userId, GAMEID, this.raceData.raceID, delegate(string response, string errorResponse)
		{
			Debug.LogError("请求成功：" + response + "\n请求失败：" + errorResponse);
			JsonData jsonData = JsonMapper.ToObject(response);
			string input = jsonData["Message"].ToString();
			string text = TallaRenHttp.Base64ToString(input);
			JsonData message = JsonMapper.ToObject(text);
			JsonData data = message["data"];
			JsonData rankList = data["rank_list"];
			foreach (JsonData entry in rankList)
			{
				TallaRenMgr.RankItem item = default(TallaRenMgr.RankItem);
				item.Rank = int.Parse(entry["rank"].ToString());
				item.Location = entry["position"].ToString();
				item.UserName = WWW.UnEscapeURL(entry["nickname"].ToString(), Encoding.GetEncoding("utf-8"));
				item.Value = int.Parse(entry["value"].ToString());
				this.rankItemList.Add(item);
			}
			// x.Rank - y.Rank sorts ascending, e.g. ranks 3, 1, 2 become 1, 2, 3.
			this.rankItemList.Sort((TallaRenMgr.RankItem x, TallaRenMgr.RankItem y) => x.Rank - y.Rank);
			callback.Invoke();
		});
	}

	/// <summary>
	/// Only the first board whose name equals rankName is read; if none matches, the list stays
	/// empty but the callback still runs.
	/// </summary>
	private void GetItemRank(Action callback, string rankName)
	{
		TallaRenHttp.getItemRank(this, delegate(string result, string error)
		{
			Debug.LogError(result);
			JsonData jsonData = JsonMapper.ToObject(result);
			JsonData data = jsonData["data"];
			JsonData ranks = data["ranks"];
			foreach (JsonData rank in ranks)
			{
				if (rank["name"].ToString() == rankName)
				{
					foreach (JsonData entry in rank["rankList"])
					{
						TallaRenMgr.RankItem item = default(TallaRenMgr.RankItem);
						item.Rank = int.Parse(entry["rank"].ToString());
						item.Location = entry["location"].ToString();
						item.UserName = WWW.UnEscapeURL(entry["userName"].ToString(), Encoding.GetEncoding("utf-8"));
						item.Value = int.Parse(entry["value"].ToString());
						this.rankItemList.Add(item);
					}
					break;
				}
			}
			this.rankItemList.Sort((TallaRenMgr.RankItem x, TallaRenMgr.RankItem y) => x.Rank - y.Rank);
			callback.Invoke();
		}, 1, GAMEID, this.p1.userId, this.p1.token, APPKEY);
	}

	/// <summary>
	/// Wraps the source and destination in one-element arrays, matching the counts of 1 passed to
	/// safeExchange; the callback runs whatever the result.
	/// </summary>
	public void Exchange(int srcId, int srcType, int srcCount, int destId, int destType, int destCount, Action callback)
	{
		Product[] src = new Product[]
		{
			new Product
			{
				gameID = GAMEID,
				type = srcType,
				productID = srcId,
				count = srcCount
			}
		};
		Product[] dest = new Product[]
		{
			new Product
			{
				gameID = GAMEID,
				type = destType,
				productID = destId,
				count = destCount
			}
		};
		TallaRenHttp.safeExchange(this, delegate(string result, string error)
		{
			Debug.LogError("result:" + result + " error:" + error);
			callback.Invoke();
		}, APPKEY, this.p1.token, this.p1.userId, GAMEID, src, 1, dest, 1);
	}

	/// <summary>
	/// Stores the race status; status 5 starts the award chain: GetAwardStatus, then GetAward if
	/// is_received is 0.
	/// </summary>
	private void GetPointTimeStatus()
	{
		TallaRenHttp.getPointTimeStatus(this, this.p1.userId, this.raceData.raceID, delegate(string response, string errorResponse)
		{
			Debug.LogError("请求成功：" + response + "请求失败：" + errorResponse);
			JsonData jsonData = JsonMapper.ToObject(response);
			string input = jsonData["Message"].ToString();
			string text = TallaRenHttp.Base64ToString(input);
			JsonData message = JsonMapper.ToObject(text);
			JsonData data = message["data"];
			int status = int.Parse(data["status"].ToString());
			this.raceData.status = status;
			if (status == 5)
			{
				this.GetAwardStatus();
			}
		});
	}

	private void GetAwardStatus()
	{
		TallaRenHttp.getAwardStatus(this, this.p1.userId, GAMEID, this.raceData.raceID, delegate(string response, string errorResponse)
		{
			Debug.LogError("请求成功：" + response + "请求失败：" + errorResponse);
			JsonData jsonData = JsonMapper.ToObject(response);
			string input = jsonData["Message"].ToString();
			string text = TallaRenHttp.Base64ToString(input);
			JsonData message = JsonMapper.ToObject(text);
			JsonData data = message["data"];
			int isReceived = int.Parse(data["is_received"].ToString());
			if (isReceived == 0)
			{
				this.GetAward();
			}
		});
	}

	/// <summary>
	/// Rewards are granted only when errno equals "200" as a string; AwardProp turns them into
	/// props and heroes.
	/// </summary>
	private void GetAward()
	{
		TallaRenHttp.getAward(this, this.p1.userId, GAMEID, this.raceData.raceID, delegate(string response, string errorResponse)
		{
			Debug.Log("请求成功：" + response + "请求失败：" + errorResponse);
			JsonData jsonData = JsonMapper.ToObject(response);
			string input = jsonData["Message"].ToString();
			string text = TallaRenHttp.Base64ToString(input);
			Debug.LogError(text);
			JsonData message = JsonMapper.ToObject(text);
			JsonData data = message["data"];
			string errno = data["errno"].ToString();
			if (errno == "200")
			{
				List<TallaRenMgr.RaceData.RaceReward> rewards = new List<TallaRenMgr.RaceData.RaceReward>();
				foreach (JsonData reward in data["reward"])
				{
					TallaRenMgr.RaceData.RaceReward raceReward = new TallaRenMgr.RaceData.RaceReward();
					raceReward.elementID = int.Parse(reward["elementID"].ToString());
					raceReward.elementName = reward["elementName"].ToString();
					raceReward.count = int.Parse(reward["count"].ToString());
					rewards.Add(raceReward);
				}
				this.AwardProp(rewards);
			}
		});
	}

	/// <summary>
	/// raceData is replaced before the request, so until the reply arrives it holds defaults such
	/// as raceFieldId 0. Only the first race and its first schedule entry are read, and the chain
	/// goes on to GetPointTimeStatus.
	/// </summary>
	public void GetMatchList()
	{
		this.raceData = new TallaRenMgr.RaceData();
		TallaRenHttp.getMatchList(this, GAMEID, delegate(string response, string errorResponse)
		{
			Debug.LogError("请求成功：" + response + "请求失败：" + errorResponse);
			JsonData jsonData = JsonMapper.ToObject(response);
			JsonData races = jsonData["data"];
			JsonData data = races[0];
			this.raceData.startTime = data["startTime"].ToString();
			this.raceData.endTime = data["endTime"].ToString();
			this.raceData.raceFieldId = int.Parse(data["raceFieldId"].ToString());
			this.raceData.raceID = int.Parse(data["raceID"].ToString());
			this.raceData.raceType = int.Parse(data["raceType"].ToString());
			JsonData raceRewards = data["raceRewards"];
			foreach (JsonData reward in raceRewards)
			{
				TallaRenMgr.RaceData.RaceReward raceReward = new TallaRenMgr.RaceData.RaceReward();
				raceReward.elementID = int.Parse(reward["elementID"].ToString());
				raceReward.elementName = reward["elementName"].ToString();
				raceReward.count = int.Parse(reward["count"].ToString());
				this.raceData.raceRewards.Add(raceReward);
			}
			JsonData raceSchedule = data["raceSchedule"];
			JsonData schedule = raceSchedule[0];
			this.raceData.raceSchedule.beginTime = schedule["beginTime"].ToString();
			this.raceData.raceSchedule.finishTime = schedule["finishTime"].ToString();
			this.GetPointTimeStatus();
		});
	}

	/// <summary>
	/// Maps each reward's elementName either to a prop with a fixed id or to a hero id from 1 to 4;
	/// names on neither list are dropped. Props are granted and heroes marked as owned before any
	/// view opens.
	/// </summary>
	public void AwardProp(List<TallaRenMgr.RaceData.RaceReward> raceRewards)
	{
		List<Prop> props = new List<Prop>();
		List<int> roleIds = new List<int>();
		for (int i = 0; i < raceRewards.Count; i++)
		{
			string elementName = raceRewards[i].elementName;
			switch (elementName)
			{
			case "金币":
				props.Add(new Prop(0, raceRewards[i].elementName, raceRewards[i].count));
				break;
			case "钻石":
				props.Add(new Prop(1, raceRewards[i].elementName, raceRewards[i].count));
				break;
			case "召唤机甲":
				props.Add(new Prop(204, raceRewards[i].elementName, raceRewards[i].count));
				break;
			case "大招":
				props.Add(new Prop(302, raceRewards[i].elementName, raceRewards[i].count));
				break;
			case "磁铁":
				props.Add(new Prop(203, raceRewards[i].elementName, raceRewards[i].count));
				break;
			case "血瓶":
				props.Add(new Prop(300, raceRewards[i].elementName, raceRewards[i].count));
				break;
			default:
				switch (elementName)
				{
				case "朱古丽":
					roleIds.Add(1);
					break;
				case "莱迪":
					roleIds.Add(2);
					break;
				case "寒峰":
					roleIds.Add(3);
					break;
				case "蓝波":
					roleIds.Add(4);
					break;
				}
				break;
			}
		}
		foreach (Prop prop in props)
		{
			DataProp.GetAeward(prop);
		}
		foreach (int roleID in roleIds)
		{
			DataHero.SetHeroOwn(roleID);
		}
		// If any hero was won, the role view names only the first hero id, e.g. ids [3, 1] open
		// Role3; otherwise the general award view lists the props.
		if (roleIds.Count > 0)
		{
			ViewAward.OpenRole("DDXZ.And.V1.Role" + roleIds[0], props.ToArray(), null);
		}
		else
		{
			Debug.LogError("AAA");
			ViewAward.Open("赛事奖励", props.ToArray(), null);
		}
	}
}
