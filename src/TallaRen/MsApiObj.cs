/*
 * Plain field holders for messages from the TallaRen service. TallaRenResponse.callback fills
 * several of them through LitJson.JsonMapper.ToObject<T>, which matches JSON keys to field names,
 * so renaming a field changes the key it reads. Nested objects and arrays, such as
 * MsRoomJoinRsp.roomUserInfoList and MsGameScoreNotice.score, map onto their declared class types.
 * The classes carry no logic; fields absent from the JSON keep their default values.
 */
using System;


namespace TallaRen
{
	/// <summary>
	/// Read from "tRsp" for both getUserInfoResponse and registerUserResponse, so both actions
	/// share this shape.
	/// </summary>
	public class MsUserInfo
	{
		public int userID;
		public string token;
		public string name;
		public string avatar;
	}

	public class MsUserInfoRsp
	{
		public int status;
		public int type;
		private MsUserInfo userInfo;
	}

	/// <summary>
	/// Filled from "tRsp" of a payResponse message.
	/// </summary>
	public class MsChargeResult
	{
		public int userID;
		public int gameID;
		public string orderID;
		public int payType;
		public int amount;
		public int code;
	}

	/// <summary>
	/// Filled from "tRsp" of a getLaunchIntentResponse message.
	/// </summary>
	public class MsIntent
	{
		public int userID;
		public string token;
		public string nickname;
		public string avatar;
		public int fieldID;
		public int fieldType;
	}

	public class MsChargeOrder
	{
		public int developerID;

		public int userID;

		public String token;

		public int gameID;

		public int goodsID;

		public int count;

		public String chargePoint;

		public String openOrderID;

		public String openExtend;

		public String openNotifyURL;

		public int payType;

		public int amount;

		public String subject;

		public String desciption;

		public bool needSpend;

		public String extInfo_3;

		public String extInfo_4;

		public bool keepBalance;

		public String extendJson;

		public String excludePayTypes;
	}


	public class MsFieldInfo
	{
		public int FieldId;
	}
	public class MsGameActionRsp
	{
		public int userID;
		public int action;
		public int status;
		public bool hasPayload;
		public string payload;
	}

	public class MsGameCancelReadyNotice
	{
		public int userID;
		public bool hasPayload;
		public string payload;
	}

	public class MsGameCancelReadyRsp
	{
		public int userID;
		public bool hasPayload;
		public string payload;
	}

	public class MsGameOverInfo
	{
		public int roundId;
	}

	/// <summary>
	/// Filled from "tRsp" of gameOverNotify.
	/// </summary>
	public class MsGameOverNotice
	{
		public int roomID;
		public int roundID;
		public int userID;
		public bool hasPayload;
		public string payload;
	}

	/// <summary>
	/// Unlike most messages, this one is read from the "objPeerJoin" key instead of "tRsp".
	/// </summary>
	public class MsGamePeerJoinNotice
	{
		public int roomID;
		public int ownerID;
		public int userID;
		public string name;
		public string avatar;
		public bool hasPayload;
		public string payload;

		public bool isRobot;
	}

	public class MsGameReadyNotice
	{
		public int userID;
		public bool hasPayload;
		public string payload;
	}

	public class MsGameReadyRsp
	{
		public int userID;
		public bool hasPayload;
		public string payload;
	}

	public class MsGameScore
	{
		public int userID;
		public int scoreA;
		public int scoreB;
		public int scoreC;
		public int extend_num;
		public int[] extend;
	}
	public class MsBusiMsg
	{
		public byte targetUserNum;
		/// <summary>
		/// An MsBusiMsg built with new starts with 128 zeroed slots here.
		/// </summary>
		public int[] targetUsers = new int[128];
		public byte flags;
		public int eventID;
		public int msgSize;
		public string msg;
		public bool hasScore;
		MsGameScore score;
	}
	/// <summary>
	/// busiScoresNotify reads a JSON array of these; score is filled from a nested object with
	/// MsGameScore's field names.
	/// </summary>
	public class MsGameScoreNotice
	{
		public int roomID;
		public int roundID;
		public int userID;
		public bool hasPayload;
		public string payload;
		public MsGameScore score;
	}

	/// <summary>
	/// Filled from "tRsp" of gameStartNotify.
	/// </summary>
	public class MsGameStartNotice
	{
		public int roomID;
		public int roundID;
		public int userID;
		public bool hasPayload;
		public string payload;
	}

	public class MsLobbyServInfo
	{
		public int gameID;
		public int fieldID;
		public int version;
	}

	public class MsServInfo
	{
		public string ip;
		public int port;
		public int serverID;
		public int userCount;
	}
	public class MsLobbyServInfoRsp
	{
		public int serverCount;
		MsServInfo[] serverInfoList = new MsServInfo[2];
	}
	public class MsLogin
	{
		public int userID;
		public int gameID;
		public int gameVersion;
		public string app_key;
		public int serverID;
		public string userToken;
	}
	/// <summary>
	/// Filled from "tRsp" of loginResponse; MsLogoutRsp below is read the same way for
	/// logoutResponse.
	/// </summary>
	public class MsLoginRsp
	{
		public int status;
		public int userID;
		public string name;
		public string avatar;
	}
	public class MsLogoutRsp
	{
		public int status;
	}

	public class MsMatchRobotNotify
	{
		public int count;
	}

	public class MsRegist
	{
		public string MAC;
		public string deviceID;
		public string channel;
		public string pid;
	}

	public class MsRegistRsp
	{
		public int status;
		public int userID;
		public string token;
	}
	public class MsRobotInfo
	{
		public int userId;
		public int value;
	}
	public class MsRobotScore
	{
		public int userId;
		public int roomId;
		public int a;
		public int b;
		public int c;
		public int exNum;
		/// <summary>
		/// An MsRobotScore built with new starts with 10 zeroed slots here.
		/// </summary>
		public int[] exten = new int[10];
	}
	public class MsRoomCreate
	{
		public int maxUsers;
		public int flags;
		public string roomName;
		public string payload;
	}
	/// <summary>
	/// Filled from "tRsp" of roomCreateResponse.
	/// </summary>
	public class MsRoomCreateRsp
	{
		public int status;
		public int roomID;
		public string msg;
	}
	public class MsRoomJoin
	{
		public int fieldID;
		public int flags;
		public string roomName;
		public string payload;
	}
	public class MsRoomJoinNotice
	{
		public int userID;
		public int roomID;
		public string userName;
		public string headerUri;
	}
	public class MsRoomJoinRsp
	{
		public int status;
		public int roomID;
		public string msg;
		/// <summary>
		/// Filled from a JSON array whose elements use UserInfo's field names.
		/// </summary>
		public UserInfo[] roomUserInfoList;
	}
	public class MsRoomLeave
	{
		public string payload;
	}
	/// <summary>
	/// Read from "tRsp" for roomPeerLeaveNotify.
	/// </summary>
	public class MsRoomLeaveNotice
	{
		public int userID;
		public int roomID;
	}
	public class MsRoomLeaveRsp
	{
		public int status;
		public int roomID;
		public string msg;
	}
	//用户属性同步信息
    public class MsUserSyncStatus
    {
        /// <summary>
        /// Used both as the element type of the roomStatusSyncNotify array and on its own for
        /// gamePeerActionNotify.
        /// </summary>
        public int roomId;
        public int userID;
        public int ownerId;
        public int roleId;
        public int status;
        public int flags;
    }

    public class UserInfo
    {
        public int userId;
        public int roleID;
        public int state;
        public bool isRobot;
        public int grade;
        public int ownerId;
    }
}
