/*
 * Lets the player choose an input profile for each of four gamepad slots and for the keyboard, and
 * toggle rumble. It works on private copies of the saved bindings until Apply Changes is chosen.
 * The constructor and ResetToDefaults both fill those copies through SyncSavedProfilesToMenu.
 * Left/right presses in CustomInput move a slot's index through the profile list and the New
 * sentinel -1. Selecting a slot creates a profile if needed and hands the parent menu to an editor
 * that receives this menu. ApplyChanges copies the working state back into local settings and
 * writes it to file; cancelling compares the working state with the saved settings and plays a
 * negative cue instead of leaving when anything differs.
 */
using System.Collections.Generic;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI.Helpers;
using Steamworks;

namespace IXNOLIX.Engine.UI.Options
{
	/// <summary>
	/// Acts as its own host inside parent and borrows position and size from optionsMenu. It has
	/// eight rows: rumble (0), gamepad slots 1P–4P (1–4), keyboard (5), apply (6) and reset (7).
	/// </summary>
	public class InputProfilesMenu : IDrawableGameMenuHost, IGameMenuHost, IAbandonChanges, IResetToDefaults, ISubMenu
	{
		/// <summary>
		/// The menu that draws and navigates this host; its host field is replaced when an editor
		/// opens or when returning to optionsMenu.
		/// </summary>
		private readonly GameMenu parent;
		private readonly OptionsMenu optionsMenu;
		/// <summary>
		/// Its current frame is drawn on both sides of each profile name, with a different bool
		/// argument for each side.
		/// </summary>
		private readonly AnimationPlayer caret;

		/// <summary>
		/// Working profile index for each gamepad slot, four entries. -1 (NewProfileMagicNumber)
		/// means the slot shows New; any other value indexes gamePadProfiles.
		/// </summary>
		public int[] gamePadProfileIndices;
		public List<GamePadProfile> gamePadProfiles;
		/// <summary>
		/// Working keyboard profile index: -1 for New, otherwise an index into keyboardProfiles.
		/// </summary>
		public int keyboardProfileIndex;
		public List<KeyboardProfile> keyboardProfiles;
		/// <summary>
		/// Working rumble flag, compared with localSettings.rumble when checking for unsaved
		/// changes.
		/// </summary>
		private bool rumble;
		/// <summary>
		/// Sentinel index meaning no existing profile is chosen; selecting a slot that holds it
		/// creates and appends a new profile.
		/// </summary>
		private const int NewProfileMagicNumber = -1;

		public InputProfilesMenu(GameMenu parent, OptionsMenu optionsMenu, Definitions definitions, int[] gamePadProfileIndices, int keyboardProfileIndex,
			List<GamePadProfile> gamePadProfiles, List<KeyboardProfile> keyboardProfiles, bool rumble)
		{
			this.parent = parent;
			this.optionsMenu = optionsMenu;
			this.rumble = rumble;
			caret = new AnimationPlayer(definitions.hud[new TagSet(Symbols.Caret)]);
			SyncSavedProfilesToMenu(gamePadProfiles, keyboardProfiles, gamePadProfileIndices, keyboardProfileIndex);
		}

		/// <summary>
		/// Copies every profile through Copy, so edits made in this menu do not touch the caller's
		/// profiles until ApplyChanges. The index array is always length 4 and is filled from the
		/// source's length: a shorter source leaves the remaining slots at 0, and a longer one
		/// throws IndexOutOfRangeException.
		/// </summary>
		private void SyncSavedProfilesToMenu(List<GamePadProfile> gamePadProfiles, List<KeyboardProfile> keyboardProfiles, int[] gamePadProfileIndices, int keyboardProfileIndex)
		{
			this.gamePadProfiles = new List<GamePadProfile>(gamePadProfiles.Count);
			for (int i = 0; i < gamePadProfiles.Count; i++)
				this.gamePadProfiles.Add(gamePadProfiles[i].Copy());

			this.gamePadProfileIndices = new int[4];
			for (int i = 0; i < gamePadProfileIndices.Length; i++)
				this.gamePadProfileIndices[i] = gamePadProfileIndices[i];

			this.keyboardProfiles = new List<KeyboardProfile>(keyboardProfiles.Count);
			for (int i = 0; i < keyboardProfiles.Count; i++)
				this.keyboardProfiles.Add(keyboardProfiles[i].Copy());

			this.keyboardProfileIndex = keyboardProfileIndex;
		}

