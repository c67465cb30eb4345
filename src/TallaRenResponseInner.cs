/*
 * Receives TallaRen SDK callbacks and turns them into state changes on TallaRenMgr.instance,
 * mostly on p1 (which gets the login profile and launch credentials) and p2 (the room peer). Most
 * handlers do their work inside Loom.QueueOnMainThread, so the fields are changed on Unity's main
 * thread. A few handlers write state straight away on the calling thread instead:
 * getLaunchIntentResponse, gameOverNotify and logoutResponse. Connection setup is a chain of
 * calls. hostListResponse calls RegisterUser or Login, registerUserResponse saves the credentials
 * and calls Login, and loginResponse fills in the profile. Every handler returns 0 except
 * loginResponse, which passes the login status back.
 */
using UnityEngine;
using TallaRen;

public class TallaRenResponseInner : TallaRenResponse
{
    private static System.Action ef;

    public TallaRenResponseInner()
	{
	}

    /// <summary>
    /// Logs the payload at once, then checks it on the main thread. The payload reaches ReceiveMsg
    /// only if it is present, non-empty and sent by the current p2.userId. Messages from any other
    /// user are dropped.
    /// </summary>
    public override int busiMsgNotify (TallaRen.MsBusiMsgRsp tRsp)
    {
		TallaRenMgr.Log("Callback=>busiMsgNotify:"+ tRsp.payload);
        // The sender check runs when the queued action executes, not when the message arrives. So
        // it compares against whatever p2.userId holds at that moment.
        Loom.QueueOnMainThread(() =>
        {
            if (tRsp.hasPayload && tRsp.payload.Length > 0 && tRsp.userID == TallaRenMgr.instance.p2.userId)
            {
                TallaRenMgr.instance.ReceiveMsg(tRsp.payload);
            }
        });


        return 0;
    }

    /// <summary>
    /// The raw byte overload is accepted and ignored. Only the structured overload above forwards
    /// messages.
    /// </summary>
    public override int busiMsgNotify (byte[] data, int dataLen)
    {
        return 0;
    }
    public override int busiScoresNotify (MsGameScoreNotice[] tRsp)
    {
        UnityEngine.Debug.LogError ("Callback=>MsGameScoreNotice");
        Loom.QueueOnMainThread (() => {
            // Each notice is matched by userID against p1, then p2, and notices for anyone else
            // are ignored. The extend values map in order: index 0 to score, index 1 to killcount
            // and index 2 to coin.
            for (int i = 0; i < tRsp.Length; i++) {
                if (tRsp [i].userID == TallaRenMgr.instance.p1.userId) {
                    TallaRenMgr.instance.p1.score = tRsp [i].score.extend [0];
                    TallaRenMgr.instance.p1.killcount = tRsp[i].score.extend[1];
                    TallaRenMgr.instance.p1.coin = tRsp[i].score.extend[2];
                } else if (tRsp [i].userID == TallaRenMgr.instance.p2.userId) {
                    // Opponent entries with fewer than three extend values are skipped, so a partial
                    // score cannot overwrite the opponent's stats. Entries for p1 get no such
                    // check and read extend[0..2] directly.
                    if (tRsp [i].score.extend_num < 3) {
                        continue;
                    }
                    TallaRenMgr.instance.p2.score = tRsp [i].score.extend [0];
                    TallaRenMgr.instance.p2.killcount = tRsp [i].score.extend [1];
                    TallaRenMgr.instance.p2.coin = tRsp[i].score.extend[2];
                }
            }
            // Once the scores are applied, a match that is still playing and has not timed out
            // ends the result view. Clearing isPlaying here means a later score notice will not
            // call ViewPVPResult.End again.
            if (!TallaRenMgr.instance.istimedOut && TallaRenMgr.instance.isPlaying) {
                ViewPVPResult.End();
                TallaRenMgr.instance.isPlaying = false;
            }
        });
        return 0;

    }
    /// <summary>
    /// Classifies errors by case-sensitive substring. The six transport failures below each trigger
    /// Disconnect. The checks are independent, so a message containing two of the phrases calls
    /// Disconnect twice.
    /// </summary>
    public override int errorResponse (string sError)
    {
        UnityEngine.Debug.LogError ("Callback=>errorResponse error=" + sError);
        Loom.QueueOnMainThread (() => {

            if (sError.Contains ("network error or exception")) {
                TallaRenMgr.instance.Disconnect ();
            }
            if (sError.Contains ("server closed")) {
                TallaRenMgr.instance.Disconnect ();
            }
            if (sError.Contains ("not connected to server")) {
                TallaRenMgr.instance.Disconnect ();
            }
            if (sError.Contains ("connect to server failed")) {
                TallaRenMgr.instance.Disconnect ();
            }
            if (sError.Contains ("network recv timeout")) {
                TallaRenMgr.instance.Disconnect ();
            }
            if (sError.Contains ("network send timeout")) {
                TallaRenMgr.instance.Disconnect ();
            }
            // A relogin error does not disconnect. It only resets expectedState to None.
            if (sError.Contains ("relogin")) {
                TallaRenMgr.instance.expectedState = TallaRenMgr.ExpectedState.None;
            }

        });
        return 0;
    }

