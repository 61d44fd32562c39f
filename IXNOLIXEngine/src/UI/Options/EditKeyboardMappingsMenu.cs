/*
 * Menu host for one keyboard profile. It lists a delete entry plus four player entries, or only
 * the player entries when the profile is a default one and so read-only. It takes position and
 * size from the InputProfilesMenu it was opened from. It drives the shared GameMenu by replacing
 * parent.host: selecting a player opens an EditKeyboardMappingMenu for that player slot, and
 * cancelling restores the profiles menu. SetKeyboardProfileKey writes a key straight into the
 * edited profile's map, while Update, custom input and the navigation hooks do nothing.
 */
using System;
using Pixel3D;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using Microsoft.Xna.Framework.Input;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Levels;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.UI.Helpers;
using fwd.rollback;
using Common;

namespace IXNOLIX.Engine.UI.Options
{
    public class EditKeyboardMappingsMenu : IDrawableGameMenuHost, ISubMenu
    {
        public EditKeyboardMappingsMenu(GameMenu parent, InputProfilesMenu inputProfilesMenu, KeyboardProfile profileUnderEdit)
        {
            this.parent = parent;
            this.inputProfilesMenu = inputProfilesMenu;
            this.profileUnderEdit = profileUnderEdit;
            // Default-type profiles are read-only. This hides the delete entry and shifts every
            // item index down by one.
            this.readOnly = profileUnderEdit.Type == InputProfileType.Default;
        }

        public readonly InputProfilesMenu inputProfilesMenu;
        public readonly KeyboardProfile profileUnderEdit; 
        readonly GameMenu parent; 
        readonly bool readOnly;

        #region Graphical properties

        /// <summary>
        /// Layout comes from the profiles menu, so this submenu occupies the same place and size.
        /// </summary>
        public Position Position { get { return inputProfilesMenu.Position; } }

        public int Width { get { return inputProfilesMenu.Width; } }

        public int Height { get { return inputProfilesMenu.Height; } }

        public bool DeferLayout { get { return false; } }

        public TransitionDirection? Transition { get { return null; } }

        public bool HasBackground { get { return true; } }

        /// <summary>
        /// Five per page fits every item on one page in either mode.
        /// </summary>
        public int ItemsPerPage { get { return 5; } }


        public int GetCount(Definitions definitions)
        {
            // In editable mode the order is 0 delete, then 1 to 4 for players 1 to 4. In read-only
            // mode, 0 to 3 are players 1 to 4.
            if (!this.IsReadOnly)
                return 5; // 1 delete + 4 players
            else
                return 4; // 4 players
        }

        public bool IsCircular { get { return false; } }

        public bool UseLeftRightNavigation { get { return true; } }

        public bool UseLeftRightSelection { get { return false; } }

        public bool UseDefaultPagingInput { get { return true; } }

        public bool ShouldDrawCaret(int itemIndex) { return true; }
        #endregion

        public bool IsActive { get { return true; } }
        
        public bool IsReadOnly { get { return readOnly; } }

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            // The title is the edited profile's name as the profiles menu formats it for the
            // current language. A title is always returned.
            title = inputProfilesMenu.GetKeyboardProfileName(inputProfilesMenu.keyboardProfiles, this.profileUnderEdit, drawContext.definitions, drawContext.localSettings.language);
            color = NESColors.ColumbiaBlue;
            return true;
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {
        }

        public void SetKeyboardProfileKey(IReadOnlyContext context, int keyIndex, Keys key)
        {
            LocalSettings localSettings;
            // Nothing is written when no local settings can be obtained.
            if (context.TryGetLocalSettings(out localSettings))
            {
                // keyIndex is both the map slot and the PlayerButton value, and only the first
                // binding in that slot is replaced. Worked: keyIndex 3 sets KeyboardMap[3][0] to
                // Key = (PlayerButton)3, Value = key.
                this.profileUnderEdit.KeyboardMap[keyIndex][0] = new PlayerButtonAndKey() { Key = (PlayerButton)keyIndex, Value = key };
            }
        }