		/// <summary>
		/// Set to true when Reset To Defaults is selected; nothing in this class clears it.
		/// </summary>
		public bool IsWaitingToReset { get; set; }
		/// <summary>
		/// Recomputed by TryAbandonChanges and cleared by PreserveChanges.
		/// </summary>
		public bool IsDirty { get; set; }

		public bool IsActive {
			get { return true; }
		}

		/// <summary>
		/// Always gives the uppercase Input Profiles string in ColumbiaBlue and returns true.
		/// </summary>
		public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
		{
			Microsoft.Xna.Framework.Color color2 = NESColors.ColumbiaBlue;
			var language = drawContext.localSettings.language;
			title = drawContext.definitions.GetSingleStringUppercase(Symbols.InputProfiles, language);
			color = color2;
			return true;
		}

		public void Update(IReadOnlyContext context, Definitions definitions)
		{
		}

		#region IGameMenuHost implementation

		/// <summary>
		/// Position and size come from the options menu, so this screen occupies the same panel.
		/// </summary>
		public Position Position {
			get { return optionsMenu.Position; }
		}

		public int Width {
			get { return optionsMenu.Width; }
		}

		public int Height {
			get { return optionsMenu.Height; }
		}

		public bool DeferLayout {
			get { return false; }
		}

		public int ItemsPerPage {
			get { return 6; }
		}

		/// <summary>
		/// Fixed count matching the eight cases handled in DrawItemAt and SelectItemAt; six of them
		/// fit on a page.
		/// </summary>
		public int GetCount(Definitions definitions)
		{
			return 8;
		}

		public bool IsCircular {
			get { return false; }
		}

		/// <summary>
		/// Left/right presses are not used for selection; on rows 1–5, CustomInput reads them to
		/// change the chosen profile.
		/// </summary>
		public bool UseLeftRightNavigation {
			get { return true; }
		}

		public bool UseLeftRightSelection {
			get { return false; }
		}

		public bool UseDefaultPagingInput {
			get { return true; }
		}

		#endregion

		#region IDrawableGameMenuHost implementation

		public TransitionDirection? Transition {
			get { return null; }
		}

		public bool HasBackground {
			get { return true; }
		}

		public bool ShouldDrawCaret(int itemIndex)
		{
			return true;
		}

