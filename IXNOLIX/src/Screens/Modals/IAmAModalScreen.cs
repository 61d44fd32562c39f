namespace IXNOLIX.Screens.Modals
{
	/// <summary>
	/// A modal screen is drawn over the TV menu and can be dismissed from outside.
	/// </summary>
	public interface IAmAModalScreen
	{
		void Dismiss();
	}
}
