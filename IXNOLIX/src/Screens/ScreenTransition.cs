/*
 * Two named values with no explicit numbers, so Active is 0 and Hidden 1.
 */
namespace IXNOLIX.Screens
{
	public enum ScreenTransition
	{
		Active,
		Hidden,
	}
}
