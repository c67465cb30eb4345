/*
 * Exercises the TallaRen multiplayer manager by handing SDK callback JSON straight to
 * TallaRenResponseInner.callback, then checking player state, rank lists, race awards, the pause
 * timeout and image loading. Opponent messages go through Msg, which wraps a payload in a
 * busiMsgNotify from user P2. A hand-built shadow object stands in for the opponent's runner, so
 * moves can be seen on it. Each test ends with Clean, which detaches the shadow and resets the
 * manager before the next test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using TallaRen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlatformTests : GameTest
{
    /// <summary>
    /// User id the tests give the opponent; Shadow and several tests set p2.userId to it so that
    /// messages sent from it are accepted.
    /// </summary>
    const int P2 = 99;
    static TallaRenMgr Mgr => TallaRenMgr.instance;

    static void Sdk(string json)
    {
        // Tests write JSON with single quotes, turned into double quotes here. The callback must
        // return 0 even for malformed input, and the short wait lets any work queued onto the
        // frame loop run.
        Assert.Equal(0, new TallaRenResponseInner().callback(json.Replace('\'', '"')));
        Wait(0.1f);
    }

    /// <summary>
    /// The payload's own quotes are escaped first, so it arrives as an escaped JSON string:
    /// {'type':4} becomes '{\'type\':4}', then "{\"type\":4}" after the replace in Sdk.
    /// </summary>
    static void Msg(string payload, int from = P2, string flag = "true") =>
        Sdk("{'action':'busiMsgNotify','tRsp':{'userID':" + from + ",'hasPayload':" + flag + ",'payload':'" + payload.Replace("'", "\\'") + "'}}");

    static int Count(string product)
    {
        // -1 stays if the callback never fires; the callback is expected to run before
        // GetProductCount returns.
        int n = -1;
        Mgr.GetProductCount(product, c => n = c);
        return n;
    }

    static TallaRenMgr.RankItem? Mine(PVPTYPE type)
    {
        // The rank fetch is treated as synchronous: rankItemList is read straight after, and this
        // player's entry is found by the name "玩家" plus the user id.
        Mgr.pvpType = type;
        Mgr.GetRankList(() => { });
        foreach (var item in Mgr.rankItemList)
            if (item.UserName == "玩家" + Mgr.p1.userId) return item;
        return null;
    }

    static TallaRenControlPlayer Shadow()
    {
        // Builds a minimal opponent runner: a hero born at z -500 in the middle lane, a model and
        // an inactive modelMech child each with an Animator, and the control player registered
        // with PVPController. The hero starts disabled at speed 15.
        var go = new GameObject("Model_Shadow");
        go.AddComponent<CharacterController>();
        var hc = go.AddComponent<HeroController>();
        hc.Birth(new Vector3(0, 0, -500), HeroController.Lane.Middle);
        GameObject model = new GameObject("model"), mech = new GameObject("modelMech");
        model.AddComponent<Animator>(); mech.AddComponent<Animator>();
        model.transform.SetParent(go.transform); mech.transform.SetParent(go.transform);
        mech.SetActive(false);
        hc.SetAnimator(model.GetComponent<Animator>());
        var cp = go.AddComponent<TallaRenControlPlayer>();
        cp.Init(model, mech);
        hc.SetEnable(false);
        hc.SetSpeed(15);
        PVPController.Instance.controlPlayer = cp;
        Mgr.p2.userId = P2;
        return cp;
    }

    static bool Runs(ControlPlayerBase cp)
    {
        // True when the object moved forward along z during a tenth of a second of frames.
        float z = cp.transform.position.z;
        Wait(0.1f);
        return cp.transform.position.z > z;
    }

    static void Clean(ControlPlayerBase cp)
    {
        // Detaches the shadow from PVPController before destroying it, then resets the manager.
        PVPController.Instance.controlPlayer = null;
        if (cp != null) UnityEngine.Object.Destroy(cp.gameObject);
        Mgr.ResetState();
        Wait(0.1f);
    }

    [Fact]
    public void Platform_OpponentScoreArrives_AndBagSpendExchangeWork()
    {
        try
        {
            Mgr.p2.userId = P2;
            // A type 1 message carries the opponent's score, kill count and coins.
            Msg("{'type':1,'grade':120,'killcount':3,'coin':40}");
            Assert.Equal((120, 3, 40), (Mgr.p2.score, Mgr.p2.killcount, Mgr.p2.coin));

            int coins = Count("金币"), magnets = Count("磁铁");
            // The expected coin count is the starting one, which matches 50 from p1.coin at
            // GameOver less 20 spent and 30 exchanged; the exchange adds 2 magnets.
            Mgr.p1.coin = 50;
            Mgr.GameOver();
            bool spent = false;
            Mgr.SafeSpend("金币", 20, () => spent = true);
            Assert.True(spent);
            Mgr.Exchange(0, 0, 30, 203, 0, 2, () => { });
            Assert.Equal((coins, magnets + 2), (Count("金币"), Count("磁铁")));
        }
        finally { Mgr.p1.coin = 0; Clean(null); }
    }

    [Fact]
    public void SdkCallbacks_ReachTheirHandlers_AndBadOnesAreDropped()
    {
        int joined = 0;
        try
        {
            // Joining makes this player host, in the room and ready; the join callback runs when
            // the opponent's join notice arrives.
            Mgr.JoinRoom(() => joined++);
            Wait(0.2f);
            Assert.True(Mgr.isHost && Mgr.p1.isEnterRoom && Mgr.p1.isReady);
            Sdk("{'action':'roomPeerJoinNotify','objPeerJoin':{'userID':" + P2 + ",'name':'对手','avatar':'','isRobot':false}}");
            Assert.Equal((1, true, "对手"), (joined, Mgr.p2.isEnterRoom, Mgr.p2.nickName));
            // Peer action status 0 marks the opponent ready and 1 not ready.
            Sdk("{'action':'gamePeerActionNotify','tRsp':{'status':0}}");
            Assert.True(Mgr.p2.isReady);
            Sdk("{'action':'gamePeerActionNotify','tRsp':{'status':1}}");
            Assert.False(Mgr.p2.isReady);

            // Each of these must be ignored: a message from another user, one flagged without
            // payload, an empty payload, a callback with no action, text that is not JSON and a
            // leave notice for another user. The opponent therefore stays not loaded and in the
            // room.
            Msg("{'type':4}", from: 98);
            Msg("{'type':4}", flag: "false");
            Msg("");
            Sdk("{'tRsp':{}}");
            Sdk("not json");
            Sdk("{'action':'roomPeerLeaveNotify','tRsp':{'userID':98}}");
            Assert.False(Mgr.p2.isLoaded);
            Assert.True(Mgr.p2.isEnterRoom);

            // Scores arrive as extend arrays: this player's score is its first value, 7, while the
            // opponent's score stays 0.
            Sdk("{'action':'busiScoresNotify','tRsp':[{'userID':" + Mgr.p1.userId + ",'score':{'extend_num':3,'extend':[7,1,2]}},{'userID':" + P2 + ",'score':{'extend_num':1,'extend':[9]}}]}");
            Assert.Equal((7, 0), (Mgr.p1.score, Mgr.p2.score));

            Mgr.expectedState = TallaRenMgr.ExpectedState.Connected;
            Sdk("{'action':'errorResponse','sError':'relogin'}");
            Assert.Equal(TallaRenMgr.ExpectedState.None, Mgr.expectedState);

            Sdk("{'action':'roomPeerLeaveNotify','tRsp':{'userID':" + P2 + "}}");
            Assert.False(Mgr.p2.isEnterRoom);
            Mgr.LeaveRoom();
            Wait(0.1f);
            Assert.False(Mgr.p1.isEnterRoom);

            // Game start records the round id; game over stops play and clears the opponent's user
            // id.
            Sdk("{'action':'gameStartNotify','tRsp':{'roundID':42}}");
            Assert.True(Mgr.isPlaying && Mgr.roundId == 42);
            Sdk("{'action':'gameOverNotify','tRsp':{}}");
            Assert.False(Mgr.isPlaying);
            Assert.Equal(0, Mgr.p2.userId);
        }
        finally { Mgr.expectedState = TallaRenMgr.ExpectedState.None; Clean(null); }
    }

    [Fact]
    public void OpponentMessages_ChangeOpponentStateAndShadow()
    {
        PVPAI ai = ViewPVPMatch.pvpAI;
        var cp = Shadow();
        try
        {
            // Type 5 sets the opponent's hero and evolve flag; type 7 pauses (1) or resumes (0)
            // both the flag and the shadow's run.
            Msg("{'type':5,'heroId':2,'evolve':1}");
            Assert.True(Mgr.p2.heroId == 2 && Mgr.p2.isEvolve);
            Msg("{'type':7,'status':0}");
            Assert.False(Mgr.p2.isPause);
            Assert.True(Runs(cp));
            Msg("{'type':7,'status':1}");
            Assert.True(Mgr.p2.isPause);
            Assert.False(Runs(cp));

            // Type 8 moves the shadow to the given position, and a type 9 skill adds one child
            // object to it.
            Msg("{'type':8,'x':2,'y':0,'z':-450}");
            Assert.Equal(new Vector3(2, 0, -450), cp.transform.position);
            int children = cp.transform.childCount;
            Msg("{'type':9,'skiilId':1}");
            Assert.Equal(children + 1, cp.transform.childCount);

            // A death message alone only flags the opponent. The shadow dies and the AI records
            // p2_end only after the opponent has loaded (type 4), play is on and a fresh PVPAI is
            // set.
            Msg("{'type':2}");
            Assert.True(Mgr.p2.isDie);
            Assert.False(cp.IsDie);
            Msg("{'type':4}");
            Assert.True(Mgr.p2.isLoaded);
            Mgr.isPlaying = true;
            ViewPVPMatch.pvpAI = new PVPAI();
            Msg("{'type':2}");
            Assert.True(cp.IsDie && ViewPVPMatch.pvpAI.p2_end);

            // Type 10 takes the opponent out of the room and shows a dialog that must be
            // dismissed.
            Mgr.p2.isEnterRoom = true;
            Msg("{'type':10}");
            Assert.False(Mgr.p2.isEnterRoom);
            Assert.True(Shows("\"对方离开了房间\""));
            Click("UI/ViewMsg/content/btn_ok");
        }
        finally { ViewPVPMatch.pvpAI = ai; Clean(cp); }
    }

    [Theory]
    [InlineData(Operation.TurnLeft, "left")]
    public void OpponentOperation_PlaysTheSameMoveOnTheShadow(Operation op, string state)
    {
        var cp = Shadow();
        try
        {
            // Operations are sent as their integer value; the shadow's model animator must end in
            // the named state.
            Msg("{'type':6,'operation':" + (int)op + "}");
            Assert.Equal(state, cp.model.GetComponent<Animator>().state);
        }
        finally { Clean(cp); }
    }

    [Fact]
    public void OpponentOperation_SlowEvolveDegenerateAndEnable()
    {
        var cp = Shadow();
        try
        {
            // SlowDown keeps the run speed below 15 for about a second. Operations 7 and 8 start
            // and stop the run, 9 swaps to the mech model after a short delay, and 10 swaps back.
            Msg("{'type':6,'operation':" + (int)Operation.SlowDown + "}");
            Assert.True(cp.controller.RunSpeed < 15);
            Wait(1.1f);
            Assert.Equal(15, cp.controller.RunSpeed);
            Msg("{'type':6,'operation':7}");
            Assert.True(Runs(cp));
            Msg("{'type':6,'operation':8}");
            Assert.False(Runs(cp));
            Msg("{'type':6,'operation':9}");
            Wait(0.4f);
            Assert.True(cp.isEvolveing && cp.modelMesh.activeSelf && !cp.model.activeSelf);
            Msg("{'type':6,'operation':10}");
            Assert.True(cp.model.activeSelf && !cp.modelMesh.activeSelf);
        }
        finally { Clean(cp); }
    }

    [Fact]
    public void Login_RegistersOnlyWithoutSavedId()
    {
        int id = DataHelper.LoadInt("TallaRen_USERID");
        string token = DataHelper.LoadString("TallaRen_TOKEN"), nick = Mgr.p1.nickName;
        int last = TallaRenServer.Get().lastUserID;
        const string hosts = "{'action':'hostListResponse','data':'{}'}";
        try
        {
            // With a saved user id, the host list reply logs in without registering: lastUserID is
            // unchanged, the saved id is used and the expected state clears.
            Mgr.expectedState = TallaRenMgr.ExpectedState.Connected;
            Sdk(hosts);
            Assert.Equal((last, id, TallaRenMgr.ExpectedState.None), (TallaRenServer.Get().lastUserID, Mgr.p1.userId, Mgr.expectedState));

            Mgr.expectedState = TallaRenMgr.ExpectedState.Connected;
            // Zeroing the saved id makes the same reply register user lastUserID + 1, save it and
            // name the player "玩家" plus that id.
            DataHelper.Save("TallaRen_USERID", 0);
            Sdk(hosts);
            Assert.Equal(last + 1, DataHelper.LoadInt("TallaRen_USERID"));
            Assert.Equal((last + 1, "玩家" + (last + 1)), (Mgr.p1.userId, Mgr.p1.nickName));
            Assert.Equal(TallaRenMgr.ExpectedState.None, Mgr.expectedState);
        }
        finally
        {
            // Restores the saved id and token and logs in again with them; the nickname is put
            // back by hand.
            DataHelper.Save("TallaRen_USERID", id);
            DataHelper.Save("TallaRen_TOKEN", token);
            Mgr.Login();
            Wait(0.1f);
            Mgr.p1.nickName = nick;
        }
        Assert.Equal(TallaRenMgr.ExpectedState.None, Mgr.expectedState);
    }

    [Fact]
    public void PVPAI_EndsOnlyAfterBothPlayers()
    {
        // The base AI ends only after both deaths; FakePVPAI ends at the player's death by marking
        // the opponent done itself.
        var ai = new PVPAI();
        ai.P1Die();
        Assert.False(ai.isGameEnd);
        ai.P2Die();
        Assert.True(ai.isGameEnd);

        var fake = new FakePVPAI();
        fake.P1Die();
        Assert.True(fake.p2_end && fake.isGameEnd);

        var cp = Shadow();
        var real = new RealPVPAI();
        try
        {
            // RealPVPAI sets p1_end a frame after P1Die, not at once, and hands p1_posZ 300 to the
            // shadow as its DieDistance.
            real.StartGame();
            real.p1_posZ = 300;
            real.P1Die();
            Assert.False(real.p1_end);
            Wait(0.1f);
            Assert.True(real.p1_end && !real.isGameEnd);
            real.P2Die();
            Assert.True(real.isGameEnd);
            Assert.Equal(300, cp.DieDistance);
        }
        finally { real.Destory(); Clean(cp); }
    }

    [Fact]
    public void RankLists_RaceSchedule_AndRaceAwardOnce()
    {
        var raceData = Mgr.raceData;
        try
        {
            // Winning 500 to 100 in a free match adds one win, and the sport list must hold a
            // score of at least 500.
            int wins = Mine(PVPTYPE.FREE)?.Value ?? 0;
            Mgr.pvpType = PVPTYPE.FREE;
            Mgr.p1.score = 500;
            Mgr.p2.score = 100;
            Mgr.GameOver();
            Assert.Equal(wins + 1, Mine(PVPTYPE.FREE)?.Value);
            Assert.True(Mine(PVPTYPE.SPORT)?.Value >= 500);

            // GetMatchList fills the race data with the race field, status 2 and two rewards.
            Mgr.GetMatchList();
            Assert.Equal((TallaRenHttp.RACE_FIELD, 2, 2), (Mgr.raceData.raceFieldId, Mgr.raceData.status, Mgr.raceData.raceRewards.Count));
            Mgr.pvpType = PVPTYPE.RACE;
            Mgr.GameOver();
            Assert.True(Mine(PVPTYPE.RACE)?.Value >= 500);

            // A race id of yesterday's yyyyMMdd number makes the private GetPointTimeStatus,
            // called by reflection, settle the race: status 5 and one award paying 1000 coins and
            // 10 diamonds. A second call must not show it again.
            Mgr.raceData.raceID = int.Parse(DateTime.Today.AddDays(-1).ToString("yyyyMMdd"));
            Mgr.GameOver();
            MethodInfo status = typeof(TallaRenMgr).GetMethod("GetPointTimeStatus", BindingFlags.NonPublic | BindingFlags.Instance);
            int coin = Player.Coin, diamond = Player.Diamond;
            status.Invoke(Mgr, null);
            Wait(0.5f);
            Assert.Equal(5, Mgr.raceData.status);
            Assert.True(Shows("UI/ViewAward/content/title \"赛事奖励\""), Screen());
            Assert.True(Shows("\"金币 x1000\""));
            Click("UI/ViewAward/content/btn_ok");
            Assert.Equal((coin + 1000, diamond + 10), (Player.Coin, Player.Diamond));
            status.Invoke(Mgr, null);
            Wait(0.5f);
            Assert.False(Shows("UI/ViewAward/content/btn_ok"));
        }
        finally { Mgr.raceData = raceData; Mgr.pvpType = PVPTYPE.FREE; Clean(null); }
    }

    [Fact]
    public void Pause_TimesOutThreeSecondsAfterTheLastPause_NotAnEarlierOne()
    {
        // OnApplicationPause is private and called by reflection; the sleeps below are real time,
        // not frames.
        MethodInfo pause = typeof(TallaRenMgr).GetMethod("OnApplicationPause", BindingFlags.NonPublic | BindingFlags.Instance);
        try
        {
            Mgr.isPlaying = true;
            pause.Invoke(Mgr, new object[] { true });
            pause.Invoke(Mgr, new object[] { false });
            // The second pause comes 1.5 s after the first. 2 s later, 3.5 s after the first
            // pause, no time-out has happened, so only the last pause counts; 3.5 s after it the
            // time-out is set.
            System.Threading.Thread.Sleep(1500);
            pause.Invoke(Mgr, new object[] { true });
            System.Threading.Thread.Sleep(2000);
            Assert.False(Mgr.istimedOut);
            System.Threading.Thread.Sleep(1500);
            Assert.True(Mgr.istimedOut);
        }
        finally { Mgr.isPlaying = false; pause.Invoke(Mgr, new object[] { false }); Clean(null); }
    }

    [Fact]
    public void Images_LoadFromFileUrl_AndLoopback()
    {
        // PNG bytes that the assertions expect to load as a 3 by 2 image.
        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");
        string file = Path.Combine(GameFixture.DataDir, "head.png");
        File.WriteAllBytes(file, png);
        var img = new GameObject("head").AddComponent<Image>();
        var http = new HttpListener();
        try
        {
            ImageLoader.getInstance().load(img, new Uri(file).AbsoluteUri);
            Wait(0.1f);
            Assert.Equal((3f, 2f), (img.sprite.rect.width, img.sprite.rect.height));
            Sprite loaded = img.sprite;
            // Neither an empty URL nor a missing file may replace the loaded sprite.
            ImageLoader.getInstance().load(img, "");
            ImageLoader.getInstance().load(img, new Uri(file + ".gone").AbsoluteUri);
            Wait(0.1f);
            Assert.Same(loaded, img.sprite);
            // Loading again replaces the sprite; the earlier sprite and its texture must then
            // compare equal to null, as destroyed Unity objects do.
            ImageLoader.getInstance().load(img, new Uri(file).AbsoluteUri);
            Wait(0.1f);
            Assert.True(loaded == null && loaded.texture == null && img.sprite != null);

            // Binding to port 0 lets the system pick a free loopback port, released again before
            // HttpListener takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            http.Prefixes.Add(url);
            http.Start();
            // Answers a single request with the PNG bytes and closes the response.
            http.GetContextAsync().ContinueWith(t => { t.Result.Response.OutputStream.Write(png); t.Result.Response.Close(); });
            Sprite got = null;
            // A missing file must never call the setter, while the HTTP URL must deliver a 3 by 2
            // texture.
            Mgr.SetSprite(new Uri(file + ".gone").AbsoluteUri, (ref Sprite s) => got = s);
            Wait(0.1f);
            Assert.Null(got);
            Mgr.SetSprite(url + "head.png", (ref Sprite s) => got = s);
            Wait(0.1f);
            Assert.Equal((3, 2), (got.texture.width, got.texture.height));
        }
        finally { http.Close(); UnityEngine.Object.Destroy(img.gameObject); }
    }
}
