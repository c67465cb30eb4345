// JSON object for Java MsApi
namespace TallaRen
{
	public class MsSettlementNotify
	{
		public int roundId;
		public int scoreCount;
		MsRobotScore[] scores = new MsRobotScore[32];
	}


	/// <summary>
	/// Deserialized from "tRsp" of busiMsgNotify; callback forwards it only when payload is
	/// non-empty.
	/// </summary>
	public class MsBusiMsgRsp
	{
		public int userID;
		public byte flags;
		public int eventID;
		public int payloadSize;
		public bool hasPayload;
		public string payload;
		public bool hasScore;
		MsGameScoreNotice score;
	}
}
