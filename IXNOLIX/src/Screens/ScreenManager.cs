/*
 * Keeps an ordered stack of GameScreen objects in which index 0 is the bottom and the last entry
 * is the topmost. Update walks the stack from the top down: only active screens can take focus,
 * and each screen is told whether a screen above it already has focus or covers it. Draw renders
 * the non-modal screens through the TV camera, then any TV menu and dialogue, then the modal
 * screens, and afterwards draws the backdrop, mouse cursor and optional debug list through the
 * root camera. LoadContent must run before Draw, because the draw context, backdrop and cursor are
 * created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.GlobalInput;
using GlobalInput = Common.GlobalInput;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI;
using IXNOLIX.Screens.Modals;
using Color = Microsoft.Xna.Framework.Color;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace IXNOLIX.Screens
{
	public class ScreenManager
	{
		/// <summary>
		/// Static switch that gates both cursor tracking in Update and cursor drawing in Draw.
		/// </summary>
		public static bool mouseEnabled = true;

		private readonly List<GameScreen> screens = new List<GameScreen>();
		/// <summary>
		/// Scratch copy rebuilt every Update, so screens may add or remove screens while the pass
		/// runs without disturbing the loop.
		/// </summary>
		private readonly List<GameScreen> screensToUpdate = new List<GameScreen>();

		private readonly UIContext context;
		private readonly Definitions definitions;
		private readonly LocalSettings localSettings;
		public CustomDrawContext drawContext;
		private SpriteBatch spriteBatch;

		private Effect shadowMaskEffect;

		private readonly DialogueDrawer dialogueDrawer;
		private readonly LocalContext dialogueUpdateContext;
		public readonly IXNOLIXGame game;

		private bool drawScreenList;
		/// <summary>
		/// Set by LoadContent; afterwards AddScreen and RemoveScreen load and unload screen content
		/// immediately.
		/// </summary>
		private bool isContentLoaded;

		/// <summary>
		/// currentInput is read at the start of Update and copied here at the end, so HandleInput
		/// can compare this frame's input with the previous one.
		/// </summary>
		public static MultiInputState lastInput;
		public static MultiInputState currentInput;

		public int Count { get { return screens.Count; } }

		public bool HasModal
		{
			get
			{
				// Counts a modal regardless of its transition state, so a hidden or exiting modal
				// still makes this true.
				foreach ( var screen in screens )
				{
					if ( screen is IAmAModalScreen )
						return true;
				}
				return false;
			}
		}

		public void DismissModal()
		{
			// Dismisses every modal on the stack, not just the topmost, working from the top down.
			for (int i = screens.Count - 1; i >= 0; i--)
			{
				if ( screens[i] is IAmAModalScreen )
				{
					( ( IAmAModalScreen ) screens[i] ).Dismiss();
				}
			}
		}

		public SpriteBatch SpriteBatch
		{
			get { return spriteBatch; }
		}

		private Pixel3D.Animations.AnimationPlayer backdrop;

		private Animation cursor;
		private Animation cursorClick;
		private Position mousePosition;
		private Pixel3D.Animations.AnimationPlayer mousePlayer;

		/// <summary>
		/// Advanced once per Update; lastMouseInput holds the frame of the last cursor move or
		/// left-button hold and decides cursor visibility.
		/// </summary>
		public int frameCounter;
		public int lastMouseInput;

		public ScreenManager(IXNOLIXGame game, UIContext context, Definitions definitions, LocalSettings localSettings)
		{
			this.game = game;
			this.context = context;
			this.definitions = definitions;
			this.localSettings = localSettings;

			// Used only to feed dialogue updates while the current level is a TV menu.
			dialogueUpdateContext = new LocalContext( localSettings, game.gameStateManager, null, new InstanceNetworkDetector( game ) );
			dialogueDrawer = new DialogueDrawer();
		}

		public void LoadContent(FadeEffect fadeEffect, SpriteFont defaultFont, SpriteFont thinFontJP, AchievementStore achievementStore)
		{
			isContentLoaded = true;
			ContentManager content = game.Content;
			spriteBatch = new SpriteBatch(game.GraphicsDevice);
			shadowMaskEffect = content.Load<Effect>("ShadowMaskEffect");

			// A 1x1 white texture handed to the draw context for solid-colour drawing.
			Texture2D white = new Texture2D(game.GraphicsDevice, 1, 1);
			white.SetData(new Color[] { Color.White });
			drawContext = new CustomDrawContext(definitions, localSettings, achievementStore, spriteBatch, null, shadowMaskEffect, fadeEffect, content.Load<Effect>("Doctor"), defaultFont, thinFontJP, white);

			// UpdateMouse switches the cursor player between these two animations.
			cursor = context.definitions.hud[new TagSet("cursor")];
			cursorClick = context.definitions.hud[new TagSet("cursor", "click")];
			mousePlayer = new Pixel3D.Animations.AnimationPlayer(cursor);

			backdrop = new Pixel3D.Animations.AnimationPlayer( context.definitions.hud[new TagSet( "tv", "transparent" )] );

			// Screens added before content was loaded get their content here; later additions load
			// it in AddScreen.
			foreach (GameScreen screen in screens)
				screen.LoadContent();
		}

		public void UnloadContent()
		{
			foreach (GameScreen screen in screens)
				screen.UnloadContent();
		}

		public void Update(GameMenu gameMenu, GameTime gameTime, Camera rootCamera)
		{
			// Alt+S in display dev mode flips the debug screen list drawn at the end of Draw.
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Microsoft.Xna.Framework.Input.Keys.S, GlobalInput.Modifiers.Alt, "Draw screen list", ref drawScreenList);

			frameCounter++;

			backdrop.Tick();
			if ( mouseEnabled )
				UpdateMouse( rootCamera );

			currentInput = InputMapping.GetMultiInputState( context.localSettings, false, null );

			IXNOLIXGameState state = game.gameStateManager.GameState;
			if ( state.currentLevelBehaviour != null && state.currentLevelBehaviour.IsTvMenu )
			{
				dialogueUpdateContext.FillLocalUpdateContext( state, currentInput, lastInput, true );
				dialogueDrawer.Update( state.typeSpeed, context.audioPlayer, true, state.dialogue, game.definitions, context.localSettings.language );
			}

			screensToUpdate.Clear();

			// Collects screens from the bottom up and stops at the first exiting screen that is
			// still visible. For example, [A, B exiting and transitioning, C] yields [A, B], so C
			// skips this frame.
			foreach ( GameScreen screen in screens )
			{
				screensToUpdate.Add( screen );

				if ( screen.IsExiting && screen.ScreenTransition != ScreenTransition.Hidden )
					break;
			}

			// If the game window is inactive, no screen receives input.
			bool otherScreenHasFocus = !game.IsActive;
			bool coveredByOtherScreen = false;

			while ( screensToUpdate.Count > 0 )
			{
				// Get the topmost screen
				GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
				screensToUpdate.RemoveAt( screensToUpdate.Count - 1 );

				// Exiting screens are still updated so they can finish their transition, but they
				// are not given input.
				screen.Update( gameMenu, gameTime, otherScreenHasFocus, coveredByOtherScreen );
				if ( screen.ScreenTransition == ScreenTransition.Active )
				{
					if ( !otherScreenHasFocus )
					{
						if ( !screen.IsExiting )
							screen.HandleInput( gameMenu, currentInput, lastInput );

						// An active HUD handles input yet leaves focus to the screens below it.
						if ( !screen.IsHUD )
							otherScreenHasFocus = true;
					}

					// An active popup does not mark lower screens as covered. For example, with
					// [Game, Pause popup], Pause takes the input, and Game is updated with focus
					// taken but coveredByOtherScreen false.
					if ( !screen.IsPopup )
						coveredByOtherScreen = true;
				}
			}
			lastInput = currentInput;
		}

		public void Draw( DrawableGameMenu gameMenu, GameTime gameTime, Camera rootCamera, Camera tvCamera )
		{
			Engine.Levels.LevelBehaviour levelBehaviour = game.gameStateManager.GameState.currentLevelBehaviour;

			//
			//TV dialog and utilities
			//
			if ( tvCamera.IsViewportValid )
			{
				drawContext.GraphicsDevice.Viewport = tvCamera.Viewport;
				// Non-modal screens draw first, bottom up, so the TV menu, dialogue and modals
				// that follow appear above them.
				foreach ( GameScreen screen in screens )
				{
					if ( screen.ScreenTransition != ScreenTransition.Hidden && !( screen is IAmAModalScreen ) )
					{
						// These screen types, and character select in arena mode, draw with a zero
						// world target; all others use a one-unit Y offset.
						bool tvZero = screen is OptionsScreen || screen is LobbyScreen || screen is NameEntryScreen || screen is LicensorScreen
							   || screen is WarningScreen || screen is ControllerScreen || screen is SaveGameScreen || screen is PauseScreen || screen is ArenaSelectScreen;
						var charSelect = screen as CharacterSelectScreen;
						if ( charSelect != null && charSelect.GameType == GameType.Arena )
						{
							tvZero = true;
						}
						if ( tvZero )
						{
							tvCamera.WorldTarget = Position.Zero;
						}
						else
						{
							//tweaked for the incredibly slightly off angle
							tvCamera.WorldTarget = new Position( 0, 1, 0 );
						}

						screen.Draw( gameMenu, gameTime, tvCamera );
						// Reset after each screen, so the next screen starts from zero.
						tvCamera.WorldTarget = Position.Zero;

						// Matches the early stop in Update, so screens above an exiting, visible
						// screen are not drawn here; the modal pass below has no such stop.
						if ( screen.IsExiting && screen.ScreenTransition != ScreenTransition.Hidden )
							break;
					}
				}

				if ( levelBehaviour != null && levelBehaviour.IsTvMenu )
				{
					drawContext.Begin( tvCamera );

					levelBehaviour.DrawTvMenu( drawContext );
					dialogueDrawer.Draw( drawContext, rootCamera, new Position( -175, 27, 0 ), localSettings.language );

					drawContext.End();
				}

				foreach ( GameScreen screen in screens )
				{
					if ( screen.ScreenTransition != ScreenTransition.Hidden && screen is IAmAModalScreen )
					{
						screen.Draw( gameMenu, gameTime, tvCamera );
					}
				}
			}

			if ( rootCamera.IsViewportValid )
			{
				drawContext.GraphicsDevice.Viewport = rootCamera.Viewport;
				drawContext.Begin( rootCamera );

				// Counts the non-HUD screens. With only a HUD on the stack and no TV menu, the
				// backdrop is skipped.
				int drawn = screens.Count;
				for ( int j = 0; j < screens.Count; j++ )
				{
					if ( screens[j] is HUD )
						drawn--;
				}
				const int standardWidth = 464;
				var backdropTopLeftPosition = new Vector2( standardWidth, 512 );
				bool tv = levelBehaviour != null && levelBehaviour.IsTvMenu;
				var rect = CreateNativeCenterRectangle( rootCamera.ContentSize );
				// Places the backdrop relative to the native centre rectangle and the camera
				// content target, shifted by (464, 512). For example, a content size of 640x360
				// gives a rectangle corner of (140, 68) before the target and shift are
				// subtracted.
				var backdropTopLeft = new Vector2( rect.X - rootCamera.ContentTargetInPixels.X, rect.Y - rootCamera.ContentTargetInPixels.Y ) - backdropTopLeftPosition;
				// Nothing is drawn unless the backdrop frame's first layer resolves to a sprite.
				if ( backdrop.CurrentFrame.layers[0].spriteRef.ResolveBestEffort( out Sprite backdropSprite ) )
				{
					if ( tv || drawn > 0 )
						drawContext.SpriteBatch.Draw( backdropSprite.texture, backdropTopLeft, backdropSprite.sourceRectangle, Color.White );
				}
				if ( mouseEnabled )
					DrawMouseCursor();

				if ( drawScreenList )
				{
					var bounds = rootCamera.DisplayBounds;
					var origin = new Vector2( bounds.Left + 3, rootCamera.DisplayBounds.Top );
					var text = string.Join( "\n", screens );

					// Black copies offset by one pixel in four directions outline the white text
					// drawn last; each screen is listed by its ToString.
					drawContext.SpriteBatch.DrawString( context.defaultFont, text, origin + new Vector2( 1, 0 ), Color.Black );
					drawContext.SpriteBatch.DrawString( context.defaultFont, text, origin + new Vector2( -1, 0 ), Color.Black );
					drawContext.SpriteBatch.DrawString( context.defaultFont, text, origin + new Vector2( 0, 1 ), Color.Black );
					drawContext.SpriteBatch.DrawString( context.defaultFont, text, origin + new Vector2( 0, -1 ), Color.Black );
					drawContext.SpriteBatch.DrawString( context.defaultFont, text, origin, Color.White );
				}

				drawContext.End();
			}
		}

		/// <summary>
		/// Adds a new screen to the screen manager.
		/// </summary>
		public void AddScreen( GameScreen screen, PlayerIndex? controllingPlayer = null)
		{
		    // IsExiting is cleared so that a screen which was exiting can be added again; the new
		    // screen becomes the topmost.
		    screen.ControllingPlayer = controllingPlayer;
		    screen.ScreenManager = this;
		    screen.IsExiting = false;

		    // If we have a graphics device, tell the screen to load content.
		    if ( isContentLoaded )
		    {
		        screen.LoadContent();
		    }

		    screens.Add( screen );
		}

		/// <summary>
		/// Removes a screen from the screen manager. You should normally
		/// use GameScreen.ExitScreen instead of calling this directly, so
		/// the screen can gradually transition off rather than just being
		/// instantly removed.
		/// </summary>
		public void RemoveScreen( GameScreen screen )
		{
			// If we have a graphics device, tell the screen to unload content.
			if (isContentLoaded)
			{
				screen.UnloadContent();
			}

			// Called after UnloadContent; removing the screen from screensToUpdate as well keeps
			// it from being updated later in the current pass.
			screen.OnRemoved();

			screens.Remove( screen );
			screensToUpdate.Remove( screen );

			// Emptying the stack this way clears the menu music; RemoveAllScreens leaves the music
			// unchanged.
			if ( screens.Count == 0 )
				MusicManager.SetMenuMusic( null, true, false );
		}

		/// <summary>
		/// Unloads every screen first, then calls OnRemoved on each, then empties both lists.
		/// </summary>
		public void RemoveAllScreens()
		{
			// If we have a graphics device, tell the screens to unload content.
			if ( isContentLoaded )
			{
				// Tell each of the screens to unload their content.
				foreach ( GameScreen screen in screens )
				{
					screen.UnloadContent();
				}
			}

			foreach ( GameScreen screen in screens )
			{
				screen.OnRemoved();
			}

			screens.Clear();
			screensToUpdate.Clear();
		}

		public bool HasScreen<T>() where T : GameScreen
		{
			return HasScreen( typeof( T ) );
		}

		public bool HasScreen( Type type )
		{
			foreach ( GameScreen screen in screens )
			{
				// Requires an exact type match, so subclasses of the requested type are not
				// counted.
				if ( screen.GetType() == type )
					return true;
			}
			return false;
		}

	    public static Rectangle CreateNativeCenterRectangle( Point size )
	    {
	        // A 360x224 rectangle centred on size; for 640x360 this gives X = 320 - 180 = 140 and
	        // Y = 180 - 112 = 68.
	        return new Rectangle( size.X / 2 - 180, size.Y / 2 - 112, 360, 224 );
	    }

		private void UpdateMouse(Camera rootCamera)
		{
			// Maps the mouse to world coordinates at zero depth, then offsets it by +4 X and -3 Y;
			// a moved cursor resets the idle timer.
			var mouseCoordinates = rootCamera.ScreenToWorldZero( GlobalInput.Input.MousePosition );
			var position = mouseCoordinates.AsPosition();
			position.X += 4;
			position.Y -= 3;
			if (position != mousePosition)
			{
				mousePosition = position;
				lastMouseInput = frameCounter;
			}

			if ( GlobalInput.Input.IsLeftMouseDown )
			{
				// Holding the left button shows the click animation and also counts as input;
				// SetWithoutRestart switches animations without restarting them.
				mousePlayer.SetWithoutRestart( cursorClick );
				lastMouseInput = frameCounter;
			}
			else if (mousePlayer.animation != cursor)
			{
				mousePlayer.SetWithoutRestart(cursor);
			}
			mousePlayer.Tick();
		}

		private void DrawMouseCursor()
		{
			if ( mousePlayer.animation == null )
				return;

			const int FPS = 60;
			// The cursor shows for 120 Update frames after the last input. For example, with
			// lastMouseInput = 100 it is drawn through frame 220.
			if (frameCounter <= lastMouseInput + (FPS * 2))
			{
				Sprite sprite;
				if (mousePlayer.CurrentFrame.layers[0].spriteRef.ResolveBestEffort(out sprite))
				{
					drawContext.DrawWorld(sprite, mousePosition, Color.White, false);
				}
			}
		}

		public LocalScreen GetPureLocalScreen()
		{
			// Returns the lowest pure local screen on the stack, or null if there is none;
			// HasPureLocalScreen applies the same test and returns a bool.
			foreach ( GameScreen screen in screens )
			{
				LocalScreen ls = screen as LocalScreen;
				if (ls != null && ls.IsAPureLocalScreen)
					return ls;
			}
			return null;
		}

		public bool HasPureLocalScreen()
		{
			foreach ( GameScreen screen in screens )
			{
				var ls = screen as LocalScreen;
				if ( ls != null && ls.IsAPureLocalScreen )
					return true;
			}
			return false;
		}
	}
}
