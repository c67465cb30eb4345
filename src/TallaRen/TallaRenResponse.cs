/*
 * Routes JSON messages to typed handlers that a subclass implements. callback parses the source
 * string with LitJson and reads its "action" string. A chain of comparisons then converts the
 * matching sub-object, usually "tRsp", into a message class and calls the handler. callback
 * returns 0 on every path and ignores what the handlers return. Any exception is caught and logged
 * with Log.w, so a bad message is dropped instead of reaching the caller; this covers parse
 * errors, missing keys, wrong types and exceptions thrown by a handler.
 */
using System;

public class MsUserAttackInfo
{
    public int value;
    public int userID;
}

namespace TallaRen
{
	public abstract class TallaRenResponse
	{
		private string TAG = "post-TallaRenResponse-c#";
		
		public int callback(string source)
		{
			Log.i(TAG, "callback: " + source);
			
			try {
                
                LitJson.JsonData jo = LitJson.JsonMapper.ToObject(source);
				// A missing "action" key or a non-string value throws here and ends in the catch.
				string action = (string)jo["action"] ;
                // configHost receives the raw "data" string before the subclass handler gets the
                // same string.
                if (action.Equals("hostListResponse"))
                {
                    TallaRenHttp.configHost((string)jo["data"]);
                    hostListResponse((string)jo["data"]);
				}
				// These first four branches have no return, so control runs on through the
				// remaining comparisons, none of which match, to the final return 0.
				if (action.Equals("networkDelay"))
                {
					// The explicit int cast needs a JSON integer in int range; any other value
					// throws and is caught.
					int delay = (int)jo["delay"];
					networkDelay(delay);
				}
                if (action.Equals("getUserInfoResponse"))
                {
                    MsUserInfo tRsp = LitJson.JsonMapper.ToObject<MsUserInfo>(jo["tRsp"].ToJson());
                    getUserInfoResponse(tRsp);

                }
                if (action.Equals("registerUserResponse"))
                {
                    MsUserInfo tRsp = LitJson.JsonMapper.ToObject<MsUserInfo>(jo["tRsp"].ToJson());
                    registerUserResponse(tRsp);

                }
                if (action.Equals("loginResponse"))
                {
                    MsLoginRsp tRsp = LitJson.JsonMapper.ToObject<MsLoginRsp>(jo["tRsp"].ToJson());
                    loginResponse(tRsp);
                    return 0;
                }
                if (action.Equals("logoutResponse"))
                {
                    MsLogoutRsp tRsp = LitJson.JsonMapper.ToObject<MsLogoutRsp>(jo["tRsp"].ToJson());
                    logoutResponse(tRsp);
                    return 0;
                }
                if (action.Equals("roomCreateResponse"))
                {
                    MsRoomCreateRsp tRsp = LitJson.JsonMapper.ToObject<MsRoomCreateRsp>(jo["tRsp"].ToJson());
                    roomCreateResponse(tRsp);
                    return 0;
                }
                if (action.Equals("roomJoinResponse"))
                {
                    MsRoomJoinRsp tRsp = LitJson.JsonMapper.ToObject<MsRoomJoinRsp>(jo["tRsp"].ToJson());
                    roomJoinResponse(tRsp);
                    return 0;
                }
                if (action.Equals("roomLeaveResponse"))
                {
                    MsRoomLeaveRsp tRsp = LitJson.JsonMapper.ToObject<MsRoomLeaveRsp>(jo["tRsp"].ToJson());
                    roomLeaveResponse(tRsp);
                    return 0;
                }
                if (action.Equals("gameActionResponse"))
                {
                    MsGameActionRsp tRsp = LitJson.JsonMapper.ToObject<MsGameActionRsp>(jo["tRsp"].ToJson());
                    gameActionResponse(tRsp);
                    return 0;
                }

                if (action.Equals("gameStartNotify"))
                {
                    MsGameStartNotice tRsp = LitJson.JsonMapper.ToObject<MsGameStartNotice>(jo["tRsp"].ToJson());
                    gameStartNotify(tRsp);
                    return 0;
                }
                if (action.Equals("gameOverNotify"))
                {
                    MsGameOverNotice tRsp = LitJson.JsonMapper.ToObject<MsGameOverNotice>(jo["tRsp"].ToJson());
                    gameOverNotify(tRsp);
                    return 0;
                }
                if (action.Equals("busiScoresNotify"))
                {
                    // Here "tRsp" is a JSON array, converted as a whole to MsGameScoreNotice[].
                    MsGameScoreNotice[] tRsp = LitJson.JsonMapper.ToObject<MsGameScoreNotice[]>(jo["tRsp"].ToJson());
                    busiScoresNotify(tRsp);
                    return 0;
                }
                if (action.Equals("busiMsgNotify"))
                {
                    MsBusiMsgRsp tRsp = LitJson.JsonMapper.ToObject<MsBusiMsgRsp>(jo["tRsp"].ToJson());
                    // A message with a null or empty payload is still parsed but never reaches
                    // busiMsgNotify.
                    if (tRsp.payload != null && tRsp.payload.Length > 0)//receive
                    {
                        busiMsgNotify(tRsp);
                    }
                    return 0;
                }
                if (action.Equals("roomStatusSyncNotify"))
                {
                    // This action keeps its data under "pStatusList" and "iStatusNum". The count
                    // goes through ToString and int.Parse, so either a JSON number or a numeric
                    // string works.
                    MsUserSyncStatus[] pStatusList = LitJson.JsonMapper.ToObject<MsUserSyncStatus[]>(jo["pStatusList"].ToJson());
                    int iStatusNum = int.Parse(jo["iStatusNum"].ToString());
                    roomStatusSyncNotify(pStatusList, iStatusNum);
                    return 0;
                }

                if (action.Equals("roomPeerJoinNotify"))
                {
                    MsGamePeerJoinNotice objPeerJoin = LitJson.JsonMapper.ToObject<MsGamePeerJoinNotice>(jo["objPeerJoin"].ToJson());
                    roomPeerJoinNotify(objPeerJoin);
                    return 0;
                }
                if (action.Equals("roomPeerLeaveNotify"))
                {
                    MsRoomLeaveNotice tRsp = LitJson.JsonMapper.ToObject<MsRoomLeaveNotice>(jo["tRsp"].ToJson());
                    roomPeerLeaveNotify(tRsp);
                    return 0;
                }
                if (action.Equals("gamePeerActionNotify"))
                {
                    MsUserSyncStatus tRsp = LitJson.JsonMapper.ToObject<MsUserSyncStatus>(jo["tRsp"].ToJson());
                    gamePeerActionNotify(tRsp);
                    return 0;
                }
                if (action.Equals("errorResponse"))
                {
                    // ToJson serializes sError back to JSON text, so a string value reaches
                    // errorResponse wrapped in quotes, unlike the (string) cast used for
                    // hostListResponse.
                    errorResponse(jo["sError"].ToJson());
                    return 0;
                }
                if (action.Equals("payResponse"))
                {
                    MsChargeResult objResult = LitJson.JsonMapper.ToObject<MsChargeResult>(jo["tRsp"].ToJson());
                    payResponse(objResult);
                    return 0;
                }
				if (action.Equals("getLaunchIntentResponse"))
				{
					MsIntent objIntent = LitJson.JsonMapper.ToObject<MsIntent>(jo["tRsp"].ToJson());
					getLaunchIntentResponse(objIntent);
					return 0;
				}
            }
            catch (Exception e)
            {
                // A handler that throws lands here too, so its exception is logged and goes no
                // further.
                Log.w(e);
            }
            return 0;
        }

