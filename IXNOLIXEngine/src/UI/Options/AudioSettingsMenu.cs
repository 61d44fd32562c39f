using System;
using System.Linq;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.UI.Options {
	/// <summary>
	/// NES-style menu for adjusting global audio settings
	/// </summary>
	public class AudioSettingsMenu : IDrawableGameMenuHost, IGameMenuHost, ISubMenu, IResetToDefaults {

		private static readonly TagSet MusicVolumeTags = new TagSet(Symbols.MusicVolume);
		private static readonly TagSet SfxVolumeTags = new TagSet(Symbols.SfxVolume);
		private static readonly TagSet ResetToDefaultsTags = new TagSet(Symbols.ResetToDefaults);
		private static readonly TagSet AudioSettingsTags = new TagSet(Symbols.AudioSettings);

		private static readonly TagSet Volume1Tags = new TagSet(Symbols.Volume1);
		private static readonly TagSet Volume2Tags = new TagSet(Symbols.Volume2);
		private static readonly TagSet Volume3Tags = new TagSet(Symbols.Volume3);
		private static readonly TagSet Volume4Tags = new TagSet(Symbols.Volume4);
		private static readonly TagSet Volume5Tags = new TagSet(Symbols.Volume5);

		private readonly GameMenu parent;
		private readonly OptionsMenu optionsMenu;

		/// <summary>
		/// Whether the menu is in the state to reset to defaults
		/// </summary>
		public bool IsWaitingToReset { get; set; }

		/// <summary>
		/// Whether the menu is active
		/// </summary>
		public bool IsActive => true;

		/// <summary>
		/// The menu position
		/// </summary>
		public Position Position => this.optionsMenu.Position;

		/// <summary>
		/// The width of the menu
		/// </summary>
		public int Width => this.optionsMenu.Width;

		/// <summary>
		/// The height of the menu
		/// </summary>
		public int Height => this.optionsMenu.Height;

		/// <summary>
		/// Whether the layout should be deferred
		/// </summary>
		public bool DeferLayout => false;

		/// <summary>
		/// Whether the caret should be drawn at the specified item index
		/// </summary>
		public bool ShouldDrawCaret(int itemIndex) => true; // item should remain selected

		/// <summary>
		/// Whether the menu items are circularly wrappable
		/// </summary>
		public bool IsCircular => false;

		/// <summary>
		/// Whether the menu items use a left/right navigation pattern
		/// </summary>
		public bool UseLeftRightNavigation => false;

		/// <summary>
		/// Whether the menu items use a left/right item selection pattern
		/// </summary>
		public bool UseLeftRightSelection => true;

		/// <summary>
		/// Whether the menu uses the default paging input behavior
		/// </summary>
		public bool UseDefaultPagingInput => false;

		/// <summary>
		/// Current menu transition
		/// </summary>
		public TransitionDirection? Transition => null;

		/// <summary>
		/// Whether the menu has a background
		/// </summary>
		public bool HasBackground => true;

		/// <summary>
		/// Number of menu items to show per page
		/// </summary>
		public int ItemsPerPage => 3;

		/// <summary>
		/// Number of menu items
		/// </summary>
		public int GetCount(Definitions definitions) => 3;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent game menu</param>
		/// <param name="optionsMenu">Parent options menu</param>
		public AudioSettingsMenu(GameMenu parent, OptionsMenu optionsMenu) {

			this.parent = parent;
			this.optionsMenu = optionsMenu;
		}

		/// <summary>
		/// Returns the title string and color for the specified menu, if available
		/// </summary>
		public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color) {

			var language = drawContext.localSettings.language;
			title = drawContext.definitions.GetSingleStringUppercase(AudioSettingsTags, language);
			color = NESColors.ColumbiaBlue;

			return true;
		}

		/// <summary>
		/// Called to update the menu controller
		/// </summary>
		public void Update(IReadOnlyContext context, Definitions definitions) {
			// nothing to do
		}

		/// <summary>
		/// Draws the menu item at the specified index
		/// </summary>
		/// <returns>Item position, updated accordingly</returns>
		public Position DrawItemAt(
			int itemIndex,
			ref Position itemPosition,
			Position offset,
			CustomDrawContext drawContext,
			bool blink) {

			var mdc = drawContext;
			var language = mdc.localSettings.language;

			var pos = itemPosition;

			// End of wrap and space
			pos.Y -= 19;

			var color = NESColors.White;

			switch (itemIndex) {
				case 0: // music volume
					string musicVolume = mdc.definitions.GetSingleString(MusicVolumeTags, language);
					drawContext.DrawString(drawContext.defaultFont, musicVolume, pos.ToDisplay, color);
					DrawVolumeBars(mdc, language, pos, mdc.localSettings.musicVolume);
					break;
				case 1: // sfx volume
					string sfxVolume = mdc.definitions.GetSingleString(SfxVolumeTags, language);
					drawContext.DrawString(drawContext.defaultFont, sfxVolume, pos.ToDisplay, color);
					DrawVolumeBars(mdc, language, pos, mdc.localSettings.sfxVolume);
					break;
				case 2: // reset to defaults
					string str = mdc.definitions.GetSingleString(ResetToDefaultsTags, language);
					drawContext.DrawString(drawContext.defaultFont, str, pos.ToDisplay, NESColors.ColumbiaBlue);
					break;
			}

			// Prepare the item position for the next call
			itemPosition.Y -= 15;

			// Returns where this item was drawn, not the advanced itemPosition.
			return pos;
		}

		/// <summary>
		/// Draws the volume pips
		/// </summary>
		private static void DrawVolumeBars(
			CustomDrawContext dc,
			Language language,
			Position drawPosition,
			float volume) {

			// find the largest item length
			int maxItemLength = Int32.MinValue;
			// Both labels are measured whichever row is drawn, so the music and sfx pip tracks
			// start in the same column.
			var musicLength = dc.defaultFont.MeasureString(dc.definitions.GetSingleString(MusicVolumeTags, language));
			if (maxItemLength < musicLength.X) { maxItemLength = (int)musicLength.X; }
			var sfxLength = dc.defaultFont.MeasureString(dc.definitions.GetSingleString(SfxVolumeTags, language));
			if (maxItemLength < sfxLength.X) { maxItemLength = (int)sfxLength.X; }

			// Thirty-two pips span the 0..1 volume range, so each pip is 1/32 of full volume.
			float numPips = 32f;
			float unit = 1 / numPips;
			// The volume scaled to a pip count and rounded half away from zero. For example, 0.5
			// gives 16 pips, 0.1 gives 3.2, which rounds to 3, and 1.0 gives all 32.
			double volumeUnit = Math.Round(volume / unit, MidpointRounding.AwayFromZero);

			var pos = drawPosition;

			// add the max item length to the x, and add a bit of spacing
			pos.X += maxItemLength + 8 + 3;
			pos.Y -= 11; // move down a bit to center to the top of the text

			int activeOffset = 0;
			// The gray track is always the full 32 pips, 2 px apart, covering 64 px. The lit pips
			// below reuse the same offsets so they land exactly on it.
			for (int i = 0; i < 32; ++i) {
				// draw the inactive pips
				dc.definitions.hud[Symbols.GrayPip].Frames[0].Draw(dc, new Position(pos.X + activeOffset, pos.Y, 0), false);
				activeOffset += 2;
			}

			// now lay active pips on top of the grey ones
			activeOffset = 0;
			// At most 32 for volumes clamped to 0..1, so the lit pips never run past the gray
			// track.
			for(int i = 0; i < volumeUnit; ++i) {
				// draw the active pips
				dc.definitions.hud[new TagSet("pip", "stamina")].Frames[0].Draw(dc, new Position(pos.X + activeOffset, pos.Y, 0), false);
				activeOffset += 2;
			}
		}

		/// <summary>
		/// Processes selection of the menu item at the specified index
		/// </summary>
		/// <returns>True to continue processing</returns>
		public bool SelectItemAt(
			int itemIndex,
			IReadOnlyContext context,
			Definitions definitions,
			IAudioPlayer audioPlayer,
			ILocalizationProvider loc,
			int playerIndex) {

			// special logic to determine the item at the index
			if (itemIndex == -1) {

				// An index of -1 is resolved from the parent's current row. Only the reset row
				// accepts it, and any other row gets the negative cue and stops.
				switch (parent.itemIndex) {
					// Reset to Defaults
					case 2:
						IsWaitingToReset = true;
						break;
					default:
						audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
						return false;
				}
			}

			// After the reset flag is set, itemIndex is still -1, so no case below matches and
			// true is returned.
			switch (itemIndex) {
				case 0: // Increase music volume
					// Select raises the volume and cancel lowers it, because UseLeftRightSelection
					// maps left and right onto these two calls.
					IncreaseMusicVolume(context);
					break;
				case 1:
					IncreaseSfxVolume(context);
					// The cue plays after the change, so the player hears it at the new sfx
					// volume.
					audioPlayer.PlayCueGlobal(CueName.PunchSound);
					return false; // Play a sound but don't refresh the text
			}

			return true;
		}

		/// <summary>
		/// Processes cancellation of the menu item at the specified index
		/// </summary>
		/// <returns>True to continue processing</returns>
		public bool CancelItemAt(
			int itemIndex,
			IReadOnlyContext context,
			Definitions definitions,
			IAudioPlayer audioPlayer,
			ILocalizationProvider loc,
			int playerIndex) {

			// Cancel with no item leaves the submenu. Volume changes made here are only persisted
			// on this path.
			if (itemIndex == -1) {
				ExitToParentMenu(context, audioPlayer);
				return false;
			}

			switch (itemIndex) {
				case 0:
					DecreaseMusicVolume(context);
					break;
				case 1:
					DecreaseSfxVolume(context);
					audioPlayer.PlayCueGlobal(CueName.PunchSound);
					return false; // Play a sound but don't refresh the text
			}

			return true;
		}

		/// <summary>
		/// Exits to the parent GameMenu
		/// </summary>
		public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer) {

			// Saving happens before the host is swapped. If settings are unavailable, nothing is
			// written and the exit still proceeds.
			ApplyChanges(context);

			parent.Reset();
			// The parent's caret is put on row 1 of the options menu rather than left at this
			// submenu's row.
			parent.itemIndex = 1;
			parent.caretIndex = 1;
			// The host is swapped after the reset, so the options menu takes over with the indices
			// just set.
			parent.host = optionsMenu;
			audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
		}

		/// <summary>
		/// Custom input processor
		/// </summary>
		public void CustomInput(
			IReadOnlyContext context,
			IAudioPlayer audioPlayer,
			ILocalizationProvider loc,
			PlayerInput input,
			int playerIndex) {
			// Don't need custom input
		}

		/// <summary>
		/// Callback for event of previous item action
		/// </summary>
		public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) {
			return true;
		}

		/// <summary>
		/// Callback for event of next item action
		/// </summary>
		public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) {
			return true;
		}

		/// <summary>
		/// Gets the item hit zone for use with clicking on the menu items with a mouse
		/// </summary>
		/// <returns>If not null, the rectangle that the item resides</returns>
		public Rectangle? GetItemHitZone(Position start, int itemIndex) {

			return null;
		}

		private void IncreaseMusicVolume(IReadOnlyContext context) {

			// Without local settings the press is ignored, and the engine volume is left as it
			// was.
			if (!context.TryGetLocalSettings(out var localSettings)) { return; }
			// Clamped to 1, so 0.95 + 0.1 becomes 1. Steps are 0.1, about 3.2 pips each.
			localSettings.musicVolume = Math.Min(1f, localSettings.musicVolume + 0.1f);
			// Both engine volumes are pushed on every change, so playback matches the settings at
			// once, before anything is saved.
			MusicManager.Volume = localSettings.musicVolume;
			SafeSoundEffect.SoundEffectVolume = localSettings.sfxVolume;
		}

		private void DecreaseMusicVolume(IReadOnlyContext context) {

			if (!context.TryGetLocalSettings(out var localSettings)) { return; }
			// Clamped to 0, so 0.05 - 0.1 becomes 0 rather than going negative.
			localSettings.musicVolume = Math.Max(0f, localSettings.musicVolume - 0.1f);
			MusicManager.Volume = localSettings.musicVolume;
			SafeSoundEffect.SoundEffectVolume = localSettings.sfxVolume;
		}

		private void IncreaseSfxVolume(IReadOnlyContext context) {

			if (!context.TryGetLocalSettings(out var localSettings)) { return; }
			localSettings.sfxVolume = Math.Min(1f, localSettings.sfxVolume + 0.1f);
			MusicManager.Volume = localSettings.musicVolume;
			SafeSoundEffect.SoundEffectVolume = localSettings.sfxVolume;
		}

		private void DecreaseSfxVolume(IReadOnlyContext context) {

			if (!context.TryGetLocalSettings(out var localSettings)) { return; }
			localSettings.sfxVolume = Math.Max(0f, localSettings.sfxVolume - 0.1f);
			MusicManager.Volume = localSettings.musicVolume;
			SafeSoundEffect.SoundEffectVolume = localSettings.sfxVolume;
		}

		/// <summary>
		/// Writes the changes to file
		/// </summary>
		private void ApplyChanges(IReadOnlyContext context) {

			if (!context.TryGetLocalSettings(out var localSettings)) { return; }
			// Volume changes persist only here or in ResetToDefaults. Until then they live in
			// memory alone.
			localSettings.WriteToFile();
		}

		/// <summary>
		/// Resets audio settings to the factory defaults
		/// </summary>
		public void ResetToDefaults(IReadOnlyContext context) {

			if (!context.TryGetLocalSettings(out var localSettings)) { return; }
			// Full volume for both channels is the default. Unlike the step changes, a reset is
			// written to file immediately.
			localSettings.musicVolume = 1f;
			localSettings.sfxVolume = 1f;
			MusicManager.Volume = localSettings.musicVolume;
			SafeSoundEffect.SoundEffectVolume = localSettings.sfxVolume;
			localSettings.WriteToFile();
		}
	}
}
