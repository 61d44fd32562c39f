/*
 * Declares a screen type with an empty body over GameScreen.
 */
namespace IXNOLIX.Screens
{
	public class PauseScreen : GameScreen
	{
	}
}
