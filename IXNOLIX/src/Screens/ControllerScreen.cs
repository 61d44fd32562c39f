/*
 * An empty GameScreen subclass that inherits all base screen behaviour unchanged.
 */
namespace IXNOLIX.Screens
{
	public class ControllerScreen : GameScreen
	{
	}
}
