/*
 * A menu page that lists the fifteen player buttons for one slot of a keyboard profile and lets
 * the user rebind each button to a key. Layout values come from inputProfilesMenu. Each row draws
 * a localized button label plus the key currently stored in
 * profileUnderEdit.KeyboardMap[slotIndex]. Selecting an editable row lets CustomInput capture the
 * next newly pressed key, write it through SetKeyboardProfileKey, and clear the parent's
 * selection. Cancelling hands the parent GameMenu back to the previous menu, at the row for this
 * slot.
 */
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Pixel3D;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.UI.Options
{
    /// <summary>
    /// Rows 0 to 14 map to buttons through GetButtonTags and GetButtonIndex, which must keep the
    /// same row order as the cases in DrawItemAt.
    /// </summary>
    public class EditKeyboardMappingMenu : IDrawableGameMenuHost, IGameMenuHost, ISubMenu
    {
        #region Const Fields
        /// <summary>
        /// Each tag set pairs one button symbol with Symbols.InputMapping and is used to look up
        /// that button's label text in the definitions for the current language.
        /// </summary>
        private static readonly TagSet RightButtonTags
            = new TagSet(new string[] {Symbols.Right, Symbols.InputMapping});

        private static readonly TagSet LeftButtonTags
            = new TagSet(new string[] {Symbols.Left, Symbols.InputMapping});

        private static readonly TagSet UpButtonTags
            = new TagSet(new string[] {Symbols.Up, Symbols.InputMapping});

        private static readonly TagSet DownButtonTags
            = new TagSet(new string[] {Symbols.Down, Symbols.InputMapping});

        private static readonly TagSet JumpButtonTags
            = new TagSet(new string[] {Symbols.Jump, Symbols.InputMapping});

        private static readonly TagSet GrabButtonTags
            = new TagSet(new string[] {Symbols.Grab, Symbols.InputMapping});

        private static readonly TagSet PunchButtonTags
            = new TagSet(new string[] {Symbols.Punch, Symbols.InputMapping});

        private static readonly TagSet KickButtonTags
            = new TagSet(new string[] {Symbols.Kick, Symbols.InputMapping});

        private static readonly TagSet NextButtonTags
            = new TagSet(new string[] {Symbols.Next, Symbols.InputMapping});

        private static readonly TagSet PreviousButtonTags
            = new TagSet(new string[] {Symbols.Previous, Symbols.InputMapping});

        private static readonly TagSet BlockButtonTags
            = new TagSet(new string[] {Symbols.Block, Symbols.InputMapping});

        private static readonly TagSet UseButtonTags
            = new TagSet(new string[] {Symbols.Use, Symbols.InputMapping});

        private static readonly TagSet TauntButtonTags
            = new TagSet(new string[] {Symbols.Taunt, Symbols.InputMapping});

        private static readonly TagSet StartButtonTags
            = new TagSet(new string[] {Symbols.Start, Symbols.InputMapping});

        private static readonly TagSet BackButtonTags
            = new TagSet(new string[] {Symbols.Back, Symbols.InputMapping});
        #endregion

        #region Properties
        /// <summary>
        /// Source of the title and of Position, Width and Height, so this page occupies the same
        /// area as that menu.
        /// </summary>
        public readonly InputProfilesMenu inputProfilesMenu;

        /// <summary>
        /// Profile whose key map is read when drawing and written when a key is bound.
        /// </summary>
        public readonly KeyboardProfile profileUnderEdit;

        /// <summary>
        /// Host restored on the parent when leaving; its IsReadOnly decides which row the parent
        /// returns to.
        /// </summary>
        private readonly EditKeyboardMappingsMenu previous;

        /// <summary>
        /// Position, Width and Height forward to inputProfilesMenu on every read rather than being
        /// stored here.
        /// </summary>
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

        /// <summary>
        /// Six of the fifteen rows from GetCount show per page.
        /// </summary>
        public int ItemsPerPage
        {
            get { return 6; }
        }

        /// <summary>
        /// Fixed at fifteen, matching rows 0 to 14.
        /// </summary>
        public int GetCount(Definitions definitions)
        {
            return 15;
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

        /// <summary>
        /// When set, values draw in Silver and SelectItemAt refuses every row.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        #endregion

        /// <summary>
        /// GameMenu hosting this page; CustomInput reads and clears its selected row, and
        /// ExitToParentMenu resets it and switches its host.
        /// </summary>
        private GameMenu parent;

        /// <summary>
        /// Which entry of profileUnderEdit.KeyboardMap this page shows and edits.
        /// </summary>
        private int slotIndex;

        /// <summary>
        /// Only stores the arguments; readOnly sets IsReadOnly, whose setter is private, so it
        /// cannot be changed from outside afterwards.
        /// </summary>
        public EditKeyboardMappingMenu(GameMenu parent, InputProfilesMenu inputProfilesMenu,
                                       KeyboardProfile profileUnderEdit, EditKeyboardMappingsMenu previous,
                                       int slotIndex, bool readOnly)
        {
            this.parent = parent;
            this.inputProfilesMenu = inputProfilesMenu;
            this.profileUnderEdit = profileUnderEdit;
            this.previous = previous;
            this.slotIndex = slotIndex;
            IsReadOnly = readOnly;
        }

        #region Callbacks

        /// <summary>
        /// The title is the profile's display name as inputProfilesMenu formats it for the current
        /// language; the method always returns true.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            title = inputProfilesMenu.GetKeyboardProfileName(inputProfilesMenu.keyboardProfiles,
                                                             profileUnderEdit,
                                                             drawContext.definitions,
                                                             drawContext.localSettings.language);

            color = NESColors.ColumbiaBlue;
            return true;
        }

        /// <summary>
        /// Nothing runs per frame here; key capture happens in CustomInput.
        /// </summary>
        public void Update(IReadOnlyContext context, Definitions definitions)
        {
        }

        /// <summary>
        /// Replaces the entry for the row's button in this slot's map with a new pairing of that
        /// button and key. The Key field is the button number cast back, so it matches the entry's
        /// index. Nothing is written unless the context supplies local settings. Meant for rows 0
        /// to 14.
        /// </summary>
        public void SetKeyboardProfileKey(IReadOnlyContext context, int itemIndex, Keys key)
        {

            LocalSettings localSettings;

            if (context.TryGetLocalSettings(out localSettings))
            {

                int keyIndex = GetButtonIndex(itemIndex);

                var mapping = profileUnderEdit.KeyboardMap[slotIndex];
                mapping[keyIndex] = new PlayerButtonAndKey
                {
                    Key = (PlayerButton)keyIndex,
                    Value = key
                };
            }
        }

        /// <summary>
        /// Draws one row: the button label at drawPosition (itemPosition offset by -19 on Y), with
        /// the bound key beside it. itemPosition is moved by -15 on Y for the caller's next row,
        /// and the label position is returned.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, 
            CustomDrawContext drawContext, bool blink)
        {
            CustomDrawContext context = drawContext;
            Language language = context.localSettings.language;

            Position drawPosition = itemPosition;
            drawPosition.Y -= 19;
            Color keyColor = Color.White;
            // Editable values use Jasmine; on a read-only page they use Silver.
            Color valueColor = IsReadOnly ? NESColors.Silver : NESColors.Jasmine;

            // Every case runs the same steps for its row; any other itemIndex draws nothing but
            // still advances itemPosition.
            switch (itemIndex)
            {
                case 0: //left
                    TagSet leftTags = GetButtonTags(itemIndex);
                    string leftString = context.definitions.GetSingleString(leftTags, language);

                    drawContext.DrawString(drawContext.defaultFont, leftString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 1: //right
                    TagSet rightTags = GetButtonTags(itemIndex);
                    string rightString = context.definitions.GetSingleString(rightTags, language);

                    drawContext.DrawString(drawContext.defaultFont, rightString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 2: //up
                    TagSet upTags = GetButtonTags(itemIndex);
                    string upString = context.definitions.GetSingleString(upTags, language);

                    drawContext.DrawString(drawContext.defaultFont, upString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 3: //down
                    TagSet downTags = GetButtonTags(itemIndex);
                    string downString = context.definitions.GetSingleString(downTags, language);

                    drawContext.DrawString(drawContext.defaultFont, downString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 4: //jump
                    TagSet jumpTags = GetButtonTags(itemIndex);
                    string jumpString = context.definitions.GetSingleString(jumpTags, language);

                    drawContext.DrawString(drawContext.defaultFont, jumpString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 5: //grab
                    TagSet grabTags = GetButtonTags(itemIndex);
                    string grabString = context.definitions.GetSingleString(grabTags, language);

                    drawContext.DrawString(drawContext.defaultFont, grabString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 6: //punch
                    TagSet punchTags = GetButtonTags(itemIndex);
                    string punchString = context.definitions.GetSingleString(punchTags, language);

                    drawContext.DrawString(drawContext.defaultFont, punchString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 7: //kick
                    TagSet kickTags = GetButtonTags(itemIndex);
                    string kickString = context.definitions.GetSingleString(kickTags, language);

                    drawContext.DrawString(drawContext.defaultFont, kickString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 8: //next
                    TagSet nextTags = GetButtonTags(itemIndex);
                    string nextString = context.definitions.GetSingleString(nextTags, language);

                    drawContext.DrawString(drawContext.defaultFont, nextString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 9: //previous
                    TagSet previousTags = GetButtonTags(itemIndex);
                    string previousString = context.definitions.GetSingleString(previousTags, language);

                    drawContext.DrawString(drawContext.defaultFont, previousString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 10: //block
                    TagSet blockTags = GetButtonTags(itemIndex);
                    string blockString = context.definitions.GetSingleString(blockTags, language);

                    drawContext.DrawString(drawContext.defaultFont, blockString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 11: // use
                    TagSet useTags = GetButtonTags(itemIndex);
                    string useString = context.definitions.GetSingleString(useTags, language);

                    drawContext.DrawString(drawContext.defaultFont, useString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 12: //taunt
                    TagSet tauntTags = GetButtonTags(itemIndex);
                    string tauntString = context.definitions.GetSingleString(tauntTags, language);

                    drawContext.DrawString(drawContext.defaultFont, tauntString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, valueColor);
                    break;
                case 13: //start
                    TagSet startTags = GetButtonTags(itemIndex);
                    string startString = context.definitions.GetSingleString(startTags, language);

                    drawContext.DrawString(drawContext.defaultFont, startString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    // Start and Back always draw in Silver, since SelectItemAt refuses to rebind
                    // them.
                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, NESColors.Silver);
                    break;
                case 14: //back
                    TagSet backTags = GetButtonTags(itemIndex);
                    string backString = context.definitions.GetSingleString(backTags, language);

                    drawContext.DrawString(drawContext.defaultFont, backString,
                        drawPosition.ToDisplay, keyColor, scale: 1);

                    DrawInput(GetButtonIndex(itemIndex), context, drawPosition, NESColors.Silver);
                    break;
            }

            itemPosition.Y -= 15;
            return drawPosition;
        }

        /// <summary>
        /// Maps a row to its label tags; rows outside 0 to 14 give TagSet.Empty.
        /// </summary>
        public TagSet GetButtonTags(int itemIndex)
        {
            switch (itemIndex)
            {
                case 0:
                    return LeftButtonTags;
                case 1:
                    return RightButtonTags;
                case 2:
                    return UpButtonTags;
                case 3:
                    return DownButtonTags;
                case 4:
                    return JumpButtonTags;
                case 5:
                    return GrabButtonTags;
                case 6:
                    return PunchButtonTags;
                case 7:
                    return KickButtonTags;
                case 8:
                    return NextButtonTags;
                case 9:
                    return PreviousButtonTags;
                case 10:
                    return BlockButtonTags;
                case 11:
                    return UseButtonTags;
                case 12:
                    return TauntButtonTags;
                case 13:
                    return StartButtonTags;
                case 14:
                    return BackButtonTags;
                default:
                    return TagSet.Empty;
            }
        }

        /// <summary>
        /// Maps a row to its PlayerButton number, which also serves as the index into the slot's
        /// key map; rows outside 0 to 14 give -1.
        /// </summary>
        public int GetButtonIndex(int itemIndex)
        {
            switch (itemIndex)
            {
                case 0:
                    return (int)PlayerButton.Left;
                case 1:
                    return (int)PlayerButton.Right;
                case 2:
                    return (int)PlayerButton.Up;
                case 3:
                    return (int)PlayerButton.Down;
                case 4:
                    return (int)PlayerButton.Jump;
                case 5:
                    return (int)PlayerButton.Grab;
                case 6:
                    return (int)PlayerButton.Punch;
                case 7:
                    return (int)PlayerButton.Kick;
                case 8:
                    return (int)PlayerButton.Next;
                case 9:
                    return (int)PlayerButton.Previous;
                case 10:
                    return (int)PlayerButton.Block;
                case 11:
                    return (int)PlayerButton.Use;
                case 12:
                    return (int)PlayerButton.Taunt;
                case 13:
                    return (int)PlayerButton.Start;
                case 14:
                    return (int)PlayerButton.Back;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Shows the stored key's enum name, right-aligned in a box 100 wide and 15 high that
        /// starts 50 to the right of the label.
        /// </summary>
        private void DrawInput(int keyIndex, CustomDrawContext drawContext, Position drawPosition, Color color)
        {
            string value = profileUnderEdit.KeyboardMap[slotIndex][keyIndex].Value.ToString();

            Rectangle area = new Rectangle
            {
                X = drawPosition.X + 50,
                Y = -drawPosition.Y,
                Width = 100,
                Height = 15
            };

            drawContext.DrawAlignedString(drawContext.defaultFont, value, area, CustomDrawContext.Alignment.Right,
                color);
        }

        /// <summary>
        /// Plays the negative cue and returns false on a read-only page or on the Start and Back
        /// rows. Other rows return true; CustomInput then binds a key to them while the parent has
        /// them selected.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions,
                                 IAudioPlayer audioPlayer, ILocalizationProvider loc,
                                 int playerIndex)
        {
            int buttonIndex = GetButtonIndex(itemIndex);

            if (IsReadOnly || buttonIndex == (int)PlayerButton.Start || buttonIndex == (int)PlayerButton.Back)
            {
                audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancelling from any row leaves the page; false is returned after the parent's host has
        /// already been switched.
        /// </summary>
        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions,
                                 IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            // Reset comes first. The index, caret and host set afterwards return the parent to
            // this slot's row under previous (one lower when previous has its delete row), and
            // slotIndex is narrowed to a byte.
            parent.Reset();

            // Example: slotIndex 2 gives row 3 when previous is editable and row 2 when it is read
            // only.
            byte row = (byte)(previous.IsReadOnly ? slotIndex : slotIndex + 1);
            parent.itemIndex = row;
            parent.caretIndex = row;
            parent.host = previous;

            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, source: null);
        }

        /// <summary>
        /// Keys down at the previous CustomInput, so that only a key pressed after selecting a row
        /// binds it (not the key that selected it).
        /// </summary>
        Keys[] lastPressedKeys = new Keys[0];

        /// <summary>
        /// While a row is selected, the next key pressed becomes its binding.
        /// </summary>
        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc,
                                PlayerInput input, int playerIndex)
        {
            // Polls the keyboard state directly rather than the input argument, so any pressed key
            // can be bound, not only keys already mapped to buttons.
            Keys[] pressedKeys = Keyboard.GetState().GetPressedKeys();
            if (parent.selectedItemIndex >= 0)
            {
                // The first key in the array that was not held on the previous call is bound;
                // later new keys from the same call are ignored.
                foreach (Keys key in pressedKeys)
                {
                    if (System.Array.IndexOf(lastPressedKeys, key) < 0)
                    {
                        SetKeyboardProfileKey(context, parent.selectedItemIndex, key);
                        // Clearing the selection ends capture, so keys pressed afterwards do not
                        // rebind the row.
                        parent.ResetSelectedItemIndex();
                        break;
                    }
                }
            }
            // Kept outside the selection test so the list stays current on every call, including
            // the call on which the row becomes selected.
            lastPressedKeys = pressedKeys;
        }

        /// <summary>
        /// Row changes need no extra handling here; both handlers change no state and always return
        /// true.
        /// </summary>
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
        #endregion
    }
}
