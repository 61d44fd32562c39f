namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// The byte value indexes the 12×12 target and damage tables in TeamHelpers, so values stay
	/// below 12 and Arena1..Arena4 stay contiguous. The later names are other spellings of the
	/// same teams.
	/// </summary>
	public enum Team : byte
	{
		None = 0,
		Evil = 1,
		Good = 2,
		EvilButLazy = 3,
		Hazard = 4,
		TagAlong = 5,
		Civilian = 6,
		Dummy = 7,
		Arena1 = 8,
		Arena2 = 9,
		Arena3 = 10,
		Arena4 = 11,

		Bad = Evil,
		HiddenEnemy = Evil,
		MotorCity = Evil,
		Heroes = Good,
		Friendly = Good,
		Player = Good,
		Player1 = Good,
		Player2 = Good,
		PlayerTeam = Good,
		players = Good,
		Training = Dummy,
	}
}
