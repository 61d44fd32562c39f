using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Screens
{
	/// <summary>
	/// Draws over the world what the game state shows its players: the level's pop-ups, each
	/// player's pause menu, with its yes/no question while one is asked, and the line of dialogue
	/// being typed (the screen manager shows it on TV menus).
	/// </summary>
	public class HUD : GameScreen
	{
		private readonly DrawableGameMenu yesNo = new DrawableGameMenu { host = new YesNoMenu( new Position( -38, 30, 0 ) ) };
		private readonly DialogueDrawer dialogueDrawer = new DialogueDrawer();

		public override bool IsHUD { get { return true; } }

		public override void Update( GameMenu gameMenu, GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen )
		{
			base.Update( gameMenu, gameTime, otherScreenHasFocus, coveredByOtherScreen );
			IXNOLIXGameState gameState = ScreenManager.game.gameStateManager.GameState;
			dialogueDrawer.Update( gameState.typeSpeed, null, false, gameState.dialogue, ScreenManager.game.definitions, ScreenManager.drawContext.localSettings.language );
		}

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
			if ( !gameState.currentLevelBehaviour.IsTvMenu )
				dialogueDrawer.Draw( drawContext, camera, new Position( -175, 27, 0 ), drawContext.localSettings.language );
			drawContext.End();
		}
	}
}
