/*
 * Hosts the options menu inside a GameMenu. It supplies fixed layout values, draws each entry as a
 * localized string, and on selection swaps the parent's host for a settings submenu that gets this
 * menu as its return target. The title-screen variant lists five entries and the in-game one lists
 * four. An in-game menu needs a player set through SetCharacter before IsActive turns true.
 * Cancelling returns either to the player's pause menu during an update or to the parent menu in a
 * local context.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using Common;
using fwd.rollback;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.UI.Options;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.UI.Options
{
    public class OptionsMenu : IDrawableGameMenuHost
    {
        private readonly GameMenu parent;
        private readonly Position position;
        private readonly bool fromTitleScreen;
        /// <summary>
        /// Set by SetCharacter and null until then. While it is null the in-game menu is inactive
        /// and cancelling cannot reach a pause menu.
        /// </summary>
        private Character player = null;

        public virtual Position Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Fixed box size of 178 by 120; subclasses may override it.
        /// </summary>
        public virtual int Width
        {
            get
            {
                return 178;
            }
        }

        public virtual int Height
        {
            get
            {
                return 120;
            }
        }

        public bool DeferLayout
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Items per page match GetCount, so every entry fits on one page: five from the title
        /// screen, four in game.
        /// </summary>
        public int ItemsPerPage
        {
            get
            {
                return fromTitleScreen ? 5 : 4;
            }
        }

        public int GetCount(Definitions definitions)
        {
            return fromTitleScreen ? 5 : 4;
        }

        /// <summary>
        /// Fixed presentation flags: the menu slides in left to right, has a background, is not
        /// circular, and uses left/right input for navigation rather than selection, with default
        /// paging.
        /// </summary>
        public TransitionDirection? Transition
        {
            get
            {
                return TransitionDirection.LeftToRight;
            }
        }

        public bool HasBackground
        {
            get
            {
                return true;
            }
        }

        public bool IsCircular
        {
            get
            {
                return false;
            }
        }

        public bool UseLeftRightSelection
        {
            get
            {
                return false;
            }
        }

        public bool UseLeftRightNavigation
        {
            get
            {
                return true;
            }
        }

        public bool UseDefaultPagingInput
        {
            get
            {
                return true;
            }
        }

        public bool ShouldDrawCaret(int itemIndex)
        {
            return true;

        }

        /// <summary>
        /// Title-screen menus need no player; in-game menus wait for SetCharacter to store one.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return player != null || fromTitleScreen;
            }
        }

        public OptionsMenu(GameMenu parent, Position position, bool fromTitleScreen = false)
        {
            this.parent = parent;
            this.position = position;
            this.fromTitleScreen = fromTitleScreen;
        }

        /// <summary>
        /// Uses the include-inactive lookup, so the stored character may belong to an inactive
        /// player.
        /// </summary>
        public void SetCharacter(byte playerIndex, IReadOnlyContext updateContext)
        {
            player = updateContext.GameState.GetPlayerIncludeInactive(playerIndex);
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {
        }

        public Position DrawItemAt(
            int itemIndex,
            ref Position itemPosition,
            Position offset,
            CustomDrawContext drawContext,
            bool blink)
        {
            Language language = drawContext.localSettings.language;

            Position position = itemPosition;

            // The text is drawn 19 units (6 + 13) off the slot on Y, and this shifted point is
            // what the method returns.
            position.Y -= 6 + 13;

            string line;
            Color color = Color.White;

            switch (itemIndex)
            {
                case 0: // Graphics settings
                    line = drawContext.definitions.GetSingleString(Symbols.GraphicsSettings, language);
                    drawContext.DrawString(drawContext.defaultFont, line, position.ToDisplay, color);

                    break;

                case 1: // Audio settings
                    line = drawContext.definitions.GetSingleString(Symbols.AudioSettings, language);
                    drawContext.DrawString(drawContext.defaultFont, line, position.ToDisplay, color);
                    break;

                case 2: // Gameplay settings
                    line = drawContext.definitions.GetSingleString(Symbols.GameplaySettings, language);
                    drawContext.DrawString(drawContext.defaultFont, line, position.ToDisplay, color);
                    break;

                case 3: // Input profiles
                    line = drawContext.definitions.GetSingleString(Symbols.InputProfiles, language);
                    drawContext.DrawString(drawContext.defaultFont, line, position.ToDisplay, color);
                    break;

                case 4: // Exit to Title
                    line = drawContext.definitions.GetSingleString(Symbols.ExitToTitle, language);
                    drawContext.DrawString(drawContext.defaultFont, line, position.ToDisplay, color);
                    break;

                // Indices outside 0 to 4 throw, so callers must stay within GetCount.
                default:
                    throw new ArgumentException();
            }

            // Moves the caller's ref position 15 units on Y, so consecutive calls lay entries 15
            // apart.
            itemPosition.Y -= 15;

            return position;
        }

        public bool SelectItemAt(
            int itemIndex,
            IReadOnlyContext context,
            Definitions definitions,
            IAudioPlayer audioPlayer,
            ILocalizationProvider loc,
            int playerIndex)
        {
            // Each submenu replaces this host on the parent and returns to it when left. The
            // graphics, audio and input submenus edit and save the local settings.
            LocalSettings localSettings;
            switch (itemIndex)
            {
                case 0: // Graphics settings
                    // If no local settings are available, the graphics entry still returns true
                    // but opens nothing; the same holds for input profiles.
                    if (context.TryGetLocalSettings(out localSettings))
                    {
                        parent.Reset();
                        parent.host = new GraphicsSettingsMenu(parent, this, localSettings.isFullScreen, localSettings.retrosity, localSettings.displayDamage,
                            localSettings.vsync, localSettings.screenWidth, localSettings.screenHeight);
                    }
                    return true;

                case 1: // Audio settings
                    // Audio settings open unconditionally, and the submenu receives no settings
                    // snapshot here.
                    parent.Reset();
                    parent.host = new AudioSettingsMenu(parent, this);
                    return true;

                // In game, copies the current language, typing speed and friendly-fire values into
                // a new submenu that replaces this host on the parent. The submenu gets this menu
                // as its return target. From the title screen the local settings' values are
                // edited instead.
                case 2: // Gameplay settings
                    if (!fromTitleScreen)
                    {
                        var language = context.GameState.language;

                        // The game state's typing speed is stored as a number and cast to the
                        // TypingSpeed enum for the submenu.
                        var typingSpeed = (TypingSpeed)(context.GameState.typeSpeed);

                        var friendlyFire = (context.GameState.friendlyFire);

                        parent.Reset();
                        parent.host = new SimulationGameplaySettingsMenu(parent, this, language, typingSpeed, friendlyFire);
                    }
                    else if (context.TryGetLocalSettings(out localSettings))
                    {
                        parent.Reset();
                        parent.host = new LocalGameplaySettingsMenu(parent, this, localSettings.language, localSettings.typeSpeed, localSettings.friendlyFire);
                    }

                    return true;

                case 3: // Input profiles
                    if (context.TryGetLocalSettings(out localSettings))
                    {
                        // The input submenu receives the gamepad and keyboard profile lists, their
                        // selected indices and the rumble setting, all from the same settings
                        // snapshot.
                        var bindings = localSettings.inputBindings;
                        parent.Reset();
                        parent.host = new InputProfilesMenu(parent, this, definitions, bindings.GamePadProfileIndices, bindings.KeyboardProfileIndex,
                            bindings.GamePadProfiles, bindings.KeyboardProfiles, localSettings.rumble);
                    }
                    return true;

                case 4: // exit to title screen

                    // Only in game, with a player set and during an update, does exit set the
                    // player's pause-menu confirmation to yes, and only if that modal has been
                    // dismissed; otherwise nothing changes here.
                    if (!fromTitleScreen)
                    {
                        if (player != null && context is UpdateContext)
                        {
                            var player_controller = (PlayerController)player.controller;
                            var pause_menu = context.GameState.GetPauseMenuControlledBy(player_controller);

                            if (pause_menu != null && pause_menu.IsModalDismissed) {
                                pause_menu.SetModalToYes();
                            }
                        }
                    }
                    return true;

                default:
                    // Unknown indices report the selection as unhandled.
                    return false;
            }
        }

        public bool CancelItemAt(
            int itemIndex,
            IReadOnlyContext context,
            Definitions definitions,
            IAudioPlayer audioPlayer,
            ILocalizationProvider loc,
            int playerIndex)
        {
            // Cancel always leaves the menu and returns false, whichever item is highlighted.
            ExitToParentMenu(context, audioPlayer);

            return false;
        }

        public void CustomInput(
            IReadOnlyContext context,
            IAudioPlayer audioPlayer,
            ILocalizationProvider loc,
            PlayerInput input,
            int playerIndex) { }

        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            // During an update with a player set, the pause menu owned by that player's controller
            // becomes the host again with a cooldown of 60. Its item and caret go back to index 1
            // in arenas or 4 elsewhere.
            if (player != null && context is UpdateContext)
            {
                var player_controller = (PlayerController)player.controller;
                var pause_menu = context.GameState.GetPauseMenuControlledBy(player_controller);

                bool isArena = context.GameState.currentLevelBehaviour.IsArena;
                pause_menu.coolDownTicks = 60;
                pause_menu.gameMenu.host = pause_menu;
                pause_menu.gameMenu.itemIndex = isArena ? (byte)1 : (byte)4;
                pause_menu.gameMenu.caretIndex = isArena ? (byte)1 : (byte)4;
                pause_menu.gameMenu.ResetSelectedItemIndex();
            }
            else if (context is LocalContext)
            {
                // In a local context the parent itself is reset and reused, with its selection on
                // index 1.
                parent.Reset();

                // Reset to "Options" option on next menu
                parent.itemIndex = 1;
                parent.caretIndex = 1;
            }

            // The negative navigation cue plays on every exit, including when neither context
            // branch applies.
            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
        }

        /// <summary>
        /// Moving between items is never vetoed.
        /// </summary>
        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        /// <summary>
        /// The title is always shown, upper-cased and localized, in a fixed colour.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            Language language = drawContext.localSettings.language;

            title = drawContext.definitions.GetSingleStringUppercase(Symbols.OptionsAndSettings, language);

            color = NESColors.ColumbiaBlue;

            return true;
        }

        /// <summary>
        /// No hit zones are supplied, so this host gives its items no pointer regions.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }
    }
}
