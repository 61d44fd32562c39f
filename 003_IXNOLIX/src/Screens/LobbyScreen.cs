namespace IXNOLIX.Screens
{
	public class LobbyScreen : GameScreen
	{
	}
}
