using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Screens
{
	/// <summary>
	/// Draws over the world what the game state shows its players: the level's pop-ups and each
	/// player's pause menu, with its yes/no question while one is asked.
	/// </summary>
	public class HUD : GameScreen
	{
		private readonly DrawableGameMenu yesNo = new DrawableGameMenu { host = new YesNoMenu( new Position( -38, 30, 0 ) ) };

		public override bool IsHUD { get { return true; } }

		public override void Draw( DrawableGameMenu gameMenu, GameTime gameTime, Camera camera )
		{
			IXNOLIXGameState gameState = ScreenManager.game.gameStateManager.GameState;
			CustomDrawContext drawContext = ScreenManager.drawContext;
			drawContext.Begin( camera );
			gameState.currentLevelBehaviour.DrawOverlays( drawContext );
			foreach ( PauseMenu pauseMenu in gameState.pauseMenus )
			{
				( pauseMenu.gameMenu as DrawableGameMenu )?.Draw( drawContext );
				if ( pauseMenu.IsModalActive )
				{
					yesNo.caretIndex = yesNo.itemIndex = (byte)( pauseMenu.IsModalOnYes ? 0 : 1 );
					yesNo.Draw( drawContext );
				}
			}
			drawContext.End();
		}
	}
}