		/// <summary>
		/// Draws row itemIndex with Y lowered by 19 from itemPosition and returns that position,
		/// then reduces itemPosition.Y by 15 for the next row. Rows 1–5 draw a scrolling label
		/// followed by the slot's profile name; the other rows draw a single string.
		/// </summary>
		public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
		{
			var language = drawContext.localSettings.language;
			Position drawPosition = itemPosition;
			drawPosition.Y -= 19;
			Position linePosition = drawPosition;
			switch (itemIndex) {
				case 0: {
					string rumbleString = drawContext.definitions.GetSingleString(rumble ? Symbols.RumbleOn : Symbols.RumbleOff, language);
					drawContext.DrawString(drawContext.defaultFont, rumbleString, drawPosition.ToDisplay, NESColors.White);
					break;
				}
				case 1: {
					// The label is Gamepad plus the player tag; gamepad rows pass slot itemIndex -
					// 1, here 0.
					string gamepadProfileName = drawContext.definitions.GetSingleString(Symbols.Gamepad, drawContext.localSettings.language) + " " + drawContext.definitions.GetSingleString(Symbols._1P, drawContext.localSettings.language);
					this.DrawScrollingLine(parent, drawContext, itemPosition, drawPosition, itemIndex, gamepadProfileName, NESColors.White);
					DrawGamePadSlot(0, drawContext, linePosition, language, false);
					break;
				}
				case 2: {
					string gamepadProfileName = drawContext.definitions.GetSingleString(Symbols.Gamepad, drawContext.localSettings.language) + " " + drawContext.definitions.GetSingleString(Symbols._2P, drawContext.localSettings.language);
					this.DrawScrollingLine(parent, drawContext, itemPosition, drawPosition, itemIndex, gamepadProfileName, NESColors.White);
					DrawGamePadSlot(1, drawContext, linePosition, language, false);
					break;
				}
				case 3: {
					string gamepadProfileName = drawContext.definitions.GetSingleString(Symbols.Gamepad, drawContext.localSettings.language) + " " + drawContext.definitions.GetSingleString(Symbols._3P, drawContext.localSettings.language);
					this.DrawScrollingLine(parent, drawContext, itemPosition, drawPosition, itemIndex, gamepadProfileName, NESColors.White);
					DrawGamePadSlot(2, drawContext, linePosition, language, false);
					break;
				}
				case 4: {
					string gamepadProfileName = drawContext.definitions.GetSingleString(Symbols.Gamepad, drawContext.localSettings.language) + " " + drawContext.definitions.GetSingleString(Symbols._4P, drawContext.localSettings.language);
					this.DrawScrollingLine(parent, drawContext, itemPosition, drawPosition, itemIndex, gamepadProfileName, NESColors.White);
					DrawGamePadSlot(3, drawContext, linePosition, language, false);
					break;
				}
				case 5: {
					string name = drawContext.definitions.GetSingleString(Symbols.Keyboard, language);
					this.DrawScrollingLine(parent, drawContext, itemPosition, drawPosition, itemIndex, name, NESColors.White);
					DrawKeyboardSlot(itemIndex, drawContext, linePosition, language, false);
					break;
				}
				case 6: {
					string changes = drawContext.definitions.GetSingleString(Symbols.ApplyChanges, language);
					drawContext.DrawString(drawContext.defaultFont, changes, drawPosition.ToDisplay, NESColors.ColumbiaBlue);
					break;
				}
				case 7: {
					string resetString = drawContext.definitions.GetSingleString(Symbols.ResetToDefaults, language);
					drawContext.DrawString(drawContext.defaultFont, resetString, drawPosition.ToDisplay, NESColors.ColumbiaBlue);
					break;
				}
			}
			itemPosition.Y -= 15;
			return drawPosition;
		}

		/// <summary>
		/// Name precedence: a non-blank Name first, then Default for default profiles, otherwise
		/// Custom N, where N is one plus the number of same-type profiles listed before this one.
		/// Example: in [Default, unnamed A, unnamed B], B's loop counts A and B gets Custom 2. The
		/// loop stops when == matches, so a profile missing from the list is numbered after all
		/// profiles of its type.
		/// </summary>
		public string GetGamePadProfileName(List<GamePadProfile> profiles, GamePadProfile profile, Definitions definitions, Language language)
		{
			if (!string.IsNullOrWhiteSpace(profile.Name))
				return profile.Name;

			if (profile.Type == InputProfileType.Default) {
				return definitions.GetSingleString(Symbols.Default, language);
			}

			int customigCount = 1;
			for (int i = 0; i < profiles.Count; i++) {
				GamePadProfile test = profiles[i];
				
				//this works because we count off the profiles in the order they're listed
				if (test == profile)
					break;

				if (test != profile && test.Type == profile.Type)
					customigCount++;
			}
			return definitions.GetSingleString(Symbols.Custom, language) + " " + customigCount;
		}

