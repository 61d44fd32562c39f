namespace IXNOLIX.Screens
{
	/// <summary>
	/// A screen that runs on this machine only. While a pure local screen is open, the input of
	/// the player it serves goes to it and not to the game (see InputMapping).
	/// </summary>
	public abstract class LocalScreen : GameScreen
	{
		public virtual bool IsAPureLocalScreen { get { return true; } }
	}
}