        /// <summary>
        /// These tag sets are built once and shared by every DrawItemAt call.
        /// </summary>
        static readonly TagSet DeleteProfileTags = new TagSet(Symbols.DeleteProfile);
        static readonly TagSet Player1Tags = new TagSet(Symbols._1P);
        static readonly TagSet Player2Tags = new TagSet(Symbols._2P);
        static readonly TagSet Player3Tags = new TagSet(Symbols._3P);
        static readonly TagSet Player4Tags = new TagSet(Symbols._4P);
        static readonly TagSet KeyboardTags = new TagSet(Symbols.Keyboard);
        /// <summary>
        /// Text is drawn at itemPosition with Y lowered by 19, and itemPosition.Y is lowered by 15
        /// for the next row. Worked: itemPosition.Y of 100 draws at Y 81 and leaves 85 for the next
        /// row. The drawn start position is returned.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            var drawContext2 = drawContext;

            var language = drawContext2.localSettings.language;
            Position itemStart = itemPosition;
            itemStart.Y -= 19;
            Color color = Color.White;
            if (!this.IsReadOnly)
            {
                switch (itemIndex)
                {
                    case 0:
                        {
                            var deleteProfileText = drawContext.definitions.GetSingleString(DeleteProfileTags, language);
                            drawContext2.DrawString(drawContext2.defaultFont, deleteProfileText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 1:
                        {
                            // Player rows are the Keyboard tag text, a space, then the player tag
                            // text, all in the current language.
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player1Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 2:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player2Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 3:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player3Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 4:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player4Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                }
            }
            else
            {
                // Adding 1 maps read-only indices 0 to 3 onto the same player cases 1 to 4 used in
                // the editable layout.
                switch (itemIndex + 1)
                {
                    case 1:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player1Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 2:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player2Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 3:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player3Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                    case 4:
                        {
                            string playerText = drawContext.definitions.GetSingleString(KeyboardTags, drawContext.localSettings.language);
                            playerText += " ";
                            playerText += drawContext.definitions.GetSingleString(Player4Tags, drawContext.localSettings.language);
                            drawContext2.DrawString(drawContext2.defaultFont, playerText, itemStart.ToDisplay, color); // Normal
                        }
                        break;
                }
            }
            // This runs even for an index with no matching case, so such an index still advances
            // the position.
            itemPosition.Y -= 15;
            return itemStart;
        }

        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // The delete entry returns true here without touching the profile or the menu.
            if (itemIndex == 0 && !this.IsReadOnly)
            {
                return true;
            }
            // The shared GameMenu is reset and its host replaced, so drawing and input go to the
            // per-player mapping menu.
            parent.Reset();
            // The player slot passed on is zero-based in both modes. Worked: editable item 2
            // becomes slot 1, and read-only item 1 is also slot 1. This menu and the read-only
            // flag are passed along as well.
            parent.host = new EditKeyboardMappingMenu(parent, this.inputProfilesMenu, this.profileUnderEdit, this, this.IsReadOnly == false ? itemIndex - 1 : itemIndex, this.IsReadOnly);
            audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
            return false;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // Cancel on any item leaves this submenu.
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        /// <summary>
        /// Item and caret are set after Reset, both to 5, so the profiles menu reopens with the
        /// keyboard row selected and the caret on it.
        /// </summary>
        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            parent.Reset();
            // The InputProfilesMenu instance this submenu was built from becomes the host again.
            parent.host = inputProfilesMenu;
            parent.itemIndex = 5;
            parent.caretIndex = 5;
            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, null);
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex) { }

        /// <summary>
        /// Both navigation hooks return true for every move and have no other effect.
        /// </summary>
        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) { return true; }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) { return true; }

        /// <summary>
        /// No per-item hit zone is reported; this returns null for every index.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex) { return null; }
}
}
