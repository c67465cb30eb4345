// Stand-in for the TallaRen matchmaking SDK and its server, in-process: each call answers at once, on the calling thread, through TallaRenResponse.callback.
using System;
using System.Collections.Generic;
using System.Threading;
using LitJson;

namespace TallaRen
{
	public class TallaRenEngine
	{
		/// <summary>This machine serves every platform service.</summary>
		public const string HOST = "127.0.0.1:6003";

		static int lastRoomID;

		TallaRenResponse[] responses = new TallaRenResponse[0];

		int userID;

		int roomID;

		public int init(TallaRenResponse[] responses)
		{
			this.responses = responses;
			return 0;
		}

		/// <summary>Not launched by a hosting platform: user 0.</summary>
		public int getLaunchIntent()
		{
			return Answer("getLaunchIntentResponse", "tRsp", new MsIntent());
		}

		public int getHostList(int gameID, string channel, string platform)
		{
			Dictionary<string, string> hosts = new Dictionary<string, string>();
			foreach (string service in new string[] { "vsopen", "vspay", "vsproduct", "cmsns", "vsuser" })
				hosts[service] = HOST;
			return Answer("hostListResponse", "data", JsonMapper.ToJson(hosts));
		}

		public int registerUser()
		{
			TallaRenServer server = TallaRenServer.Get();
			MsUserInfo info = new MsUserInfo();
			lock (server)
			{
				info.userID = ++server.lastUserID;
				info.token = Guid.NewGuid().ToString("N");
				info.name = "玩家" + info.userID;
				info.avatar = string.Empty;
				server.users[info.userID.ToString()] = new TallaRenServer.User { token = info.token, name = info.name };
				server.Save();
			}
			return Answer("registerUserResponse", "tRsp", info);
		}

		/// <summary>Status 0 for a known user with its token, 1 otherwise.</summary>
		public int login(int gameID, int version, string appKey, int userID, string token)
		{
			TallaRenServer server = TallaRenServer.Get();
			MsLoginRsp rsp = new MsLoginRsp { status = 1, userID = userID };
			lock (server)
			{
				TallaRenServer.User user = server.Find(userID, token ?? string.Empty);
				if (user != null)
				{
					this.userID = userID;
					rsp.status = 0;
					rsp.name = user.name;
					rsp.avatar = string.Empty;
				}
			}
			return Answer("loginResponse", "tRsp", rsp);
		}

		/// <summary>Every join opens a new room with the caller alone in it (so it is the host); no one else ever joins.</summary>
		public int joinRoom(string roomName, int fieldID, int flags, string payload)
		{
			if (userID == 0)
				return Answer("errorResponse", "sError", "joinRoom: not logged in");
			roomID = Interlocked.Increment(ref lastRoomID);
			UserInfo me = new UserInfo { userId = userID, ownerId = userID };
			return Answer("roomJoinResponse", "tRsp", new MsRoomJoinRsp { roomID = roomID, msg = roomName, roomUserInfoList = new UserInfo[] { me } });
		}

		public int leaveRoom(string payload)
		{
			MsRoomLeaveRsp rsp = new MsRoomLeaveRsp { status = roomID != 0 ? (int)TallaRenMgr.ResponseType.Success : 1, roomID = roomID };
			roomID = 0;
			return Answer("roomLeaveResponse", "tRsp", rsp);
		}

		public int gameReady()
		{
			return GameAction(TallaRenMgr.GameAction.Ready);
		}

		public int gameCancelReady()
		{
			return GameAction(TallaRenMgr.GameAction.CancelReady);
		}

		int GameAction(TallaRenMgr.GameAction action)
		{
			if (roomID == 0)
				return Answer("errorResponse", "sError", action + ": not in a room");
			return Answer("gameActionResponse", "tRsp", new MsGameActionRsp { userID = userID, action = (int)action });
		}

		/// <summary>A round needs a second player, and rooms here never get one.</summary>
		public int gameStart()
		{
			return Answer("errorResponse", "sError", "gameStart: no opponent in room " + roomID);
		}

		/// <summary>Keeps the score; a known user's coins (extend[2]) go to the coin product (0) in the bag.</summary>
		public int gameOver(MsGameScore score)
		{
			TallaRenServer server = TallaRenServer.Get();
			lock (server)
			{
				server.records.Add(new TallaRenServer.Record { score = score });
				TallaRenServer.User user = server.Find(score.userID);
				if (user != null && score.extend_num > 2)
					user.bag["0"] = server.Count(user, 0) + score.extend[2];
				server.Save();
			}
			return 0;
		}

		/// <summary>Reaches the other members of the room: there are none.</summary>
		public int sendEvent(int eventID, int targetUserNum, int[] targetUsers, int msgSize, string msg)
		{
			return 0;
		}

		public int logout()
		{
			MsLogoutRsp rsp = new MsLogoutRsp { status = userID != 0 ? 0 : 1 };
			userID = roomID = 0;
			return Answer("logoutResponse", "tRsp", rsp);
		}

		int Answer(string action, string key, object value)
		{
			string json = JsonMapper.ToJson(new Dictionary<string, object> { { "action", action }, { key, value } });
			foreach (TallaRenResponse response in responses)
				response.callback(json);
			return 0;
		}
	}
}