    public override int gameActionResponse (TallaRen.MsGameActionRsp tRsp)
    {
        TallaRenMgr.Log ("Callback=>gameActionResponse");
        Loom.QueueOnMainThread (() => {
            // These are acknowledgements of the local player's own actions, so only p1.isReady
            // changes. GameStart is only logged, and GameFinished and unknown actions are ignored.
            switch (tRsp.action) {
            case (int)TallaRenMgr.GameAction.Ready:
                UnityEngine.Debug.LogError("isReady!");
                TallaRenMgr.instance.p1.isReady = true;
                break;
            case (int)TallaRenMgr.GameAction.CancelReady:
                UnityEngine.Debug.LogError("cancelReady!");
                TallaRenMgr.instance.p1.isReady = false;
                break;
            case (int)TallaRenMgr.GameAction.GameStart:
                UnityEngine.Debug.LogError("Host gameStart!");
                break;
            case (int)TallaRenMgr.GameAction.GameFinished:
                break;
            default:
                break;
            }
        });
        return 0;
    }

    public override int gameOverNotify (TallaRen.MsGameOverNotice tRsp)
    {
        TallaRenMgr.Log ("Callback=>gameOverNotify");
                // Unlike most handlers, ResetState is called directly on the SDK callback thread
                // rather than being queued to the main thread.
                TallaRenMgr.instance.ResetState();


        return 0;
    }

    public override int gamePeerActionNotify (TallaRen.MsUserSyncStatus tRsp)
    {
        TallaRenMgr.Log ("Callback=>gamePeerActionNotify");
        Loom.QueueOnMainThread (() => {
            // This mirrors gameActionResponse for the peer: peer ready and cancel-ready set
            // p2.isReady, and any other status is ignored.
            switch (tRsp.status) {
            case (int)TallaRenMgr.PeerAction.Ready:
                TallaRenMgr.instance.p2.isReady = true;
                break;
            case (int)TallaRenMgr.PeerAction.CancelReady:
                TallaRenMgr.instance.p2.isReady = false;
                break;
            default:
                break;
            }
        });
        return 0;

    }
    public override int gameStartNotify (TallaRen.MsGameStartNotice tRsp)
    {
        TallaRenMgr.Log ("Callback=>gameStartNotify");
        Loom.QueueOnMainThread (() => {
            // roundId is stored only after OnStartCallback returns, so during that call it still
            // holds the previous value.
            TallaRenMgr.instance.OnStartCallback ();
            TallaRenMgr.instance.roundId = tRsp.roundID;
        });

        return 0;
    }
    public override int getLaunchIntentResponse (TallaRen.MsIntent objIntent)
    {
        TallaRenMgr.Log ("Callback=>getLaunchIntentResponse:"+" userId:"+objIntent.userID+"  token:"+objIntent.token);
        // A userID of 0 means there is no launch intent, and the locally stored credentials are
        // used later. A nonzero ID marks the platform launch and copies the ID and token into p1,
        // without queuing to the main thread.
        if (objIntent.userID != 0) {
            TallaRenMgr.instance.isMiguPlatform=true;
            TallaRenMgr.instance.p1.userId = objIntent.userID;
            TallaRenMgr.instance.p1.token = objIntent.token;
        }
        return 0;
    }

