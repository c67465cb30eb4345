/// <summary>
/// 对战同步的操作码（TallaRenControlPlayer.GetOperationMsg 按数值解析）
/// </summary>
public enum Operation
{
	/// <summary>
	/// The explicit numbers are what gets parsed, so a new operation needs a new, unused number.
	/// </summary>
	TurnLeft = 0,
	TurnRight = 1,
	Jump = 2,
	Roll = 3,
	LeftImpect = 4,
	RightImpect = 5,
	SlowDown = 6
}

public enum PVPMode
{
	None,
	RealPVP,
	FakePVP
}

public enum PVPTYPE
{
	FREE,
	SPORT,
	RACE
}
