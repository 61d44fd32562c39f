using fwd.rollback;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Screens
{
	/// <summary>
	/// One layer of the ScreenManager's stack. A screen leaves by setting IsExiting; it is taken
	/// off the stack at its next Update.
	/// </summary>
	public abstract class GameScreen
	{
		public PlayerIndex? ControllingPlayer { get; set; }
		public ScreenManager ScreenManager { get; set; }
		public bool IsExiting { get; set; }
		public ScreenTransition ScreenTransition { get; private set; }

		/// <summary>
		/// A HUD screen handles input without taking it from the screens beneath.
		/// </summary>
		public virtual bool IsHUD { get { return false; } }

		/// <summary>
		/// A popup leaves the screens beneath it uncovered.
		/// </summary>
		public virtual bool IsPopup { get { return false; } }

		public virtual void LoadContent() { }
		public virtual void UnloadContent() { }
		public virtual void OnRemoved() { }

		/// <summary>
		/// Runs every frame, focused or not: a covered screen is hidden, any other is active.
		/// </summary>
		public virtual void Update( GameMenu gameMenu, GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen )
		{
			if ( IsExiting )
			{
				ScreenTransition = ScreenTransition.Hidden;
				ScreenManager.RemoveScreen( this );
			}
			else
			{
				ScreenTransition = coveredByOtherScreen ? ScreenTransition.Hidden : ScreenTransition.Active;
			}
		}

		/// <summary>
		/// Called only while the screen has the focus.
		/// </summary>
		public virtual void HandleInput( GameMenu gameMenu, MultiInputState input, MultiInputState lastInput ) { }

		public virtual void Draw( DrawableGameMenu gameMenu, GameTime gameTime, Camera camera ) { }
	}
}
