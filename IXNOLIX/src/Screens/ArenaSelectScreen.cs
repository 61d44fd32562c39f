/*
 * A GameScreen subclass that adds nothing, so it keeps every base behaviour.
 */
namespace IXNOLIX.Screens
{
	public class ArenaSelectScreen : GameScreen
	{
	}
}
