namespace IXNOLIX.Engine
{
	/// <summary>
	/// Hour0..Hour7 are the story's difficulty by progress (their value is the hour number).
	/// Values below HourL0 can be fixed on the game state; Count means "not fixed". Novice and
	/// Easy are the first two hours.
	/// </summary>
	public enum Difficulty : byte
	{
		Hour0,
		Hour1,
		Hour2,
		Hour3,
		Hour4,
		Hour5,
		Hour6,
		Hour7,

		ArenaEasy,
		ArenaNormal,
		ArenaHard,
		ArenaInsane,

		HourL0,
		Count,

		Novice = Hour0,
		Easy = Hour1,
	}
}
