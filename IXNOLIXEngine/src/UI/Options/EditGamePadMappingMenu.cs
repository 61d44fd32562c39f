/*
 * Shows one gamepad profile's bindings as a paged list inside the parent GameMenu, and rebinds a
 * row to the next button pressed on the edited slot's gamepad. Position, size and title come from
 * the InputProfilesMenu that opened it. In editable mode, row 0 deletes the profile and rows 1 to
 * 15 are buttons. Read-only mode drops the delete row and shifts every row up by one.
 * GetButtonTags and GetButtonIndex turn a row index into its label and its GamePadMap index, and
 * DrawItemAt, SelectItemAt and CustomInput all go through them.
 */
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.UI.Options
{
	public class EditGamePadMappingMenu : IDrawableGameMenuHost
	{
		/// <summary>
		/// Label for row 0 in editable mode; the row has no button index, so it is drawn without a
		/// bound value and never takes a binding.
		/// </summary>
		static readonly TagSet DeleteProfileTags = new TagSet(Symbols.DeleteProfile);

		/// <summary>
		/// Each button label pairs the button's symbol with InputMapping for the localized lookup.
		/// Rows list Left before Right, not in the order these fields are declared.
		/// </summary>
		static readonly TagSet RightButtonTags = new TagSet(Symbols.Right, Symbols.InputMapping);
		static readonly TagSet LeftButtonTags = new TagSet(Symbols.Left, Symbols.InputMapping);
		static readonly TagSet UpButtonTags = new TagSet(Symbols.Up, Symbols.InputMapping);
		static readonly TagSet DownButtonTags = new TagSet(Symbols.Down, Symbols.InputMapping);

		static readonly TagSet JumpButtonTags = new TagSet(Symbols.Jump, Symbols.InputMapping);
		static readonly TagSet GrabButtonTags = new TagSet(Symbols.Grab, Symbols.InputMapping);
		static readonly TagSet PunchButtonTags = new TagSet(Symbols.Punch, Symbols.InputMapping);
		static readonly TagSet KickButtonTags = new TagSet(Symbols.Kick, Symbols.InputMapping);

		static readonly TagSet NextButtonTags = new TagSet(Symbols.Next, Symbols.InputMapping);
		static readonly TagSet PreviousButtonTags = new TagSet(Symbols.Previous, Symbols.InputMapping);
		static readonly TagSet BlockButtonTags = new TagSet(Symbols.Block, Symbols.InputMapping);
		static readonly TagSet UseButtonTags = new TagSet(Symbols.Use, Symbols.InputMapping);
		static readonly TagSet TauntButtonTags = new TagSet(Symbols.Taunt, Symbols.InputMapping);

		static readonly TagSet StartButtonTags = new TagSet(Symbols.Start, Symbols.InputMapping);
		static readonly TagSet BackButtonTags = new TagSet(Symbols.Back, Symbols.InputMapping);

		/// <summary>
		/// Supplies this menu's position, size and title, and becomes the parent's host again on
		/// exit.
		/// </summary>
		public readonly InputProfilesMenu inputProfilesMenu;
		/// <summary>
		/// Its GamePadMap is written in place by SetGamePadProfileButton and read by DrawInput; the
		/// array is indexed by PlayerButton value.
		/// </summary>
		public readonly GamePadProfile profileUnderEdit;
		
		/// <summary>
		/// Gamepad read by CustomInput; on exit the parent's item and caret are placed one row past
		/// it.
		/// </summary>
		readonly byte slotIndex;
		readonly GameMenu parent;

		/// <summary>
		/// When set, rows shift by one to hide the delete row, values draw in silver and
		/// SelectItemAt refuses every row.
		/// </summary>
		readonly bool readOnly;

		public Position Position
		{
			get { return inputProfilesMenu.Position; }
		}

		public int Width
		{
			get { return inputProfilesMenu.Width; }
		}

		public int Height
		{
			get { return inputProfilesMenu.Height; }
		}

		public bool DeferLayout
		{
			get { return false; }
		}


		public TransitionDirection? Transition
		{
			get { return null; }
		}

		public bool HasBackground
		{
			get { return true; }
		}

		public int ItemsPerPage
		{
			get { return 6; }
		}

		/// <summary>
		/// Sixteen rows when editable (delete plus fifteen buttons), fifteen when read-only.
		/// </summary>
		public int GetCount(Definitions definitions)
		{
			if (IsReadOnly)
			{
				return 15;
			}

			return 16;
		}

		public bool IsCircular
		{
			get { return false; }
		}

		public bool UseLeftRightNavigation
		{
			get { return true; }
		}

		public bool UseLeftRightSelection
		{
			get { return false; }
		}

		public bool UseDefaultPagingInput
		{
			get { return true; }
		}

		public bool ShouldDrawCaret(int itemIndex)
		{
			return true;
		}

		public bool IsActive
		{
			get { return true; }
		}

		public bool IsReadOnly
		{
			get { return readOnly; }
		}

		public EditGamePadMappingMenu(GameMenu parent, InputProfilesMenu inputProfilesMenu, GamePadProfile profileUnderEdit, byte slotIndex, bool readOnly)
		{
			this.parent = parent;
			this.inputProfilesMenu = inputProfilesMenu;
			this.profileUnderEdit = profileUnderEdit;
			this.slotIndex = slotIndex;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The title is the edited profile's name as InputProfilesMenu formats it in the current
		/// language.
		/// </summary>
		public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
		{
			title = inputProfilesMenu.GetGamePadProfileName(inputProfilesMenu.gamePadProfiles, profileUnderEdit, drawContext.definitions, drawContext.localSettings.language);
			color = NESColors.ColumbiaBlue;
			return true;
		}

		public void Update(IReadOnlyContext context, Definitions definitions)
		{

		}

		/// <summary>
		/// Replaces the map entry for the row's PlayerButton with the pressed button. The row must
		/// be one of the button rows 1 to 15, because GetButtonIndex gives -1 otherwise;
		/// CustomInput checks this before calling. Nothing is written when local settings cannot be
		/// read.
		/// </summary>
		public void SetGamePadProfileButton(IReadOnlyContext context, int itemIndex, Buttons button)
		{
			LocalSettings localSettings;
			if (context.TryGetLocalSettings(out localSettings))
			{
				int keyIndex = this.GetButtonIndex(itemIndex);

				// Key repeats the index, so each entry names the PlayerButton it sits under.
				profileUnderEdit.GamePadMap[keyIndex] = new PlayerButtonAndButton
				{
					Key = (PlayerButton)keyIndex,
					Value = button
				};
			}
		}

		/// <summary>
		/// Draws the row's label on the left and the bound button's name to its right. The row is
		/// drawn 19 units below itemPosition, and itemPosition then moves down 15, so rows sit 15
		/// apart.
		/// </summary>
		public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
		{
			CustomDrawContext r = drawContext;
			Language lang = r.localSettings.language;

			Position p = itemPosition;
			p.Y -= 19;
			Color c = Color.White;
			// Bound values are jasmine when editable and silver when read-only; Start and Back are
			// silver in both modes.
			Color c2 = IsReadOnly ? NESColors.Silver : NESColors.Jasmine;
			
			// Read-only rows start at the first button, so row 0 shows Left (index 1) and row 14
			// shows Back (index 15).
			if (IsReadOnly)
			{
				switch (itemIndex + 1)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
						TagSet tags2 = GetButtonTags(itemIndex + 1);
						string name2 = r.definitions.GetSingleString(tags2, lang);
						drawContext.DrawString(drawContext.defaultFont, name2, p.ToDisplay, c);
						DrawInput(GetButtonIndex(itemIndex + 1), r, p, c2);
						break;
					// Start and Back always draw silver values, matching SelectItemAt, which never
					// lets them be rebound.
					case 14:
					case 15:
						TagSet tags3 = GetButtonTags(itemIndex + 1);
						string name3 = r.definitions.GetSingleString(tags3, lang);
						drawContext.DrawString(drawContext.defaultFont, name3, p.ToDisplay, c);
						DrawInput(GetButtonIndex(itemIndex + 1), r, p, NESColors.Silver);
						break;
				}
			}
			else
			{
				switch (itemIndex)
				{
					case 0:
						string deleteProfile = r.definitions.GetSingleString(GetButtonTags(itemIndex), lang);
						drawContext.DrawString(drawContext.defaultFont, deleteProfile, p.ToDisplay, c);
						break;

					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:

						TagSet tags = GetButtonTags(itemIndex);
						string name = r.definitions.GetSingleString(tags, lang);
						drawContext.DrawString(drawContext.defaultFont, name, p.ToDisplay, c);
						DrawInput(GetButtonIndex(itemIndex), r, p, c2);
						break;

					case 14:
					case 15:
						TagSet tags1 = GetButtonTags(itemIndex);
						string name1 = r.definitions.GetSingleString(tags1, lang);
						drawContext.DrawString(drawContext.defaultFont, name1, p.ToDisplay, c);
						DrawInput(GetButtonIndex(itemIndex), r, p, NESColors.Silver);
						break;
				}
			}

			itemPosition.Y -= 15;
			return p;
		}

		/// <summary>
		/// Maps an editable-mode row index to its label: 0 is delete, 1 to 15 are buttons, and
		/// anything else gives TagSet.Empty.
		/// </summary>
		public TagSet GetButtonTags(int itemIndex)
		{
			switch (itemIndex)
			{
				case 0:
					return DeleteProfileTags;

				case 1:
					return LeftButtonTags;
				
				case 2:
					return RightButtonTags;
				
				case 3:
					return UpButtonTags;
				
				case 4:
					return DownButtonTags;
					
				case 5:	
					return JumpButtonTags;
				
				case 6:
					return GrabButtonTags;
				
				case 7:
					return PunchButtonTags ;
				
				case 8:
					return KickButtonTags;
					
				case 9:
					return NextButtonTags;
				
				case 10:
					return PreviousButtonTags;
				
				case 11:
					return BlockButtonTags;
				
				case 12:
					return UseButtonTags;
				
				case 13:
					return TauntButtonTags;

				case 14:
					return StartButtonTags;

				case 15:
					return BackButtonTags;

				default:
					return TagSet.Empty;
			}
		}

		/// <summary>
		/// Maps an editable-mode row index to the PlayerButton value that indexes GamePadMap. Row 0
		/// and any index outside 1 to 15 give -1, which callers use to tell button rows from the
		/// rest.
		/// </summary>
		public int GetButtonIndex(int itemIndex)
		{
			switch (itemIndex)
			{
				case 1:
					return (int)PlayerButton.Left;

				case 2:
					return (int)PlayerButton.Right;

				case 3:
					return (int)PlayerButton.Up;

				case 4:
					return (int)PlayerButton.Down;

				case 5:
					return (int)PlayerButton.Jump;
				
				case 6:
					return (int)PlayerButton.Grab;

				case 7:
					return (int)PlayerButton.Punch;

				case 8:
					return (int)PlayerButton.Kick;

				case 9:
					return (int)PlayerButton.Next;

				case 10:
					return (int)PlayerButton.Previous;

				case 11:
					return (int)PlayerButton.Block;

				case 12:
					return (int)PlayerButton.Use;

				case 13:
					return (int)PlayerButton.Taunt;

				case 14:
					return (int)PlayerButton.Start;

				case 15:
					return (int)PlayerButton.Back;

				default:
					return -1;
			}
		}

		void DrawInput(int keyIndex, CustomDrawContext drawContext, Position drawPosition, Color color)
		{
			PlayerButtonAndButton[] map = this.profileUnderEdit.GamePadMap;
			// The bound Buttons value's enum name, e.g. "A", combined with GamepadMappings forms
			// the lookup key.
			string input = map[keyIndex].Value.ToString();
			TagSet tags = new TagSet(input , Symbols.GamepadMappings);
			string name = drawContext.definitions.GetSingleString(tags, drawContext.localSettings.language);

			// A button with no localized name leaves the value blank instead of showing the raw
			// enum name.
			if (name == null)
			{
				return;
			}

			// The value box starts 50 units right of the label and is 100 wide, so for a row at X
			// 10 the text ends at 160; Y is negated for the rectangle.
			var dest = new Rectangle(drawPosition.X + 50, -drawPosition.Y, 100, 15);
			drawContext.DrawAlignedString(drawContext.defaultFont, name, dest, CustomDrawContext.Alignment.Right, color);
		}

		/// <summary>
		/// Returning true lets the row become selected, so CustomInput can bind it. Read-only mode
		/// and the Start and Back rows play the negative cue and stay unselected. The delete row
		/// passes because its index is -1.
		/// </summary>
		public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			int keyIndex = GetButtonIndex(itemIndex);

			if (IsReadOnly || keyIndex == (int)PlayerButton.Start || keyIndex == (int)PlayerButton.Back)
			{
				audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Any cancel goes back to the profiles list, whatever the current row.
		/// </summary>
		public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			ExitToParentMenu(context, audioPlayer);
			return false;
		}

		/// <summary>
		/// Reset runs first. The host and indices set after it are the ones left in place, so the
		/// caret returns to the edited profile's slot, whose row is below the rumble row.
		/// </summary>
		public void ExitToParentMenu(IReadOnlyContext updateContext, IAudioPlayer audioPlayer)
		{
			parent.Reset();
			parent.host = inputProfilesMenu;
			parent.itemIndex = (byte)(slotIndex + 1);
			parent.caretIndex = (byte)(slotIndex + 1);
			audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
		}

		/// <summary>
		/// The edited slot's gamepad at the previous CustomInput, so that only a button pressed
		/// after selecting a row binds it (not the button that selected it).
		/// </summary>
		GamePadState lastGamePadState;

		/// <summary>
		/// While a button's row is selected, the next button pressed on the slot's gamepad becomes
		/// its binding (the delete row has no button to bind).
		/// </summary>
		public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
		{
			// The state is read and stored on every call, even with no row selected, so
			// lastGamePadState is always one call behind.
			GamePadState gamePadState = GamePad.GetState(slotIndex);
			// Only rows that map to a button take a binding.
			if (GetButtonIndex(parent.selectedItemIndex) >= 0)
			{
				// Enum.GetValues lists Buttons in ascending value order, so if several buttons go
				// down in the same frame, the lowest-valued one is bound.
				foreach (Buttons button in System.Enum.GetValues<Buttons>())
				{
					if (gamePadState.IsButtonDown(button) && !lastGamePadState.IsButtonDown(button))
					{
						SetGamePadProfileButton(context, parent.selectedItemIndex, button);
						// Clearing the selection after the first new press stops later presses
						// from rebinding the row.
						parent.ResetSelectedItemIndex();
						break;
					}
				}
			}
			lastGamePadState = gamePadState;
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
	}
}
