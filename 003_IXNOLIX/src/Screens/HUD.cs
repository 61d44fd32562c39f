namespace IXNOLIX.Screens
{
	public class HUD : GameScreen
	{
		public override bool IsHUD { get { return true; } }
	}
}
