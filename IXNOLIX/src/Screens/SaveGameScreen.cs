/*
 * Declares a screen type inheriting everything from GameScreen, adding nothing.
 */
namespace IXNOLIX.Screens
{
	public class SaveGameScreen : GameScreen
	{
	}
}
