/*
 * Declares a screen type that adds no members to GameScreen.
 */
namespace IXNOLIX.Screens
{
	public class WarningScreen : GameScreen
	{
	}
}