		/// <summary>
		/// Same precedence as GetGamePadProfileName, except that unnamed default keyboard profiles
		/// are numbered by player. The nth default in list order, counting from 0, becomes Default
		/// 1P–4P, and any later default is plain Default.
		/// </summary>
		public string GetKeyboardProfileName(List<KeyboardProfile> profiles, KeyboardProfile profile, Definitions definitions, Language language)
		{
			if (!string.IsNullOrWhiteSpace(profile.Name))
				return profile.Name;

			//we have to go through all the profiles to determine index of default profile
			//default profiles have a special order and cannot be reordered
			if (profile.Type == InputProfileType.Default) {
				// Starts at -1 so the first default found becomes 0. Example: with defaults at
				// list positions 0 and 2, asking for the second one gives 1, which maps to 2P.
				int indexOfDefaultProfile = -1;
				foreach (KeyboardProfile test in profiles) {
					if (test.Type == InputProfileType.Default) {
						indexOfDefaultProfile++;
						if (test == profile)
							break;
					}
				}
				switch (indexOfDefaultProfile) {
					case 0:
						return definitions.GetSingleString(Symbols.Default, language) + " " + definitions.GetSingleString(Symbols._1P, language);
					case 1:
						return definitions.GetSingleString(Symbols.Default, language) + " " + definitions.GetSingleString(Symbols._2P, language);
					case 2:
						return definitions.GetSingleString(Symbols.Default, language) + " " + definitions.GetSingleString(Symbols._3P, language);
					case 3:
						return definitions.GetSingleString(Symbols.Default, language) + " " + definitions.GetSingleString(Symbols._4P, language);
					default:
						return definitions.GetSingleString(Symbols.Default, language);
				}
			}

			int customigCount = 1;
			for (int i = 0; i < profiles.Count; i++) {
				KeyboardProfile test = profiles[i];

				//this works because we count off the profiles in the order they're listed
				if (test == profile)
					break;

				if (test != profile && test.Type == profile.Type)
					customigCount++;
			}
			return definitions.GetSingleString(Symbols.Custom, language) + " " + customigCount;
		}

		/// <summary>
		/// Turns slot i's index into a label: New for the sentinel, otherwise the generated profile
		/// name.
		/// </summary>
		private void DrawGamePadSlot(int i, CustomDrawContext drawContext, Position linePosition, Language language, bool debugBounds)
		{
			var linePosition2 = linePosition;
			linePosition2.X += 42; //center on height=160
			int profileIndex = gamePadProfileIndices[i];
			string newProfileString;
			if (profileIndex == NewProfileMagicNumber) {
				newProfileString = drawContext.definitions.GetSingleString(Symbols.New, language);
				DrawInputProfile(drawContext, newProfileString, linePosition2, i, debugBounds);
			}
			else {
				// CustomInput only ever produces -1 or values from 0 to Count-1, and SelectItemAt
				// only appends, so this index lies within the list.
				var profile = gamePadProfiles[profileIndex];
				string profileName = GetGamePadProfileName(gamePadProfiles, profile, drawContext.definitions, language);
				DrawInputProfile(drawContext, profileName, linePosition2, i, debugBounds);
			}
		}

		private void DrawKeyboardSlot(int i, CustomDrawContext drawContext, Position linePosition, Language language, bool debugBounds)
		{
			var linePosition2 = linePosition;
			linePosition2.X += 42; //center on height=160
			string newProfileString;
			if (keyboardProfileIndex == NewProfileMagicNumber) {
				newProfileString = drawContext.definitions.GetSingleString(Symbols.New, language);
				DrawInputProfile(drawContext, newProfileString, linePosition2, i, debugBounds);
			}
			else {
				var profile = keyboardProfiles[keyboardProfileIndex];
				string profileName = GetKeyboardProfileName(keyboardProfiles, profile, drawContext.definitions, language);
				DrawInputProfile(drawContext, profileName, linePosition2, i, debugBounds);
			}
		}

