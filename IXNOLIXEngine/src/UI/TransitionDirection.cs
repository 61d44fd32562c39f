namespace IXNOLIX.Engine.UI
{
	/// <summary>
	/// How a menu slides in and out when shown or hidden.
	/// </summary>
	public enum TransitionDirection
	{
		None,
		LeftToRight,
		RightToLeft,
		PopAway,
	}
}
