namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	/// <summary>
	/// Names MovieTheatre rolls through its credits. None ship with the game, so every name line
	/// shows the theatre's fallback name.
	/// </summary>
	static class BackerStrings
	{
		public static readonly string[] backers = new string[0];
	}
}
