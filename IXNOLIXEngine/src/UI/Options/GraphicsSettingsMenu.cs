/*
 * Keeps a pending copy of screen mode, resolution, damage display and vsync, edits it from six
 * rows, and writes it to LocalSettings only when Apply is chosen. On rows 0 to 3, select steps a
 * value forward and cancel steps it back, while a call with index -1 acts on the parent's current
 * row. Leaving is refused while pending values differ from the stored ones. ApplyChanges records
 * the stored resolution and screen mode first, so that RevertToPreviousGraphics can restore them.
 * GraphicsDidChange flags a change reported by ApplyGraphicsSettings until AcceptGraphicsChanges
 * or a revert clears it.
 */
using System.Collections.Generic;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.UI.Options
{
	public class GraphicsSettingsMenu : IDrawableGameMenuHost, IAbandonChanges
	{
		static readonly TagSet GraphicsSettingsTags = new TagSet(Symbols.GraphicsSettings);

		static readonly TagSet FullScreenTags = new TagSet(Symbols.FullScreen);
		static readonly TagSet WindowedScreenTags = new TagSet(Symbols.Windowed);
		static readonly TagSet VsyncOnTags = new TagSet(Symbols.VsyncOn);
		static readonly TagSet VsyncOffTags = new TagSet(Symbols.VsyncOff);
		static readonly TagSet RetrosityOnTags = new TagSet(Symbols.RetrosityOn);
		static readonly TagSet RetrosityOffTags = new TagSet(Symbols.RetrosityOff);

		static readonly TagSet ApplyChangesTags = new TagSet(Symbols.ApplyChanges);
		static readonly TagSet ResetToDefaultsTags = new TagSet(Symbols.ResetToDefaults);

		static readonly TagSet DisplayDamageOnTags = new TagSet(Symbols.DisplayDamageOn);
		static readonly TagSet DisplayDamageOffTags = new TagSet(Symbols.DisplayDamageOff);

		readonly GameMenu parent;
		readonly OptionsMenu optionsMenu;

		/// <summary>
		/// Modes from GraphicsDeviceHelpers that the resolution row steps through; displayModeIndex
		/// is the current position in this list.
		/// </summary>
		readonly List<DisplayMode> displayModes;
		int retrosityMaxZoom;
		int retrosityCurrentZoom;
		int displayModeIndex;

		/// <summary>
		/// Pending values that the rows show and edit; LocalSettings changes only when they are
		/// applied.
		/// </summary>
		bool isFullScreen;
		/// <summary>
		/// No row edits this value here, so it is compared and saved with the value the constructor
		/// gave.
		/// </summary>
		bool retrosity;
		bool vsync;
		bool displayDamage;
		ushort screenWidth;
		ushort screenHeight;
		
		/// <summary>
		/// Stored values from just before the last ApplyChanges, restored by
		/// RevertToPreviousGraphics.
		/// </summary>
		ushort previousWidth;
		ushort previousHeight;
		bool previousIsFullScreen;
		
		public bool IsActive
		{
			get { return true; }
		}

		public Position Position
		{
			get { return optionsMenu.Position; }
		}

		public int Width
		{
			get { return optionsMenu.Width; }
		}

		public int Height
		{
			get { return optionsMenu.Height; }
		}

		public bool DeferLayout
		{
			get { return false; }
		}

		public int ItemsPerPage
		{
			get { return 6; }
		}

		/// <summary>
		/// Six rows: screen mode, resolution, damage display, vsync, Apply and Reset.
		/// </summary>
		public int GetCount(Definitions definitions)
		{
			return 6;
		}

		public bool IsCircular
		{
			get { return false; }
		}

		public bool UseLeftRightNavigation
		{
			get { return false; }
		}

		public bool UseLeftRightSelection
		{
			get { return true; }
		}

		public bool UseDefaultPagingInput
		{
			get { return false; }
		}

		public bool ShouldDrawCaret(int itemIndex)
		{
			return true;
		}

		public TransitionDirection? Transition
		{
			get { return null; }
		}

		public bool HasBackground
		{
			get { return true; }
		}

		public bool GraphicsDidChange { get; private set; }

		/// <summary>
		/// The starting mode is the first one that matches the given width and height. With no
		/// match the index stays 0, but the row still shows the given size. For example, 1000x700
		/// missing from the list shows as 1000x700, and in a list of two or more the first step
		/// forward lands on mode 1.
		/// </summary>
		public GraphicsSettingsMenu(GameMenu parent, OptionsMenu optionsMenu, bool isFullScreen, bool retrosity, bool displayDamage, bool vsync, ushort screenWidth, ushort screenHeight)
		{
			this.parent = parent;
			this.optionsMenu = optionsMenu;
			this.displayModes = GraphicsDeviceHelpers.GetDisplayModes();
			this.displayModeIndex = 0;
			
			this.isFullScreen = isFullScreen;
			this.retrosity = retrosity;
			this.vsync = vsync;
			this.displayDamage = displayDamage;
			this.screenWidth = screenWidth;
			this.screenHeight = screenHeight;
			
			for (int i = 0; i < displayModes.Count; i++)
			{
				var dm = displayModes[i];

				if (dm.Width == screenWidth && dm.Height == screenHeight)
				{
					this.displayModeIndex = i;
					break;
				}
			}
		}

		public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
		{
			Language lang = drawContext.localSettings.language;

			title = drawContext.definitions.GetSingleStringUppercase(GraphicsSettingsTags, lang);
			color = NESColors.ColumbiaBlue;
			return true;
		}

		public void Update(IReadOnlyContext context, Definitions definitions)
		{

		}

		/// <summary>
		/// Rows 0 to 3 show pending values, with the resolution written as "{width}x{height}", e.g.
		/// "1280x720". Rows 4 and 5 are actions drawn in Columbia blue.
		/// </summary>
		public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
		{
			Language lang = drawContext.localSettings.language;

			Position p = itemPosition;
			p.Y -= 19;
			Color c = NESColors.White;

			switch (itemIndex)
			{
				case 0:
					TagSet screenModeTag = isFullScreen ? FullScreenTags : WindowedScreenTags;
					string screenMode = drawContext.definitions.GetSingleString(screenModeTag, lang);
					drawContext.DrawString(drawContext.defaultFont, screenMode, p.ToDisplay, c);
					break;
				
				case 1:
					string resolution = string.Format("{0}x{1}", screenWidth, screenHeight);
					drawContext.DrawString(drawContext.defaultFont, resolution, p.ToDisplay, c);
					break;

				case 2:
					TagSet tags = displayDamage ? DisplayDamageOnTags : DisplayDamageOffTags;
					string damage = drawContext.definitions.GetSingleString(tags, lang);
					drawContext.DrawString(drawContext.defaultFont, damage, p.ToDisplay, c);
					break;

				case 3:
					TagSet vsyncTags = vsync ? VsyncOnTags : VsyncOffTags;
					string vsyncText = drawContext.definitions.GetSingleString(vsyncTags, lang);
					drawContext.DrawString(drawContext.defaultFont, vsyncText, p.ToDisplay, c);
					break;

				case 4:
					string applyChanges = drawContext.definitions.GetSingleString(ApplyChangesTags, lang);
					drawContext.DrawString(drawContext.defaultFont, applyChanges, p.ToDisplay, NESColors.ColumbiaBlue);
					break;

				case 5:
					string resetToDefault = drawContext.definitions.GetSingleString(ResetToDefaultsTags, lang);
					drawContext.DrawString(drawContext.defaultFont, resetToDefault, p.ToDisplay, NESColors.ColumbiaBlue);
					break;
			}

			itemPosition.Y -= 15;
			return p;
		}


		/// <summary>
		/// With index -1, the parent's current row decides: Apply at 4, Reset at 5, and the
		/// negative cue with false anywhere else. After an action, -1 matches no case below, so the
		/// method returns true. Indices 0 to 3 step their value forward: the toggles flip, and the
		/// resolution moves to the next mode.
		/// </summary>
		public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			if (itemIndex == -1)
			{
				switch (parent.itemIndex)
				{
					case 4:
						ApplyChanges(context);
						break;

					case 5:
						ResetToDefaults(context);
						break;

					default:
						audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
						return false;
				}
			}
			switch (itemIndex)
			{
				case 0:
					ToggleScreenMode();
					break;

				case 1:
                    NextDisplayMode();
					break;

				case 2:
					ToggleDisplayDamage();
					break;

				case 3:
					ToggleVsync();
					break;
			}
			return true;
		}

		/// <summary>
		/// With index -1, the menu tries to leave and returns false while pending values differ
		/// from the stored ones. Indices 0 to 3 step back: the toggles flip the same way, and the
		/// resolution moves to the previous mode.
		/// </summary>
		public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			if (itemIndex == -1)
			{
				if (!TryAbandonChanges(context, audioPlayer))
				{
					return false;
				}
			}
			switch (itemIndex)
			{
                case 0:
                    ToggleScreenMode();
                    break;

				case 1:
					PreviousDisplayMode();
					break;

				case 2:
					ToggleDisplayDamage();
					break;

				case 3:
					ToggleVsync();
					break;
			}

			return true;
		}

		/// <summary>
		/// Sets IsDirty by comparing every pending value with LocalSettings. A dirty menu plays the
		/// negative cue and stays, and a clean one returns to OptionsMenu. When settings cannot be
		/// read, it returns true without leaving.
		/// </summary>
		bool TryAbandonChanges(IReadOnlyContext context, IAudioPlayer audioPlayer)
		{
			LocalSettings localSettings;
			if (context.TryGetLocalSettings(out localSettings))
			{
				IsDirty = isFullScreen != localSettings.isFullScreen || displayDamage != localSettings.displayDamage || vsync != localSettings.vsync || retrosity != localSettings.retrosity || screenWidth != localSettings.screenWidth || screenHeight != localSettings.screenHeight;

				if (IsDirty)
				{
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
					return false;
				}
				AbandonChanges();
			}
			return true;
		}

		/// <summary>
		/// The cue plays once either way: TryAbandonChanges plays it when it refuses, and this line
		/// plays it when the menu leaves.
		/// </summary>
		public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
		{
			if (TryAbandonChanges(context, audioPlayer))
			{
				audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
			}
		}

		public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
		{

		}

		public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
		{
			return true;
		}

		public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
		{
			return true;
		}

		public Rectangle? GetItemHitZone(Position start, int itemIndex)
		{
			return null;
		}

		/// <summary>
		/// Moves to the next mode, wrapping from the last to the first, and copies its size into
		/// the pending resolution. The mode list must not be empty, or the indexing throws.
		/// </summary>
		void NextDisplayMode()
		{
            int _displayModeIndex = this.displayModeIndex + 1;

            if (_displayModeIndex > this.displayModes.Count - 1)
            {
                _displayModeIndex = 0;
            }
            this.displayModeIndex = _displayModeIndex;

            this.screenWidth = (ushort)this.displayModes[_displayModeIndex].Width;
            this.screenHeight = (ushort)this.displayModes[_displayModeIndex].Height;
        }

		/// <summary>
		/// Moves to the previous mode, wrapping from the first to the last; with 5 modes, index 0
		/// becomes 4.
		/// </summary>
		void PreviousDisplayMode()
		{
            int _displayModeIndex = this.displayModeIndex - 1;
            
            if (_displayModeIndex < 0)
            {
                _displayModeIndex = this.displayModes.Count - 1;
            }
            this.displayModeIndex = _displayModeIndex;

            this.screenWidth = (ushort)this.displayModes[_displayModeIndex].Width;
            this.screenHeight = (ushort)this.displayModes[_displayModeIndex].Height;
        }
        /// <summary>
        /// Toggle between fullscreen and windowed
        /// </summary>
        void ToggleScreenMode()
		{
			isFullScreen = !isFullScreen;
		}

		void ToggleDisplayDamage()
		{
			displayDamage = !displayDamage;
		}

		void ActivateRetrosity()
		{
			this.retrosityMaxZoom = this.displayModes[this.displayModes.Count - 1].Width / 360;
			this.retrosityCurrentZoom = this.displayModes[this.displayModeIndex].Width / 360;
			this.screenWidth = (ushort)(this.retrosityCurrentZoom * 360);
			this.screenHeight = (ushort)(this.retrosityCurrentZoom * 224);
			
		}

		void ToggleVsync()
		{
			vsync = !vsync;
		}

		/// <summary>
		/// Stored resolution and screen mode are captured before being overwritten. The file is
		/// written whether or not ApplyGraphicsSettings reports a change.
		/// </summary>
		void ApplyChanges(IReadOnlyContext context)
		{
			LocalSettings localSettings;
			if (!context.TryGetLocalSettings(out localSettings))
			{
				return;
			}

			previousWidth = localSettings.screenWidth;
			previousHeight = localSettings.screenHeight;
			previousIsFullScreen = localSettings.isFullScreen;

			localSettings.isFullScreen = isFullScreen;
			localSettings.retrosity = retrosity;
			localSettings.displayDamage = displayDamage;
			localSettings.vsync = vsync;
			localSettings.screenWidth = screenWidth;
			localSettings.screenHeight = screenHeight;

			if (localSettings.ApplyGraphicsSettings())
			{
				GraphicsDidChange = true;
			}

			localSettings.WriteToFile();
		}

		/// <summary>
		/// Writes defaults straight to the stored settings, then applies and saves them; this
		/// menu's pending fields keep their values.
		/// </summary>
		static void ResetToDefaults(IReadOnlyContext context)
		{
			LocalSettings localSettings;
			if (!context.TryGetLocalSettings(out localSettings))
			{
				return;
			}

			localSettings.SetFirstRunDefaultGraphicsSettings();
			localSettings.ApplyGraphicsSettings();
			localSettings.WriteToFile();
		}

		/// <summary>
		/// Set by TryAbandonChanges and cleared by PreserveChanges.
		/// </summary>
		public bool IsDirty { get; set; }

		/// <summary>
		/// Leaves by resetting the parent and giving it back to OptionsMenu.
		/// </summary>
		public void AbandonChanges()
		{
			parent.Reset();
			parent.host = optionsMenu;
		}

		public void PreserveChanges()
		{
			IsDirty = false;
		}
		public void AcceptGraphicsChanges()
		{
			GraphicsDidChange = false;
		}

		/// <summary>
		/// The revert goes through ApplyChanges, which records the current stored values as the new
		/// previous ones, so a second revert returns to the settings just left. GraphicsDidChange
		/// is cleared after the apply because ApplyChanges may set it again.
		/// </summary>
		public void RevertToPreviousGraphics(IReadOnlyContext context)
		{
			isFullScreen = previousIsFullScreen;
			screenWidth = previousWidth;
			screenHeight = previousHeight;
			ApplyChanges(context);
			GraphicsDidChange = false;
		}

		/// <summary>
		/// Changes only the pending size and leaves displayModeIndex as it was, so the next step
		/// moves from the old mode.
		/// </summary>
		public void SetScreenDimensionsExternally(ushort width, ushort height)
		{
			this.screenWidth = width;
			this.screenHeight = height; 
		}
	}
}