    public override int getUserInfoResponse (TallaRen.MsUserInfo tRsp)
    {
        return 0;
    }

    public override int hostListResponse (string hostList)
    {
        TallaRenMgr.Log ("Callback=>hostListResponse:" + hostList);
        Loom.QueueOnMainThread (() => {
            // The registration check reads the saved user ID, which defaults to 0. If nothing is
            // saved and this is not a platform launch, a new user is registered. Otherwise the app
            // logs in directly. isGetHost is set after either call is made.
            if (DataHelper.LoadInt("TallaRen_USERID",0)==0 && !TallaRenMgr.instance.isMiguPlatform) {
                TallaRenMgr.instance.RegisterUser ();
            } else {
                TallaRenMgr.instance.Login ();
            }
            TallaRenMgr.instance.isGetHost = true;
        });
        return 0;
    }

    public override int loginResponse (TallaRen.MsLoginRsp tRsp)
    {
        TallaRenMgr.Log ("Callback=>loginResponse" + " userId:" + tRsp.name + " avatar:" + tRsp.avatar);
        // The status is returned to the SDK unchanged. On success the expected state is cleared
        // and the profile fields are copied, both on the main thread.
        if (tRsp.status != 0) {
			UnityEngine.Debug.LogError("TallaRen login is Error");
        } else {
            Loom.QueueOnMainThread (() => {
                TallaRenMgr.instance.expectedState = TallaRenMgr.ExpectedState.None;
                TallaRenMgr.instance.p1.nickName = tRsp.name;
                TallaRenMgr.instance.p1.avatar = tRsp.avatar;
            });
        }
        // A nonzero status is returned to the SDK as is, after being logged as a failure.
        return tRsp.status;
    }

    public override int logoutResponse (TallaRen.MsLogoutRsp tRsp)
    {
        TallaRenMgr.Log ("Callback=>logoutResponse");
        // Logging out moves the expected state back to Connected, set immediately on the calling
        // thread.
        TallaRenMgr.instance.expectedState = TallaRenMgr.ExpectedState.Connected;
        return 0;
    }

    public override int networkDelay (int delay)
    {
        return 0;
    }
    public override int payResponse (TallaRen.MsChargeResult objResult)
    {
        return 0;
    }

    public override int registerUserResponse (TallaRen.MsUserInfo tRsp)
    {
        TallaRenMgr.Log ("Callback=>registerUserResponse");

        Loom.QueueOnMainThread (() => {
            // Saving TallaRen_USERID means a later hostListResponse sees a nonzero ID and calls
            // Login instead of registering again.
            DataHelper.Save ("TallaRen_USERID", tRsp.userID);
            DataHelper.Save ("TallaRen_TOKEN", tRsp.token);
            TallaRenMgr.instance.Login ();
        });
        return 0;
    }

    public override int roomCreateResponse (TallaRen.MsRoomCreateRsp tRsp)
    {
        TallaRenMgr.Log ("Callback=>roomCreateResponse");
        return 0;
    }

    public override int roomJoinResponse (TallaRen.MsRoomJoinRsp tRsp)
    {
        TallaRenMgr.Log ("Callback=>roomJoinResponse");
        Loom.QueueOnMainThread (() => {
            // A join response listing fewer than two users means the room was empty, so this
            // client becomes host and waits for roomPeerJoinNotify to fill p2. For example, with
            // two users listed the client is not host, and the first entry's userId is taken as
            // the opponent.
            if (tRsp.roomUserInfoList.Length < 2) {
                UnityEngine.Debug.LogError("I'm the host!!!");
                TallaRenMgr.instance.isHost = true;
            } else {
                UnityEngine.Debug.LogError("I'm not the host!!!");
                TallaRenMgr.instance.isHost = false;

                TallaRenMgr.instance.p2.userId = tRsp.roomUserInfoList [0].userId;

                // Opponent profile details are fetched over HTTP for that single user ID. A failed
                // request leaves the profile as it was. The match completes only when the
                // response arrives.
                TallaRenHttp.getUserInfoList (TallaRenMgr.instance, (string context, string error) => {
                    UnityEngine.Debug.LogError (context);
                    if (string.IsNullOrEmpty (error)) {
                        // The response is expected to hold a "data" array. Its first element
                        // supplies headimgurl and nickname for p2.
                        LitJson.JsonData data = LitJson.JsonMapper.ToObject (context);
                        LitJson.JsonData users = data ["data"];
                        LitJson.JsonData user = users [0];
                        TallaRenMgr.instance.p2.avatar = user["headimgurl"].ToString();
                        TallaRenMgr.instance.p2.nickName =user["nickname"].ToString(); 
                    }
                    // This runs whether or not the request failed, so a match still completes,
                    // just with p2's avatar and nickname unchanged.
                    TallaRenMgr.instance.p2.isEnterRoom = true;
                    TallaRenMgr.instance.MatchFinishCallback();
                }, new int[1] { TallaRenMgr.instance.p2.userId });
            }

            // Both host and joiner reach this point right away. For a joiner, GameReady is called
            // before the HTTP profile request has answered.
            TallaRenMgr.instance.p1.isEnterRoom = true;

            TallaRenMgr.instance.GameReady ();
            
        });
        return 0;
    }

