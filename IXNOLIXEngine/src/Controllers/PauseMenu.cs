/*
 * Runs the in-game pause menu as the host of a DrawableGameMenu, with seven story entries or four
 * arena entries. ShowPauseMenu builds the menu and GameUpdatePauseMenu drives it each update,
 * while the menu calls back into DrawItemAt, SelectItemAt, CustomInput and CancelItemAt. Choosing
 * a submenu makes that submenu the host of the same DrawableGameMenu. A byte state machine,
 * exitState, runs a yes/no confirmation for leaving an arena and takes over input while it shows.
 * Update must refresh the arena and hideout flags before layout, because item count, text and
 * colour depend on them.
 */
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.UI.Helpers;
using IXNOLIX.Engine.UI.Options;
using System;

namespace IXNOLIX.Engine.Controllers
{
    public class PauseMenu : IDrawableGameMenuHost
    {
        /// <summary>
        /// 0 means dismissed, 1 cursor on yes, 2 cursor on no, and 3 confirmed. The region at the
        /// end of the class reads and writes it. Any value other than 0 keeps the menu's own input
        /// handling switched off.
        /// </summary>
        private byte exitState;

        /// <summary>
        /// ShowPauseMenu creates it. While a submenu is open, its host points at that submenu and
        /// not at this object.
        /// </summary>
        public GameMenu gameMenu;

        /// <summary>
        /// Its playerIndex drives the menu when it is first shown. It is also the index passed to
        /// AbandonMatch and used to find the name in the save message.
        /// </summary>
        public readonly PlayerController playerInControl;
        /// <summary>
        /// The character that submenus, inventory cycling and eating act on. Submenus that set
        /// playerIndex hand menu input to this player.
        /// </summary>
        public PlayerController playerInFocus;
        /// <summary>
        /// Number of updates before the menu takes input again. GameUpdatePauseMenu decrements it
        /// before testing, so 2 blocks one update and lets input through on the second, while 1
        /// blocks none.
        /// </summary>
        public byte coolDownTicks;

        /// <summary>
        /// Update refreshes both flags from the current level behaviour.
        /// </summary>
        public bool isPlayingInArena;
        public bool isHideout;

        /// <summary>
        /// Layout values are virtual so a derived menu can move or resize the box.
        /// </summary>
        public virtual Position Position => new Position(-38, 145, 0);
        public virtual int Width => 202;
        public virtual int Height => 100;
        public bool DeferLayout => false;
        /// <summary>
        /// Matches the case counts of DrawArenaItemAt (4) and the story DrawItemAt (7). GetCount
        /// returns it too, so every entry fits on one page.
        /// </summary>
        public int ItemsPerPage
        {
            get
            {
                if (this.isPlayingInArena)
                {
                    //ITEMS PER PAGE - For Arena Menu
                    return 4;
                }
                else
                {
                    //ITEMS PER PAGE - For Story Menu
                    return 7;
                }
            }
        }
        public bool HasBackground => false;
        public TransitionDirection? Transition => null;
        public bool IsCircular => false;
        public bool UseLeftRightSelection => false;
        /// <summary>
        /// Always true, since UseLeftRightSelection is fixed at false.
        /// </summary>
        public bool UseLeftRightNavigation => !this.UseLeftRightSelection;
        public bool UseDefaultPagingInput => false;

        public bool ShouldDrawCaret(int itemIndex)
        {
            return true;
        }

        public int GetCount(Definitions definitions)
        {
            return ItemsPerPage;
        }

        public PauseMenu(PlayerController playerInControl, PlayerController playerInFocus)
        {
            this.playerInControl = playerInControl;
            this.playerInFocus = playerInFocus;
        }

