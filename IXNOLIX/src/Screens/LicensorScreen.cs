/*
 * Declares a GameScreen with no members, relying wholly on the base defaults.
 */
namespace IXNOLIX.Screens
{
	public class LicensorScreen : GameScreen
	{
	}
}