    public override int roomLeaveResponse (TallaRen.MsRoomLeaveRsp tRsp)
    {
        TallaRenMgr.Log ("Callback=>roomLeaveResponse");
        Loom.QueueOnMainThread (() => {
            switch (tRsp.status) {
            // Only a successful leave is handled, and other statuses are ignored. Leaving during a
            // real PVP match sends a die event, so the opponent sees this player as dead.
            case (int)TallaRenMgr.ResponseType.Success:
                UnityEngine.Debug.LogError ("LeaveRoom!!!");
                TallaRenMgr.instance.p1.isEnterRoom = false;
                if (  TallaRenMgr.instance.isPlaying&&ViewPVPMatch.pvpMode == PVPMode.RealPVP)
                {
                    TallaRenMgr.instance.SendDieEvent ();
                }
                break;
            default:
                break;
            }
        });

        return 0;
    }

    public override int roomPeerJoinNotify (TallaRen.MsGamePeerJoinNotice objPeerJoin)
    {
        TallaRenMgr.Log ("Callback=>roomPeerJoinNotify");
        Loom.QueueOnMainThread(() =>
        {
            UnityEngine.Debug.LogError("P2 Join! userid:" + objPeerJoin.userID +
                        ",nickname:" + objPeerJoin.name +
                         ",avater:" + objPeerJoin.avatar);
            // This is the host-side counterpart to the joiner path in roomJoinResponse. p2 is
            // filled from the notice, including isRobot, before MatchFinishCallback is called.
            TallaRenMgr.instance.p2.userId = objPeerJoin.userID;
            TallaRenMgr.instance.p2.nickName = objPeerJoin.name;
            TallaRenMgr.instance.p2.avatar = objPeerJoin.avatar;
            TallaRenMgr.instance.p2.isEnterRoom = true;
            TallaRenMgr.instance.p2.isRobot = objPeerJoin.isRobot;
            TallaRenMgr.instance.MatchFinishCallback();
        });

        return 0;
    }

    public override int roomPeerLeaveNotify (TallaRen.MsRoomLeaveNotice tRsp)
    {
        TallaRenMgr.Log ("Callback=>roomLeaveResponse");
        Loom.QueueOnMainThread (() => {
            // Only departures of the tracked p2 are handled. Mid-match, the player is shown a
            // message, p2 is marked dead and the PVP AI is told if one exists. Outside a match,
            // only isEnterRoom is cleared.
            if (tRsp.userID == TallaRenMgr.instance.p2.userId) {
                UnityEngine.Debug.LogError ("P2 LeaveRoom!!!");
                TallaRenMgr.instance.p2.isEnterRoom = false;
                if (TallaRenMgr.instance.isPlaying )
                {
                    ViewMsg.Open ("对方离开了房间", "提示");
                    TallaRenMgr.instance.p2.isDie = true;
                    if (ViewPVPMatch.pvpAI != null)
                    {
                        ViewPVPMatch.pvpAI.P2Die ();
                    }
                }
            }
        });
        return 0;
    }

    public override int roomStatusSyncNotify (TallaRen.MsUserSyncStatus[] pStatusList, int iStatusNum)
    {
        // Room status sync is logged and otherwise ignored.
        TallaRenMgr.Log ("Callback=>roomStatusSyncNotify");
        return 0;
    }
}
