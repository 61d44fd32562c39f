namespace IXNOLIX.Engine.UI
{
	/// <summary>
	/// Animation state of a character card on the character select screen.
	/// </summary>
	public enum CardState
	{
		Selecting,
		Idle,
		IdleReverse,
		Flip,
		FlipReverse,
	}
}