        /// <summary>
        /// Returns early while the exit confirmation is open or while a submenu hosts the existing
        /// menu, so an open submenu is never replaced. Otherwise it builds a fresh DrawableGameMenu
        /// for the player in control.
        /// </summary>
        public void ShowPauseMenu(UpdateContext updateContext, Ambulator owner)
        {
            if (this.exitState != 0 || (this.gameMenu != null && this.gameMenu.host != this))
            {
                return;
            }

            var gameMenu = new DrawableGameMenu();
            this.gameMenu = gameMenu;
            gameMenu.playerIndex = (sbyte)this.playerInControl.playerIndex;
            gameMenu.host = this;

            this.SetModalDismissed();
        }

        /// <summary>
        /// Nothing runs without a menu. The menu's Update runs every time. Its input handling runs
        /// only when the confirmation is dismissed and the cooldown has reached 0; while yes or no
        /// is showing, buttons drive exitState instead.
        /// </summary>
        public void GameUpdatePauseMenu(UpdateContext updateContext)
        {
            if (this.gameMenu == null)
            {
                return;
            }

            this.gameMenu.Update(updateContext, updateContext.Definitions);

            if (this.coolDownTicks > 0)
            {
                this.coolDownTicks--;
            }
            bool coolDownElapsed = (this.IsModalDismissed && this.coolDownTicks == 0);
            if (coolDownElapsed)
            {
                this.gameMenu.HandleInput(updateContext, updateContext.Definitions, updateContext, updateContext);
            }
            else if (this.IsModalActive)
            {
                // Any direction flips between yes and no.
                if (updateContext.input.WentDown(PlayerButton.Right) ||
                    updateContext.input.WentDown(PlayerButton.Left) ||
                    updateContext.input.WentDown(PlayerButton.Up) ||
                    updateContext.input.WentDown(PlayerButton.Down))
                {
                    this.ToggleModalChoice();
                }
                // Grab or Kick closes the confirmation without choosing.
                if (updateContext.input.WentDown(PlayerButton.Grab) ||
                    updateContext.input.WentDown(PlayerButton.Kick))
                {
                    this.SetModalDismissed();
                }
                if (updateContext.input.WentDown(PlayerButton.Jump) ||
                    updateContext.input.WentDown(PlayerButton.Punch))
                {
                    // Yes becomes confirmed and no closes the dialog. A confirmed choice on arena
                    // item 2, Exit Arena, abandons the match for the player in control and then
                    // closes the confirmation.
                    this.SelectModalChoice();
                    if (this.IsModalConfirmed && updateContext.GameState.currentLevelBehaviour.IsArena && this.gameMenu.itemIndex == 2)
                    {
                        updateContext.GameState.currentLevelBehaviour.AbandonMatch(updateContext, this.playerInControl.playerIndex);
                        this.SetModalDismissed();
                    }
                }
            }
        }

        /// <summary>
        /// Caches whether the level is an arena or the hideout. Until this runs, both flags are
        /// false, which gives the story layout with Select Character and Save Game drawn grey.
        /// </summary>
        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            this.isPlayingInArena = context.GameState.currentLevelBehaviour.IsArena;
            this.isHideout = context.GameState.currentLevelBehaviour is HideoutBehaviour;

        }

        /// <summary>
        /// Draws one row and returns where its text went: 3 lower in Y than itemPosition. It then
        /// moves itemPosition 15 lower in Y for the next row, matching GetItemHitZone. The cached
        /// isPlayingInArena flag picks which label helper supplies the text and colour.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            CustomDrawContext dc = drawContext;
            Language language = dc.localSettings.language;

            Position verticalText = itemPosition;
            verticalText.Y -= 3;

            Color lineColor = Color.White;

            string itemText;

            if (this.isPlayingInArena)
            {
                itemText = DrawArenaItemAt(itemIndex, dc, language);
            }
            else
            {
                itemText = DrawItemAt(itemIndex, dc, language, ref lineColor);
            }

            this.DrawScrollingLine(this.gameMenu, drawContext, itemPosition, verticalText, itemIndex, itemText, lineColor, false);