		/// <summary>
		/// callback discards the int each handler returns.
		/// </summary>
		public abstract int hostListResponse(String hostList);
		public abstract int getUserInfoResponse(MsUserInfo tRsp);
		public abstract int registerUserResponse(MsUserInfo tRsp);
		public abstract int loginResponse(MsLoginRsp tRsp);
		public abstract int logoutResponse(MsLogoutRsp tRsp);
		public abstract int roomCreateResponse(MsRoomCreateRsp tRsp);
		public abstract int roomJoinResponse(MsRoomJoinRsp tRsp);
		public abstract int roomLeaveResponse(MsRoomLeaveRsp tRsp);
		public abstract int gameActionResponse(MsGameActionRsp tRsp);
		public abstract int gameStartNotify(MsGameStartNotice tRsp);
		public abstract int gameOverNotify(MsGameOverNotice tRsp);
		public abstract int busiScoresNotify(MsGameScoreNotice[] tRsp);
		public abstract int busiMsgNotify(MsBusiMsgRsp tRsp);
		public abstract int busiMsgNotify(Byte[] data, int dataLen);
		public abstract int roomStatusSyncNotify(MsUserSyncStatus[] pStatusList, int iStatusNum);
		public abstract int roomPeerJoinNotify(MsGamePeerJoinNotice objPeerJoin);
		public abstract int roomPeerLeaveNotify(MsRoomLeaveNotice tRsp);
		public abstract int gamePeerActionNotify(MsUserSyncStatus tRsp);
		public abstract int errorResponse(String sError);
		public abstract int networkDelay(int delay);
		public abstract int payResponse(MsChargeResult objResult);
		public abstract int getLaunchIntentResponse(MsIntent objIntent);
	}
}