		/// <summary>
		/// Draws the name at the fixed X of -69 inside a scrolling clip derived from the item hit
		/// zone. It then draws caret frames at X -72 and X -10, each with Y reduced by 11, so the
		/// carets bracket the name.
		/// </summary>
		private void DrawInputProfile(CustomDrawContext drawContext, string name, Position linePosition, int i, bool debugBounds)
		{
			string textThatMightHaveNumbers = name;
			linePosition.X = -69; //center on height=160
			var hitZone = GetItemHitZone(linePosition, i);
			var hitZone2 = hitZone.Value;
			// The rectangle's Y is negated, then reduced by the font's line spacing plus 2. Its
			// width is the hit zone's 85 - 56 + 30 = 59.
			var hitZone3 = new Rectangle(hitZone2.X, -hitZone2.Y - drawContext.defaultFont.LineSpacing - 2, hitZone2.Width - 56 + 30, hitZone2.Height);
			this.DrawScrollingLine(parent, drawContext, hitZone3, linePosition, i, textThatMightHaveNumbers, NESColors.Jasmine, debugBounds, -37, true);
			Position linePosition2 = linePosition;
			linePosition2.Y -= 11;
			linePosition2.X -= 3;
			caret.CurrentFrame.Draw(drawContext, linePosition2, true, NESColors.Jasmine);
			linePosition.X += 58;
			Position linePosition3 = linePosition;
			linePosition3.Y -= 11;
			linePosition3.X += 1;
			caret.CurrentFrame.Draw(drawContext, linePosition3, false, NESColors.Jasmine);
		}

