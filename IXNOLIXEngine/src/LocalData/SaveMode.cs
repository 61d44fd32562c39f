namespace IXNOLIX.Engine.LocalData
{
	/// <summary>
	/// What the current save slot is used for: a local story game, or joining someone else's game
	/// online (which merges backpacks instead of overwriting them).
	/// </summary>
	public enum SaveMode
	{
		Story,
		OnlineJoin,
	}
}