            itemPosition.Y -= 15;
            return verticalText;
        }

        /// <summary>
        /// Story labels for indices 0 to 6. Select Character (3) and Save Game (5) are grey outside
        /// the hideout, where selecting them returns false. Any other index throws
        /// ArgumentException.
        /// </summary>
        private string DrawItemAt(int itemIndex, CustomDrawContext dc, Language language, ref Color lineColor)
        {
            string itemText;
            switch (itemIndex)
            {
                case 0:
                    itemText = dc.definitions.GetSingleString(Symbols.WorldMap, language);
                    break;
                case 1:
                    itemText = dc.definitions.GetSingleString(Symbols.MoveList, language);
                    break;
                case 2:
                    itemText = dc.definitions.GetSingleString(Symbols.Honours, language);
                    break;
                case 3:
                    if (!this.isHideout)
                    {
                        lineColor = Color.Gray;
                    }
                    itemText = dc.definitions.GetSingleString(Symbols.SelectCharacter, language);
                    break;
                case 4:
                    itemText = dc.definitions.GetSingleString(Symbols.OptionsAndSettings, language);
                    break;
                case 5:
                    if (!this.isHideout)
                    {
                        lineColor = Color.Gray;
                    }
                    itemText = dc.definitions.GetSingleString(Symbols.SaveGame, language);
                    break;
                case 6:
                    itemText = dc.definitions.GetSingleString(Symbols.ExitToTitle, language);
                    break;
                default:
                    throw new ArgumentException();
            }

            return itemText;
        }

        /// <summary>
        /// Arena labels for indices 0 to 3. This order must match SelectArenaItemAt and the item 2
        /// check in GameUpdatePauseMenu.
        /// </summary>
        private static string DrawArenaItemAt(int itemIndex, CustomDrawContext dc, Language language)
        {
            string itemText;
            switch (itemIndex)
            {
                case 0:
                    itemText = dc.definitions.GetSingleString(Symbols.MoveList, language);
                    break;
                case 1:
                    itemText = dc.definitions.GetSingleString(Symbols.OptionsAndSettings, language);
                    break;
                case 2:
                    itemText = dc.definitions.GetSingleString(Symbols.ExitArena, language);
                    break;
                case 3:
                    itemText = dc.definitions.GetSingleString(Symbols.ExitToTitle, language);
                    break;
                default:
                    throw new ArgumentException();
            }

            return itemText;
        }

        /// <summary>
        /// Extra buttons while the menu is open. Select cycles the inventory and Use eats, once for
        /// each living character whose controller is the player in focus; if none matches, a
        /// negative cue plays. The context is cast to UpdateContext, so any other IReadOnlyContext
        /// throws InvalidCastException.
        /// </summary>
        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
            UpdateContext uc = (UpdateContext)context;

            if (input.WentDown(PlayerButton.Select))
            {
                bool changedWeapon = false;
                foreach (Character character in uc.players)
                {
                    if (character.controller == this.playerInFocus && !character.AllDead)
                    {
                        this.playerInFocus.InventoryCyclingTick(uc, input);
                        changedWeapon = true;
                    }
                }
                if (!changedWeapon)
                {
                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                }
            }
            else if (input.WentDown(PlayerButton.Use))
            {
                bool atePotion = false;
                foreach (Character character in uc.players)
                {
                    if (character.controller == this.playerInFocus && !character.AllDead)
                    {
                        Character.EatAction(character, uc);
                        atePotion = true;
                    }
                }

                if (!atePotion)
                {
                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                }
            }
        }

        /// <summary>
        /// Moving between entries is always allowed in either direction.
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
        /// Picks the story or arena action from the live level behaviour, not from the cached flag.
        /// Opening a submenu returns false; the hideout save, Exit to Title and both arena exits
        /// return true.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            if (!context.GameState.currentLevelBehaviour.IsArena)
            {
                return this.SelectItemAt(itemIndex, context, audioPlayer, definitions, loc);
            }
            else
            {
                return this.SelectArenaItemAt(itemIndex, context, audioPlayer, definitions);
            }
        }

        /// <summary>
        /// Each submenu case builds the submenu for the player in focus and updates it once. It
        /// then makes it the host of the shared gameMenu, resets the menu and plays the select cue.
        /// World map, character select and options also set playerIndex to the player in focus;
        /// moves list and honours keep the current one.
        /// </summary>
        private bool SelectItemAt(int itemIndex, IReadOnlyContext context, IAudioPlayer audioPlayer, Definitions definitions, ILocalizationProvider loc)
        {
            switch (itemIndex)
            {
                case 0:
                    WorldMapMenu worldMenu = new WorldMapMenu();
                    worldMenu.SetCharacter(this.playerInFocus.playerIndex, context);
                    worldMenu.Update(context, definitions);
                    this.gameMenu.host = worldMenu;
                    this.gameMenu.playerIndex = (sbyte)this.playerInFocus.playerIndex;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;
                case 1:
                    // The story moves list gets the moves visited so far; the arena version passes
                    // null here.
                    MovesListMenu movesMenu = new MovesListMenu(
                        this.gameMenu, 
                        this,
                        context.GameState.storyProgress.visitedMoves,
                        context);
                    movesMenu.SetCharacter(this.playerInFocus.playerIndex, context);
                    movesMenu.Update(context, definitions);
                    this.gameMenu.host = movesMenu;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;
                case 2:
                    AchievementsListMenu achievementsMenu = new AchievementsListMenu(
                        this.gameMenu, 
                        this);
                    achievementsMenu.SetCharacter(this.playerInFocus.playerIndex, context);
                    achievementsMenu.Update(context, definitions);
                    this.gameMenu.host = achievementsMenu;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;
                case 3:
                    // The greyed entry outside the hideout does nothing.
                    if (!this.isHideout)
                    {
                        return false;
                    }

                    // Needs an UpdateContext; any other context type throws InvalidCastException.
                    UpdateContext uc = (UpdateContext)context;
                    CharacterSelectMenu characterMenu = new CharacterSelectMenu(
                        context,
                        uc.GameState,
                        1,
                        this.playerInFocus.playerIndex,
                        GameType.Story,
                        this.gameMenu,
                        true,
                        null,
                        null);
                    characterMenu.SetCharacter(this.playerInFocus.playerIndex, uc, CharacterSelectMenu.SlotState.InMenu);
                    this.gameMenu.host = characterMenu;
                    this.gameMenu.playerIndex = (sbyte)this.playerInFocus.playerIndex;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;
                case 4:
                    OptionsMenu optionsMenu = new OptionsMenu(
                        this.gameMenu, 
                        new Position(-174, 183, 0),
                        false);
                    optionsMenu.SetCharacter(this.playerInFocus.playerIndex, context);
                    optionsMenu.Update(context, definitions);

                    this.gameMenu.host = optionsMenu;
                    this.gameMenu.playerIndex = (sbyte)this.playerInFocus.playerIndex;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;
                case 5:
                    // Stored weapons are saved only in the hideout. SavePlayerChanges runs in
                    // every case, but outside the hideout it returns false without saving or
                    // showing a message.
                    if (context.GameState.currentLevelBehaviour is HideoutBehaviour hideout && context is UpdateContext)
                    {
                        hideout.SaveStoredWeapons((UpdateContext)context);
                    }
                    context.GameState.SavePlayerChanges();
                    if (!this.isHideout)
                    {
                        return false;
                    }
                    // The save message names the player in control. If that player is missing,
                    // nothing is saved locally and false is returned.
                    Character player = context.GameState.GetPlayerIncludeInactive(this.playerInControl.playerIndex);
                    if (player == null)
                    {
                        return false;
                    }
                    // Writes the save, then replaces any queued dialogue with one expiring line:
                    // the player's name plus a random saved-game phrase.
                    LocalData.SaveGame.SaveLocally(context, context.GameState, definitions);

                    context.GameState.dialogue.Clear();
                    context.GameState.dialogue.Add(new Dialogue
                    {
                        actor = null,
                        addPeriod = true,
                        addQuotes = false,
                        expires = true,
                        ignoreIfLineLastSpoken = false,
                        line = string.Format("{0} {1}", player.Name, loc.GetRandomString(Symbols.SavedGame)),
                        name = null,
                        nameIsInLine = false,
                        suffix = null
                    });
                    return true;
                // Exit to Title returns true and takes no action here.
                case 6:
                    return true;
                default:
                    return false;
            }

        }

        /// <summary>
        /// Mirrors DrawArenaItemAt. Moves list and options open submenus, Exit Arena opens the
        /// confirmation and returns true, and Exit to Title returns true.
        /// </summary>
        private bool SelectArenaItemAt(int itemIndex, IReadOnlyContext context, IAudioPlayer audioPlayer, Definitions definitions)
        {
            switch (itemIndex)
            {
                case 0:
                    MovesListMenu movesMenu = new MovesListMenu(this.gameMenu, this, null, context);
                    movesMenu.SetCharacter(this.playerInFocus.playerIndex, context);
                    movesMenu.Update(context, definitions);
                    this.gameMenu.host = movesMenu;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;

                case 1:
                    OptionsMenu optionsMenu = new OptionsMenu(
                        this.gameMenu, 
                        new Position(-174, 183, 0),
                        false);
                    optionsMenu.SetCharacter(this.playerInFocus.playerIndex, context);
                    optionsMenu.Update(context, definitions);

                    this.gameMenu.host = optionsMenu;
                    this.gameMenu.playerIndex = (sbyte)this.playerInFocus.playerIndex;
                    this.gameMenu.Reset();
                    audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
                    return false;

                case 2:
                    // The confirmation opens on no, so an immediate Jump or Punch closes it
                    // without leaving. If it is already open, its state is kept.
                    if (this.IsModalDismissed)
                    {
                        this.SetModalToNo();
                    }
                    return true;

                case 3:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unpauses the player at the index the menu passes in and always returns true. playerIndex
        /// indexes GetAllPlayers(true) directly, so it must be a valid slot.
        /// </summary>
        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            UpdateContext updateContext = (UpdateContext)context;
            Character character = context.GameState.GetAllPlayers(true)[playerIndex];
            context.GameState.UnpausePlayer(updateContext, playerIndex);
            return true;
        }

        /// <summary>
        /// No title row is drawn.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            title = null;
            color = default;
            return false;
        }

        /// <summary>
        /// Row hit area is 175 wide and 12 tall, starting 15 lower in Y than start, the same
        /// 15-unit step DrawItemAt uses between rows.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return new Rectangle(start.X, start.Y - 15, 175, 12);
        }

        #region Exit-State Business

        /// <summary>
        /// Only 0 lets the menu take input. 1 and 2 mean the yes/no confirmation is showing, and 3
        /// is the confirmed state set by SelectModalChoice.
        /// </summary>
        public bool IsModalDismissed => this.exitState == 0;
        public bool IsModalOnYes => this.exitState == 1;
        public bool IsModalOnNo => this.exitState == 2;
        public bool IsModalActive => (this.IsModalOnYes || this.IsModalOnNo);
        public bool IsModalConfirmed => this.exitState == 3;

        public void SetModalDismissed()
        {
            this.exitState = 0;
        }

        public void SetModalToYes()
        {
            this.exitState = 1;
        }

        public void SetModalToNo()
        {
            this.exitState = 2;
        }

        public void SetModalConfirmed()
        {
            this.exitState = 3;
        }

        /// <summary>
        /// From yes it goes to no; from any other state, dismissed or confirmed included, it goes
        /// to yes. GameUpdatePauseMenu calls it only while yes or no is showing.
        /// </summary>
        public void ToggleModalChoice()
        {
            if (this.IsModalOnYes)
            {
                this.SetModalToNo();
            }
            else
            {
                this.SetModalToYes();
            }
        }

        /// <summary>
        /// Yes becomes confirmed; every other state, no included, becomes dismissed.
        /// </summary>
        public void SelectModalChoice()
        {
            if (this.IsModalOnYes)
            {
                this.SetModalConfirmed();
            }
            else
            {
                this.SetModalDismissed();
            }
        }
        #endregion
    }
}