		/// <summary>
		/// Returns true to keep this host in place. Rows 1–5 return false after replacing
		/// parent.host with an editor, and unknown rows return false after a negative cue.
		/// </summary>
		public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			switch (itemIndex) {
				case 0:
					rumble = !rumble;
					break;
				case 1:
				case 2:
				case 3:
				case 4: {
					// Rows 1–4 map to slots 0–3; the slot number is also passed to the editor as a
					// byte.
					int index = itemIndex - 1;
					var profileIndex = gamePadProfileIndices[index];
					GamePadProfile profile;
					// A slot on New first gets a newly created profile, appended and pointed to,
					// so the editor always works on a real list entry.
					if (profileIndex == NewProfileMagicNumber) {
						profile = InputBindings.CreateNewGamePadProfile();
						gamePadProfiles.Add(profile);
						gamePadProfileIndices[index] = gamePadProfiles.Count - 1;
					}
					else {
						profile = gamePadProfiles[profileIndex];
					}

					// Reset runs before the host is swapped so the editor starts from a fresh menu
					// state.
					parent.Reset();
					// The last argument tells the editor whether the profile is a default one.
					parent.host = new EditGamePadMappingMenu(parent, this, profile, (byte) index, profile.Type == InputProfileType.Default);
					audioPlayer.PlayCueGlobal(CueName.NavSelectSound, null);
					return false;
				}
				case 5: {
					KeyboardProfile profile;
					if (keyboardProfileIndex == NewProfileMagicNumber) {
						profile = InputBindings.CreateNewKeyboardProfile();
						keyboardProfiles.Add(profile);
						keyboardProfileIndex = keyboardProfiles.Count - 1;
					}
					else {
						profile = keyboardProfiles[keyboardProfileIndex];
					}

					parent.Reset();
					parent.host = new EditKeyboardMappingsMenu(parent, this, profile);
					audioPlayer.PlayCueGlobal(CueName.NavSelectSound, null);
					return false;
				}
				case 6:
					// Writes the working state to disk and stays on this menu.
					ApplyChanges(context);
					break;
				case 7:
					// Only raises the flag; the reset itself is done by ResetToDefaults.
					IsWaitingToReset = true;
					break;
				default:
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, null);
					return false;
			}
			return true;
		}

		/// <summary>
		/// When local settings are unavailable, TryAbandonChanges returns true without leaving, so
		/// this call is what returns to the options menu in that case.
		/// </summary>
		public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			if (!TryAbandonChanges(context, audioPlayer))
				return false;

			AbandonChanges();
			return true;
		}

		/// <summary>
		/// Compares the active keyboard index, both list counts, rumble and each of the four slot
		/// indices with the saved values; profile contents are not compared. Example: switching 2P
		/// from profile 1 to New (-1) sets IsDirty, plays the negative cue and returns false.
		/// </summary>
		private bool TryAbandonChanges(IReadOnlyContext context, IAudioPlayer audioPlayer)
		{
			if (context.TryGetLocalSettings(out LocalSettings localSettings)) {
				var inputBindings = localSettings.inputBindings;

				//detect any changes and request confirmation if we really should abandon them
				IsDirty = keyboardProfileIndex != inputBindings.KeyboardProfileIndex || //change of active profile
						  (gamePadProfiles.Count != inputBindings.GamePadProfiles.Count) || //change in number of gamepad profiles
						  (keyboardProfiles.Count != inputBindings.KeyboardProfiles.Count) || //change in number of keyboard profiles
						  rumble != localSettings.rumble; //change of rumble
				// Reads four entries from the saved index array.
				for (int i = 0; i < gamePadProfileIndices.Length; i++) {
					IsDirty |= gamePadProfileIndices[i] != inputBindings.GamePadProfileIndices[i]; //change of active profile
				}

				if (IsDirty) {
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, null);
					return false;
				}

				AbandonChanges();
			}
			return true;
		}

		/// <summary>
		/// The negative cue here plays only after leaving succeeded; when changes are pending,
		/// TryAbandonChanges has already played it and the menu stays.
		/// </summary>
		public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
		{
			if (TryAbandonChanges(context, audioPlayer)) {
				audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, null);
			}
		}

		/// <summary>
		/// parent.itemIndex is the highlighted row: rows 1–4 go to slots 0–3 and row 5 goes to the
		/// keyboard.
		/// </summary>
		public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
		{
			if (parent.itemIndex > 0 && parent.itemIndex < 5) {
				HandleGamePadProfileChange(context, audioPlayer, input, parent.itemIndex - 1);
			}

			if (parent.itemIndex == 5) {
				HandleKeyboardProfileChange(context, audioPlayer, input, parent.itemIndex);
			}
		}

		/// <summary>
		/// Left steps the index down to 0, then to New, then wraps to the last profile; Right steps
		/// up to Count-1, then to New, then to 0. Example with 3 profiles: from 0, Left gives -1
		/// (New), and Left again gives 2. With an empty list, the slot stays on New in both
		/// directions.
		/// </summary>
		private void HandleGamePadProfileChange(IReadOnlyContext context, IAudioPlayer audioPlayer, PlayerInput input, int i)
		{
			// Nothing changes when local settings cannot be obtained.
			if (!context.TryGetLocalSettings(out LocalSettings localSettings))
				return;
			
			if (input.WentDownDirection(PlayerButton.Left)) {
				audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
				if (gamePadProfileIndices[i] != NewProfileMagicNumber)
					gamePadProfileIndices[i] -= 1;
				else
					gamePadProfileIndices[i] = gamePadProfiles.Count - 1;
				if (gamePadProfileIndices[i] < 0)
					gamePadProfileIndices[i] = NewProfileMagicNumber;
			}


			if (input.WentDownDirection(PlayerButton.Right)) {
				audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
				if (gamePadProfileIndices[i] != NewProfileMagicNumber)
					gamePadProfileIndices[i] += 1;
				else
					gamePadProfileIndices[i] = 0;
				if (gamePadProfileIndices[i] > gamePadProfiles.Count - 1)
					gamePadProfileIndices[i] = NewProfileMagicNumber;
			}
		}

		/// <summary>
		/// Uses the same New-and-wrap cycle as HandleGamePadProfileChange, applied to
		/// keyboardProfileIndex.
		/// </summary>
		private void HandleKeyboardProfileChange(IReadOnlyContext context, IAudioPlayer audioPlayer, PlayerInput input, int i)
		{
			if (!context.TryGetLocalSettings(out LocalSettings localSettings))
				return;

			if (input.WentDownDirection(PlayerButton.Left)) {
				audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
				if (keyboardProfileIndex != NewProfileMagicNumber)
					keyboardProfileIndex -= 1;
				else
					keyboardProfileIndex = keyboardProfiles.Count - 1;
				if (keyboardProfileIndex < 0)
					keyboardProfileIndex = NewProfileMagicNumber;
			}


			if (input.WentDownDirection(PlayerButton.Right)) {
				audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
				if (keyboardProfileIndex != NewProfileMagicNumber)
					keyboardProfileIndex += 1;
				else
					keyboardProfileIndex = 0;
				if (keyboardProfileIndex > keyboardProfiles.Count - 1)
					keyboardProfileIndex = NewProfileMagicNumber;
			}
		}

		public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
		{
			return true;
		}

		public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
		{
			return true;
		}

		/// <summary>
		/// A fixed 85 by 13 box, with X reduced by 1 and Y reduced by 50 from start;
		/// DrawInputProfile derives its scrolling clip from it.
		/// </summary>
		public Rectangle? GetItemHitZone(Position start, int itemIndex)
		{
			return new Rectangle(start.X - 1, start.Y - 50, 85, 13);
		}

		#endregion

		/// <summary>
		/// A slot left on New is stored as profile 0. The lists are replaced with fresh copies so
		/// that later edits here do not alias the saved data. The files (bindings, and the settings
		/// that hold rumble) are written only after every field is set.
		/// </summary>
		private void ApplyChanges(IReadOnlyContext context)
		{
			// Nothing is saved when local settings cannot be obtained.
			if (!context.TryGetLocalSettings(out LocalSettings localSettings))
				return;
			var inputBindings = localSettings.inputBindings;

			// Example: working indices [2, -1, 0, -1] are saved as [2, 0, 0, 0].
			inputBindings.GamePadProfileIndices[0] = gamePadProfileIndices[0] == NewProfileMagicNumber ? 0 : gamePadProfileIndices[0];
			inputBindings.GamePadProfileIndices[1] = gamePadProfileIndices[1] == NewProfileMagicNumber ? 0 : gamePadProfileIndices[1];
			inputBindings.GamePadProfileIndices[2] = gamePadProfileIndices[2] == NewProfileMagicNumber ? 0 : gamePadProfileIndices[2];
			inputBindings.GamePadProfileIndices[3] = gamePadProfileIndices[3] == NewProfileMagicNumber ? 0 : gamePadProfileIndices[3];
			inputBindings.KeyboardProfileIndex = keyboardProfileIndex == NewProfileMagicNumber ? 0 : keyboardProfileIndex;

			inputBindings.GamePadProfiles.Clear();
			foreach (var profile in gamePadProfiles)
				inputBindings.GamePadProfiles.Add(profile.Copy());

			inputBindings.KeyboardProfiles.Clear();
			foreach (var profile in keyboardProfiles)
				inputBindings.KeyboardProfiles.Add(profile.Copy());

			//rumble
			localSettings.rumble = rumble;

			inputBindings.WriteToFileAndSync();
			localSettings.WriteToFile();
		}

		/// <summary>
		/// Extracts the packaged default bindings, reloads localSettings.inputBindings from file as
		/// a new object, forces rumble on in both the settings and this menu, and saves the
		/// settings. It then refills the working copies from the reloaded bindings so the screen
		/// shows the defaults.
		/// </summary>
		public void ResetToDefaults(IReadOnlyContext context)
		{
			if (!context.TryGetLocalSettings(out LocalSettings localSettings))
				return;

			InputBindings.ExtractDefaultBindingsFromAssembly(null, "IXNOLIX.defaultBindings.yaml");
			localSettings.inputBindings = InputBindings.ReadFromFileAndSync();
			localSettings.rumble = rumble = true;
			localSettings.WriteToFile();
			SyncSavedProfilesToMenu(localSettings.inputBindings.GamePadProfiles, localSettings.inputBindings.KeyboardProfiles,
				localSettings.inputBindings.GamePadProfileIndices, localSettings.inputBindings.KeyboardProfileIndex);
		}

		/// <summary>
		/// Returns to the options menu with its row and caret set to 3; the working copies are left
		/// as they are.
		/// </summary>
		public void AbandonChanges()
		{
			parent.Reset();
			parent.itemIndex = 3; //Options
			parent.caretIndex = 3; //Options
			parent.host = optionsMenu;
		}

		/// <summary>
		/// Only clears IsDirty; nothing is written.
		/// </summary>
		public void PreserveChanges()
		{
			IsDirty = false;
		}
	}
}
