/*
 * Declares a screen type whose behaviour comes wholly from GameScreen.
 */
namespace IXNOLIX.Screens
{
	public class OptionsScreen : GameScreen
	{
	}
}
