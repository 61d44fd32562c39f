/*
 * Runs a character-select screen as a menu host. Each slot holds a chosen character, a slot state
 * (inactive, selecting, in its own menu, ready), a card animation state and a menu cursor, all in
 * parallel arrays indexed by slot. SelectItemAt, CancelItemAt and CustomInput move those states
 * and cycle characters through the slot's unlock collection. Update ticks the card and idle
 * animations and, once at least one slot is active and every active slot is Ready, commits the
 * choices to the game state and then loads a level or hands control back to the pause menu. With
 * one slot, slot 0 stands for the player in playerIndexForSlot; otherwise the slot index equals
 * the player index.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.UI.Helpers;
using Common;

namespace IXNOLIX.Engine.UI
{
    public class CharacterSelectMenu : IDrawableGameMenuHost, ISubMenu
    {
        /// <summary>
        /// Built once and reused by SetCardAnimation to look up card animations in the selected
        /// character's animation set. FlipCardReverseTags adds the Reverse tag to the flip tag to
        /// pick the opposite flip.
        /// </summary>
        static readonly TagSet FlipCardTags = new TagSet(Symbols.FlipCard);
        static readonly TagSet FlipCardReverseTags = new TagSet(Symbols.FlipCard, Symbols.Reverse);
        static readonly TagSet CardTags = new TagSet(Symbols.Card);
        static readonly TagSet SelectCardTags = new TagSet(Symbols.SelectCard);

        /// <summary>
        /// Screen elements shared by every slot. Each is drawn from its current frame. Of these,
        /// only backgroundPlayer is ticked in Update, so the others keep showing whatever frame
        /// they are on.
        /// </summary>
        AnimationPlayer titlePlayer;
        AnimationPlayer backgroundPlayer;
        AnimationPlayer bracketPlayer;
        AnimationPlayer infoButtonPlayer;
        AnimationPlayer spotlightPlayer;
        AnimationPlayer aButton;
        AnimationPlayer blankCard;

        /// <summary>
        /// Per-slot arrays sized in the constructor. cardPlayers play the animation chosen by
        /// SetCardAnimation, and idlePlayers play the character's idle pose. idleDeltas add up that
        /// pose's per-tick position deltas so the podium figure moves with its animation.
        /// </summary>
        AnimationPlayer[] cardPlayers;
        AnimationPlayer[] idlePlayers;
        Position[] idleDeltas;

        /// <summary>
        /// Arena picks a different background, blocks card flipping and hides the info button. In
        /// multi-slot mode it also always routes the exit to the game setup level.
        /// </summary>
        public GameType gameType;
        /// <summary>
        /// Update only commits selections while parent.host is this object. ExitToParentMenu and
        /// CancelItemAt write the parent's host, cursor and playerIndex.
        /// </summary>
        readonly GameMenu parent;
        /// <summary>
        /// When true, the per-slot menu cycles only between Ok and Skin, and the Rename entry is
        /// drawn greyed.
        /// </summary>
        readonly bool inSimulation;
        /// <summary>
        /// Optional array supplied from outside. It may be null or shorter than the slot count, and
        /// every use checks both. UpdateMostRecent copies valid choices into it, and CycleCharacter
        /// restores from it when an empty slot joins.
        /// </summary>
        public SelectedCharacter[] mostRecentCharacter;
        /// <summary>
        /// An entry that is not Valid marks an empty slot. Update forces such a slot back to
        /// Inactive on every tick.
        /// </summary>
        public SelectedCharacter[] selectedCharacters;
        /// <summary>
        /// Parallel to selectedCharacters. Reset reallocates all three arrays, and SlotCount is
        /// read from the length of slotStates.
        /// </summary>
        SlotState[] slotStates;
        CardState[] cardStates;
        MenuState[] menuStates;

        /// <summary>
        /// Copied per slot from the arena state when one exists. A value of 2 (the value
        /// SetCpuCharacter writes into slot 0) makes GetUnlockCollectionForSlot fall back to the
        /// unlocks of the player stored in cpuOwnerStates.
        /// </summary>
        byte[] arenaSlotStates;
        /// <summary>
        /// Player index that set a CPU character into the slot, written by SetCpuCharacter.
        /// </summary>
        byte[] cpuOwnerStates;
        /// <summary>
        /// Maps an item index to a slot index for drawing and caret checks in multi-slot mode. The
        /// default is the identity for four items, and the constructor can replace it.
        /// </summary>
        readonly byte[] playerIndices = new byte[] { 0, 1, 2, 3 };

        /// <summary>
        /// In one-slot mode this is the player who owns slot 0. It is also the single index read
        /// from the arena state for every slot.
        /// </summary>
        byte? playerIndexForSlot;
        /// <summary>
        /// Level key and spawn loaded after a multi-slot, non-Arena selection completes. A null or
        /// whitespace nextLevel falls back to the game setup level.
        /// </summary>
        public string nextLevel;
        public string nextLevelSpawn;

        /// <summary>
        /// Cursor positions of the menu shown while a slot is InMenu. A forward step in
        /// SelectItemAt goes Ok, Rename, Skin, Reset, then back to Ok; CancelItemAt goes the other
        /// way. In simulation the cursor only alternates between Ok and Skin. ResetConfirm is
        /// reached only by confirming Reset.
        /// </summary>
        public enum MenuState : byte
        {
            Ok,
            Rename,
            Skin,
            Reset,
            ResetConfirm
        }

        /// <summary>
        /// Life cycle of a slot: Inactive (empty), Selecting (cycling characters), InMenu (per-slot
        /// options) and Ready. AllPlayersReady accepts only Inactive or Ready slots.
        /// </summary>
        public enum SlotState : byte
        {
            Inactive,
            Selecting,
            InMenu,
            Ready
        }

        /// <summary>
        /// Reassigned from the context on every Update, so drawing sees the latest state for
        /// controllers and custom names.
        /// </summary>
        IXNOLIXGameState gameState;
        /// <summary>
        /// When supplied, this collection is used for every slot and overrides the per-player
        /// lookup.
        /// </summary>
        UnlockCollection localUnlocks;

        /// <summary>
        /// Set when the only slot backs out of Selecting. That slot is marked Ready at the same
        /// time, so the next qualifying Update runs the exit path.
        /// </summary>
        public bool singleSlotDidCancel;

        /// <summary>
        /// True only in one-slot mode.
        /// </summary>
        public bool IsActive
        {
            get { return SlotCount == 1; }
        }

        /// <summary>
        /// Fixed 360 by 224 screen at the origin.
        /// </summary>
        public virtual Position Position { get { return Position.Zero; } }
        public virtual int Width { get { return 360; } }
        public virtual int Height { get { return 224; } }


        public bool DeferLayout { get { return false; } }
        public TransitionDirection? Transition { get { return null; } }
        public bool HasBackground { get { return false; } }
        /// <summary>
        /// One item per slot. GetCount ignores its definitions argument.
        /// </summary>
        public int ItemsPerPage { get { return selectedCharacters.Length; } }
        public int GetCount(Definitions definitions) { return ItemsPerPage; }

        public bool IsCircular { get { return true; } }
        public bool UseLeftRightSelection { get { return true; } }

        /// <summary>
        /// Because UseLeftRightSelection is always true, this is always false.
        /// </summary>
        public bool UseLeftRightNavigation { get { return !UseLeftRightSelection; } }
        public bool UseDefaultPagingInput { get { return false; } }
        public int SlotCount { get { return slotStates.Length; } }

        /// <summary>
        /// Order matters here. ChangeGameType sets the background first, the per-slot arrays are
        /// sized to slots, and Reset(slots) builds the state arrays last. arenaSlotStates is filled
        /// only when the level behaviour has an arena state and playerIndexForSlot has a value.
        /// Each slot then copies the single entry for that player.
        /// </summary>
        public CharacterSelectMenu(IReadOnlyContext context, IXNOLIXGameState gameState, byte slots,
            byte? playerIndexForSlot, GameType gameType, GameMenu parent,
            bool inSimulation, byte[] playerIndices = null, UnlockCollection localUnlocks = null)
        {
            this.parent = parent;
            this.inSimulation = inSimulation;
            this.gameState = gameState;
            this.localUnlocks = localUnlocks;
            this.playerIndexForSlot = playerIndexForSlot;
            // A null argument keeps the default 0..3 mapping.
            if (playerIndices != null)
            {
                this.playerIndices = playerIndices;
            }

            ChangeGameType(context, gameType);
            titlePlayer = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.PickAFighter]);
            bracketPlayer = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.Bracket]);
            spotlightPlayer = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.Spotlight]);
            aButton = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.AButton]);

            infoButtonPlayer = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.InfoButton]);

            blankCard = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.BlankCard]);

            idlePlayers = new AnimationPlayer[slots];
            idleDeltas = new Position[slots];
            cardPlayers = new AnimationPlayer[slots];

            arenaSlotStates = new byte[slots];
            cpuOwnerStates = new byte[slots];

            for (int i = 0; i < slots; i++)
            {
                // Every card starts on the blank card animation until SetCardAnimation replaces it
                // for a valid slot.
                cardPlayers[i] = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.BlankCard]);
                idleDeltas[i] = Position.Zero;
                cpuOwnerStates[i] = 0;

                if (gameState.currentLevelBehaviour != null && gameState.currentLevelBehaviour.arenaState != null
                    && playerIndexForSlot.HasValue)
                {
                    arenaSlotStates[i] = gameState.currentLevelBehaviour.arenaState.slotStates[this.playerIndexForSlot.Value];
                }
            }

            Reset(slots);
        }

        /// <summary>
        /// Can be called again later to swap the background. Arena uses the background tagged Red
        /// and Background; every other type uses the plain Background.
        /// </summary>
        public void ChangeGameType(IReadOnlyContext context, GameType gameType)
        {
            this.gameType = gameType;
            if (gameType == GameType.Arena)
            {
                backgroundPlayer = new AnimationPlayer(context.Definitions.characterSelectScreen[new TagSet(Symbols.Red, Symbols.Background)]);
            }
            else
            {
                backgroundPlayer = new AnimationPlayer(context.Definitions.characterSelectScreen[Symbols.Background]);
            }
        }

        /// <summary>
        /// Reallocates the state arrays, so a different slot count takes effect. Every slot becomes
        /// empty, Inactive, with card Selecting and menu Ok. cardPlayers, idlePlayers, idleDeltas
        /// and the arena arrays keep the length set by the constructor.
        /// </summary>
        void Reset(int slots)
        {
            slotStates = new SlotState[slots];
            cardStates = new CardState[slots];
            menuStates = new MenuState[slots];

            selectedCharacters = new SelectedCharacter[slots];
            for (int i = 0; i < slots; i++)
            {
                selectedCharacters[i] = default(SelectedCharacter);
                slotStates[i] = SlotState.Inactive;
                cardStates[i] = CardState.Selecting;
                menuStates[i] = MenuState.Ok;
            }
        }

        /// <summary>
        /// Clears every slot while keeping the current slot count.
        /// </summary>
        public void Reset()
        {
            Reset(this.selectedCharacters.Length);
        }

        /// <summary>
        /// In one-slot mode this reads playerIndexForSlot.Value. Reading Value of an empty nullable
        /// throws InvalidOperationException, so that mode needs the index to be set.
        /// </summary>
        public int GetPlayerIndexForSlot(int slot)
        {
            if (SlotCount == 1)
            {
                return playerIndexForSlot.Value;
            }
            else
            {
                return slot;
            }
        }

        /// <summary>
        /// Tries sources in order: localUnlocks, then the controller of the slot's player, then, if
        /// the slot's arena byte is 2, the controller of the player in cpuOwnerStates. Otherwise it
        /// returns null. Example: one slot, playerIndexForSlot 2 with no controller,
        /// arenaSlotStates[0] 2 and cpuOwnerStates[0] 0 gives player 0's collection.
        /// </summary>
        public UnlockCollection GetUnlockCollectionForSlot(int slot)
        {
            if (localUnlocks != null)
            {
                return localUnlocks;
            }

            int playerIndex = GetPlayerIndexForSlot(slot);
            PlayerController player = gameState.GetPlayerController(playerIndex);

            if (player != null)
            {
                return player.unlockCollection;
            }

            if (arenaSlotStates[slot] == 2)
            {
                byte cpuOwner = cpuOwnerStates[slot];
                player = gameState.GetPlayerController(cpuOwner);
                if (player != null)
                {
                    return player.unlockCollection;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an empty slot or when no collection is found. Callers treat null as no
        /// info button, no stats and no card flip.
        /// </summary>
        public Unlock GetUnlockForSlot(int slot)
        {
            UnlockCollection unlockCollection = GetUnlockCollectionForSlot(slot);
            if (unlockCollection != null && selectedCharacters[slot].Valid)
            {
                return unlockCollection.GetHeroIfUnlockedAndHasData(selectedCharacters[slot].characterType);
            }

            return null;
        }

        /// <summary>
        /// Stores only valid selections, and does nothing when the array is absent or too short for
        /// index i.
        /// </summary>
        public void UpdateMostRecent(int i)
        {
            if (selectedCharacters[i].Valid && mostRecentCharacter != null && i < mostRecentCharacter.Length)
            {
                mostRecentCharacter[i] = selectedCharacters[i];
            }
        }

        /// <summary>
        /// The argument is used directly as a slot index.
        /// </summary>
        public bool PlayerChangingName(byte i)
        {
            return menuStates[i] == MenuState.Rename;
        }

        /// <summary>
        /// True as soon as any slot is not Inactive.
        /// </summary>
        bool AtLeastOnePlayerActive()
        {
            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] != SlotState.Inactive)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when every slot is Inactive, so an empty screen never exits on its own.
        /// Example: Ready, Inactive, Ready, Inactive gives true; Ready, InMenu, Inactive, Inactive
        /// gives false.
        /// </summary>
        public bool AllPlayersReady()
        {
            bool oneActive = AtLeastOnePlayerActive();
            if (!oneActive)
            {
                return false;
            }


            bool allReady = true;
            for (int i = 0; i < slotStates.Length; i++)
            {
                allReady &= slotStates[i] == SlotState.Inactive || slotStates[i] == SlotState.Ready;
            }

            return allReady;
        }

        /// <summary>
        /// In multi-slot mode the item index is mapped through playerIndices, as in DrawItemAt.
        /// </summary>
        public bool ShouldDrawCaret(int itemIndex)
        {
            if (SlotCount == 1)
            {
                return slotStates[0] == SlotState.InMenu;
            }

            return slotStates[playerIndices[itemIndex]] == SlotState.InMenu;
        }

        /// <summary>
        /// This host has no title.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            title = null;
            color = default(Color);

            return false;
        }

        /// <summary>
        /// Copies the animation set of the existing player at playerIndex, inactive players
        /// included. The card rests on Idle and the menu on Ok, while the caller chooses the slot
        /// state. In one-slot mode the player index is written into slot 0.
        /// </summary>
        public void SetCharacter(int playerIndex, IReadOnlyContext updateContext, SlotState slotState)
        {
            Character player = updateContext.GameState.GetPlayerIncludeInactive(playerIndex);
            int slotIndex = SlotCount == 1 ? 0 : playerIndex;

            selectedCharacters[slotIndex] = new SelectedCharacter(updateContext.Definitions,
                player.animationSet);
            slotStates[slotIndex] = slotState;
            cardStates[slotIndex] = CardState.Idle;
            menuStates[slotIndex] = MenuState.Ok;

            UpdateMostRecent(slotIndex);
        }

        /// <summary>
        /// Uses the player index directly as a slot index. An invalid selection is stored but
        /// leaves the states unchanged, and the next Update then forces the slot Inactive.
        /// </summary>
        public void SetCharacterLocal(byte playerIndex, SelectedCharacter selectedCharacter, SlotState slotState)
        {
            selectedCharacters[playerIndex] = selectedCharacter;
            if (selectedCharacter.Valid)
            {
                slotStates[playerIndex] = slotState;
                cardStates[playerIndex] = CardState.Idle;
                menuStates[playerIndex] = MenuState.Ok;

                UpdateMostRecent(playerIndex);
            }
        }

        /// <summary>
        /// Wraps the CPU character's animation set in a SelectedCharacter and delegates to the
        /// overload below.
        /// </summary>
        public void SetCpuCharacter(IReadOnlyContext updateContext, SlotState slotState,
            Character cpuPlayer, int initiatedByPlayerIndex)
        {
            SetCpuCharacter(updateContext, slotState, new SelectedCharacter(updateContext.Definitions, cpuPlayer.animationSet), initiatedByPlayerIndex);
        }

        /// <summary>
        /// Always writes slot 0. Arena byte 2 and the owner index make GetUnlockCollectionForSlot
        /// fall back to the initiating player's unlocks when no controller owns the slot.
        /// </summary>
        public void SetCpuCharacter(IReadOnlyContext updateContext, SlotState slotState,
            SelectedCharacter selectedCharacter, int initiatedByPlayerIndex)
        {
            selectedCharacters[0] = selectedCharacter;
            slotStates[0] = slotState;
            cardStates[0] = CardState.Idle;
            menuStates[0] = MenuState.Ok;
            arenaSlotStates[0] = 2;
            cpuOwnerStates[0] = (byte)initiatedByPlayerIndex;

            UpdateMostRecent(0);
        }

        /// <summary>
        /// With a real update context while this menu is the parent's host, a full ready check
        /// exits and returns before any animation ticks. Otherwise each valid slot picks its card
        /// animation, ticks it and advances the card state when it finishes: Flip to IdleReverse,
        /// FlipReverse to Idle, Selecting to Idle. It then ticks the idle pose.
        /// </summary>
        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            UpdateContext updateContext = context as UpdateContext;
            if (updateContext != null && parent.host == this)
            {
                bool allPlayersReady = AllPlayersReady();
                if (allPlayersReady)
                {
                    ExitToParentMenuInSimulation(updateContext);
                    return;
                }
            }

            backgroundPlayer.Tick();

            gameState = context.GameState;
            for (int i = 0; i < selectedCharacters.Length; i++)
            {
                SelectedCharacter selectedCharacter = selectedCharacters[i];
                // Empty slots are reset every tick, so a slot never stays active or ready without
                // a character.
                if (!selectedCharacter.Valid)
                {
                    slotStates[i] = SlotState.Inactive;
                    cardStates[i] = CardState.Idle;
                    menuStates[i] = MenuState.Ok;
                    arenaSlotStates[i] = 0;

                    continue;
                }

                // Refreshed every tick, so a change to the arena state's entry for
                // playerIndexForSlot reaches every slot.
                if (gameState.currentLevelBehaviour != null && gameState.currentLevelBehaviour.arenaState != null
                    && playerIndexForSlot.HasValue)
                {
                    arenaSlotStates[i] = gameState.currentLevelBehaviour.arenaState.slotStates[this.playerIndexForSlot.Value];
                }

                // The animation is chosen before Tick, so a card state changed by input gets a
                // fresh player before it advances.
                SetCardAnimation(definitions, i);
                cardPlayers[i].Tick();

                switch (cardStates[i])
                {
                    case CardState.Flip:
                        if (cardPlayers[i].Done)
                        {
                            cardStates[i] = CardState.IdleReverse;
                        }
                        break;
                    case CardState.FlipReverse:
                        if (cardPlayers[i].Done)
                        {
                            cardStates[i] = CardState.Idle;
                        }
                        break;
                    case CardState.Selecting:
                        if (cardPlayers[i].Done)
                        {
                            cardStates[i] = CardState.Idle;
                        }
                        break;
                }
                // The idle animation is looked up every tick from the current character and skin.
                // The player is replaced only when that animation changes, so a new skin restarts
                // the pose, while idleDeltas keeps its sum.
                Animation idle = selectedCharacter.GetAnimationSet(definitions)[new TagSet(Symbols.Idle, Symbols.HoldingNothing)];
                if (idlePlayers[i].animation != idle)
                {
                    idlePlayers[i] = new AnimationPlayer(idle);
                }
                idlePlayers[i].Tick();
                idleDeltas[i] += idlePlayers[i].PositionDeltaThisTick();
            }
        }

        /// <summary>
        /// Needs currentLevelBehaviour to be non-null, since the arena state is read from it. In
        /// one-slot mode with an arena, the game setup level loads before the selections are
        /// accepted. One slot without an arena returns to the pause menu. In multi-slot mode, Arena
        /// or a blank nextLevel loads game setup and reattaches the arena state captured before the
        /// level change; any other case loads nextLevel.
        /// </summary>
        private void ExitToParentMenuInSimulation(UpdateContext updateContext)
        {
            ArenaState arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;
            if (SlotCount == 1 && arenaState != null)
            {
                Level level = updateContext.Definitions.levels["uilevels\\game-setup"];
                updateContext.GameState.SetAsCurrentLevel(level,
                    Symbols.DefaultSpawn, updateContext);
            }

            AcceptCharacterSelections(updateContext, updateContext.GameState);

            if (SlotCount == 1)
            {
                if (arenaState == null)
                {
                    // The update context serves as both context and audio player.
                    ExitToParentMenu(updateContext, updateContext);
                    return;
                }
            }
            else
            {
                if (gameType == GameType.Arena || string.IsNullOrWhiteSpace(nextLevel))
                {
                    Level level = updateContext.Definitions.levels["uilevels\\game-setup"];
                    updateContext.GameState.SetAsCurrentLevel(level,
                        Symbols.DefaultSpawn, updateContext);
                    updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
                }
                else
                {
                    // The call passes null as the menu music before the new level loads.
                    MusicManager.SetMenuMusic(null, true, false);
                    Level level = updateContext.Definitions.levels[nextLevel];
                    updateContext.GameState.SetAsCurrentLevel(level,
                        nextLevelSpawn, updateContext);
                    // Only the level stored under this key triggers the local autosave after
                    // loading.
                    if (level == updateContext.Definitions.levels["levels\\rchs-level-1"])
                    {
                        SaveGame.AutoSaveLocallyAfterFlashback(updateContext, updateContext.GameState, 
                            updateContext.Definitions);
                    }
                }
            }
        }

        /// <summary>
        /// Returns silently when the parent's playerIndex is outside 0..3 (for example the -9
        /// written by CancelItemAt) or that player is missing. The cast means the context must be
        /// an UpdateContext; any other context throws InvalidCastException. Control passes to that
        /// player's pause menu with a 45-tick cooldown and the cursor on item 3.
        /// </summary>
        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            if (parent.playerIndex < 0 || parent.playerIndex >= 4)
            {
                return;
            }
            UpdateContext cont = (UpdateContext) context;

            Character player = cont.GetAllPlayers(true)[parent.playerIndex];
            if (player == null)
            {
                return;
            }
            PlayerController playerController = (PlayerController)player.controller;
            PauseMenu pauseMenu = context.GameState.GetPauseMenuControlledBy(playerController);
            pauseMenu.coolDownTicks = 45;

            parent.Reset();
            parent.host = pauseMenu;
            parent.caretIndex = 3;
            parent.itemIndex = 3;
            parent.ResetSelectedItemIndex();
            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
        }

        /// <summary>
        /// In one-slot mode an existing player receives slot 0's choice. When that player is
        /// missing and the level behaviour is a GameSetupLevel, the CPUs are retained and a CPU is
        /// set at that index from slot 0. Otherwise each existing player 0..3 receives the choice
        /// in the slot with the same index.
        /// </summary>
        public void AcceptCharacterSelections(UpdateContext updateContext, IXNOLIXGameState gameState)
        {
            EnumerablePlayers oldPlayers = gameState.GetAllPlayers(true);
            if (SlotCount == 1 && playerIndexForSlot.HasValue)
            {
                Character player = oldPlayers[playerIndexForSlot.Value];
                if (player != null)
                {
                    AcceptCharacterInSlot(updateContext, gameState, player, playerIndexForSlot.Value);
                }
                else
                {
                    GameSetupLevel gameSetupLevel = updateContext.GameState.currentLevelBehaviour as GameSetupLevel;
                    if (gameSetupLevel != null)
                    {
                        gameSetupLevel.RetainCpuPlayers(updateContext);
                        gameSetupLevel.SetCpuPlayer(updateContext,
                            playerIndexForSlot.Value,
                            selectedCharacters[0].characterType,
                            selectedCharacters[0].GetAnimationSet(updateContext.Definitions));
                    }
                }
            }
            else
            {
                for (byte i = 0; i < 4; i++)
                {
                    Character player = oldPlayers[i];
                    if (player != null)
                    {
                        AcceptCharacterInSlot(updateContext, gameState, player, i);
                    }
                }
            }
        }

        /// <summary>
        /// An empty slot leaves the player's current character unchanged.
        /// </summary>
        void AcceptCharacterInSlot(UpdateContext updateContext, IXNOLIXGameState gameState,
            Character oldPlayer, byte playerIndex)
        {
            int index = SlotCount == 1 ? 0 : playerIndex;
            if (selectedCharacters[index].Valid)
            {
                updateContext.GameState.ChangePlayer(updateContext, playerIndex,
                    selectedCharacters[index].GetAnimationSet(updateContext.Definitions));
            }
        }

        /// <summary>
        /// Maps the card state to an animation. IdleReverse uses the shared blank card, and every
        /// other state is looked up in the character's set. The player is replaced only when the
        /// animation differs, so a running animation is not restarted each tick. An unknown state
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        void SetCardAnimation(Definitions definitions, int playerIndex)
        {
            AnimationSet animationSet = selectedCharacters[playerIndex].GetAnimationSet(definitions);
            Animation cardAnimation;
            switch (cardStates[playerIndex])
            {
                case CardState.Idle:
                    cardAnimation = animationSet[CardTags];
                    break;
                case CardState.IdleReverse:
                    cardAnimation = blankCard.animation;
                    break;
                case CardState.Flip:
                    cardAnimation = animationSet[FlipCardTags];
                    break;
                case CardState.FlipReverse:
                    cardAnimation = animationSet[FlipCardReverseTags];
                    break;
                case CardState.Selecting:
                    cardAnimation = animationSet[SelectCardTags];
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (cardPlayers[playerIndex].animation != cardAnimation)
            {
                cardPlayers[playerIndex] = new AnimationPlayer(cardAnimation);
            }
        }

        /// <summary>
        /// Card X is (slots - 1) * -45 + itemIndex * 90, which centres the row: four slots give
        /// -135, -45, 45 and 135, and one slot gives 0. Item 0 draws the background first so later
        /// items overlay it. It returns the caret position from the bracket menu, or itemPosition
        /// for an empty slot.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition,
            Position offset, CustomDrawContext drawContext, bool blink)
        {
            Position drawPosition = itemPosition;
            Definitions definitions = drawContext.definitions;
            Position backgroundOffset = new Position(0, 175, 0);

            // With one slot, every item draws slot 0. Otherwise playerIndices maps the item to a
            // slot.
            byte slotIndex = SlotCount == 1 ? (byte)0 : playerIndices[itemIndex];
            CardState cardState = cardStates[slotIndex];

            AnimationPlayer idlePlayer = idlePlayers[slotIndex];
            AnimationPlayer cardPlayer = cardPlayers[slotIndex];
            Position idleDelta = idleDeltas[slotIndex];
            SlotState slotState = slotStates[slotIndex];
            MenuState menuState = menuStates[slotIndex];

            Position cardPosition = new Position(
                (cardPlayers.Length - 1) * -45 + itemIndex * 90,
                43, 0);

            if (itemIndex == 0)
            {
                DrawBackground(drawContext, backgroundOffset);
            }

            if (selectedCharacters[slotIndex].Valid)
            {
                cardPlayer.CurrentFrame.Draw(drawContext, cardPosition, false);

                Unlock unlock = GetUnlockForSlot(slotIndex);
                // The info button shows only while the card face is visible: resting Idle, on the
                // first frame of Flip, or on the last frame of FlipReverse.
                if (unlock != null && gameType != GameType.Arena)
                {
                    bool drawInfoButton = false;
                    switch (cardState)
                    {
                        case CardState.Idle:
                            drawInfoButton = true;
                            break;
                        case CardState.Flip:
                            if (cardPlayer.frame == 0)
                            {
                                drawInfoButton = true;
                            }
                            break;
                        case CardState.FlipReverse:
                            if (cardPlayer.OnLastFrame)
                            {
                                drawInfoButton = true;
                            }
                            break;
                    }
                    if (drawInfoButton)
                    {
                        infoButtonPlayer.CurrentFrame.Draw(drawContext,
                            new Position(cardPosition.X + 37, cardPosition.Y + 115, 0), false);
                    }
                }

                // Stats draw in the complementary states: resting IdleReverse, the last frame of
                // Flip, or the first frame of FlipReverse. This case has no Arena check.
                if (unlock != null)
                {
                    bool backwardsCard = false;
                    switch (cardState)
                    {
                        case CardState.IdleReverse:
                            backwardsCard = true;
                            break;
                        case CardState.Flip:
                            if (cardPlayer.OnLastFrame)
                            {
                                backwardsCard = true;
                            }
                            break;
                        case CardState.FlipReverse:
                            if (cardPlayer.frame == 0)
                            {
                                backwardsCard = true;
                            }
                            break;
                    }
                    if (backwardsCard)
                    {
                        Position statsTopLeftCorner = new Position(cardPosition.X - 39, cardPosition.Y + 127, 0);
                        Position statsBottomLeftCorner = new Position(cardPosition.X + 3, cardPosition.Y - 213, 0);
                        CardDrawer.DrawCardStats(drawContext, cardPosition, selectedCharacters[slotIndex].characterType,
                            unlock, statsTopLeftCorner, statsBottomLeftCorner);
                    }
                }

                // The podium and the bracket menu draw after the card, so they sit on top of it.
                DrawPodium(drawContext, cardPosition, idleDelta, idlePlayer, definitions);
                Color lineColor = NESColors.White;

                drawPosition = DrawBracketMenu(drawContext, cardPosition, slotState,
                    menuState, selectedCharacters[slotIndex].characterType, lineColor);
            }
            else
            {
                DrawEmptySlot(drawContext, cardPosition);
            }

            return drawPosition;
        }

        /// <summary>
        /// While InMenu it draws the bracket and the current entry. Rename is greyed for non-heroes
        /// or in simulation, Skin when no alternate animation sets exist, and Reset for non-heroes.
        /// While Selecting it draws the custom name, the class subtitle and carets. Any other state
        /// draws nothing here and returns Position.Zero.
        /// </summary>
        Position DrawBracketMenu(CustomDrawContext drawContext, Position cardPosition,
            SlotState slotState, MenuState menuState, CharacterType characterType, Color lineColor)
        {
            string line;
            Position drawPosition = new Position(cardPosition.X - 45, cardPosition.Y - 67, 0);

            if (slotState == SlotState.InMenu)
            {
                bracketPlayer.CurrentFrame.Draw(drawContext,
                    new Position(cardPosition.X, cardPosition.Y - 40, 0), false);
                switch (menuState)
                {
                    case MenuState.Ok:
                        line = drawContext.definitions.GetSingleString(Symbols.OK,
                            drawContext.localSettings.language);
                        break;
                    case MenuState.Rename:
                        if (!characterType.IsHero() || inSimulation)
                        {
                            lineColor = NESColors.Silver;
                        }
                        line = drawContext.definitions.GetSingleString(Symbols.Rename,
                            drawContext.localSettings.language);
                        break;
                    case MenuState.Skin:
                        if (drawContext.definitions.GetAnimationSetsIfMany(characterType) == null)
                        {
                            lineColor = NESColors.Silver;
                        }

                        line = drawContext.definitions.GetSingleString(Symbols.Skin,
                            drawContext.localSettings.language);
                        break;
                    case MenuState.Reset:
                        if (!characterType.IsHero())
                        {
                            lineColor = NESColors.Silver;
                        }
                        line = drawContext.definitions.GetSingleString(Symbols.Reset,
                            drawContext.localSettings.language);
                        break;
                    case MenuState.ResetConfirm:
                        line = drawContext.definitions.GetSingleString(Symbols.Confirm,
                            drawContext.localSettings.language);
                        break;
                    default:
                        throw new ArgumentException();

                }
                if (line != null)
                {
                    Position caretPosition = DrawBracketMenuLine(drawContext, drawPosition, line, lineColor, slotState);
                    return caretPosition;
                }
            }
            else if (slotState == SlotState.Selecting)
            {
                // Selecting raises the name line by 5 to make room for the subtitle underneath.
                drawPosition.Y = drawPosition.Y - 5;
                bracketPlayer.CurrentFrame.Draw(drawContext,
                    new Position(cardPosition.X, cardPosition.Y - 40, 0), false);

                // Without a game state the name is empty, which still yields a caret position.
                line = string.Empty;
                if (gameState != null)
                {
                    line = gameState.GetCustomName(characterType);
                }
                lineColor = NESColors.Jasmine;
                Position caretPosition = DrawBracketMenuLine(drawContext, drawPosition, line, lineColor, slotState);

                string subTitle = drawContext.definitions.GetSingleString(
                    drawContext.definitions.GetCharacterClassTags(characterType),
                    drawContext.localSettings.language);
                // The subtitle box sits 10 above the name in Position terms and has the same
                // 90-pixel width.
                Rectangle bounds = new Rectangle(
                    drawPosition.X, drawPosition.Y + 10, 90, 15);
                drawContext.DrawAlignedString(drawContext.defaultFont, subTitle, bounds,
                    CustomDrawContext.Alignment.Center, NESColors.Silver);

                if (slotState == SlotState.Selecting)
                {
                    // The carets bracket the name. Example: caret X 100 and a name 40 wide put the
                    // left caret at 96 and the right one at 100 - 5 + 40 + 7 = 142.
                    int nameLength = (int)drawContext.defaultFont.MeasureString(line).X;
                    drawContext.definitions.hud[new TagSet(Symbols.Caret)].Frames[0].Draw(drawContext,
                        new Position(caretPosition.X - 4, caretPosition.Y + 3, 0),
                        true, NESColors.White);
                    drawContext.definitions.hud[new TagSet(Symbols.Caret)].Frames[0].Draw(drawContext,
                        new Position(caretPosition.X - 5 + nameLength + 7, caretPosition.Y + 3, 0),
                            false, NESColors.White);
                }

                return caretPosition;
            }

            return Position.Zero;
        }

        /// <summary>
        /// Centres the line in a 90 by 13 box. It then subtracts half the measured text width from
        /// the returned X and adds 8 (Selecting) or 9 to Y. Y is negated to turn the display
        /// coordinate into a Position. Example: returned (150, 60), text 30 wide, InMenu gives
        /// (135, -69).
        /// </summary>
        static Position DrawBracketMenuLine(CustomDrawContext drawContext,
            Position displayPosition, string line, Color lineColor, SlotState slotState)
        {
            Rectangle bounds = new Rectangle(
                    displayPosition.X, displayPosition.Y, 90, 13);
            Vector2 vector = drawContext.DrawAlignedString(drawContext.defaultFont,
                line, bounds, CustomDrawContext.Alignment.Center, lineColor);
            int nameLength = (int)drawContext.defaultFont.MeasureString(line).X;
            vector.X = vector.X - nameLength / 2;
            vector.Y = vector.Y + (slotState == SlotState.Selecting ? 8 : 9);
            return new Position((int)vector.X, -(int)vector.Y, 0);
        }

        /// <summary>
        /// The spotlight sits 13 below the card position. The figure is centred on its cached
        /// bounds with offset -(startX + Width / 2), so startX -10 and Width 30 give -5. It then
        /// moves by the accumulated idle delta. Nothing is drawn while the idle player has no
        /// animation.
        /// </summary>
        void DrawPodium(CustomDrawContext drawContext, Position cardPosition, Position idleDelta,
            AnimationPlayer idlePlayer, Definitions definitions)
        {
            Position podiumPosition = new Position(cardPosition.X, cardPosition.Y - 9, 0);
            podiumPosition += idleDelta;
            if (idlePlayer.animation != null)
            {
                spotlightPlayer.CurrentFrame.Draw(drawContext,
                    new Position(cardPosition.X, cardPosition.Y - 13, 0), false);
                Bounds idleBounds = idlePlayer.animation.cachedBounds;
                int idleXOffset = -(idleBounds.startX + idleBounds.Width/2);
                idlePlayer.CurrentFrame.Draw(drawContext, podiumPosition + new Position(idleXOffset, 0, 0), false);
            }
        }

        /// <summary>
        /// Draws the blank card with two prompt lines. The second line sits one measured line
        /// height lower, and the button icon sits 11 right of the text start and 13 below the first
        /// line.
        /// </summary>
        void DrawEmptySlot(CustomDrawContext drawContext, Position cardPosition)
        {
            blankCard.CurrentFrame.Draw(drawContext, cardPosition, false);

            string line1 = drawContext.definitions.GetSingleString(Symbols.Press, drawContext.localSettings.language);
            string line2 = drawContext.definitions.GetSingleString(Symbols.ToJoin, drawContext.localSettings.language);
            int lineHeight = (int)drawContext.defaultFont.MeasureString(line1).Y;

            drawContext.DrawString(drawContext.defaultFont, line1,
                new Position(cardPosition.X - 30, cardPosition.Y + 102, 0).ToDisplay,
                Color.White);

            drawContext.DrawString(drawContext.defaultFont, line2,
                new Position(cardPosition.X - 30, cardPosition.Y + 102 - lineHeight, 0).ToDisplay,
                Color.White);

            aButton.CurrentFrame.Draw(drawContext,
                new Position(41 + cardPosition.X - 30, cardPosition.Y + 102 + -13, 0), false);
        }

        /// <summary>
        /// The background draws at the origin and the title at the offset from DrawItemAt, 175 up.
        /// </summary>
        void DrawBackground(CustomDrawContext drawContext, Position titlePosition)
        {
            backgroundPlayer.CurrentFrame.Draw(drawContext, Position.Zero, false);
            titlePlayer.CurrentFrame.Draw(drawContext, titlePosition, false);
        }

        /// <summary>
        /// Flips a slot's card. Use or Select works at any time, and Block or Special only once the
        /// card is on its last frame. An empty slot, no unlock or Arena plays the negative cue; an
        /// Inactive slot returns silently. Mid-flip the direction reverses. SetCardAnimation runs
        /// at once so the new animation starts before the next draw.
        /// </summary>
        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc,
            PlayerInput input, int playerIndex)
        {
            int slotIndex = ResolveSlotIndex(playerIndex);

            // Guards players whose slot lies beyond the arrays, for example player 3 when only two
            // slots exist.
            if (slotIndex > cardStates.Length - 1)
            {
                return;
            }

            if ((cardPlayers[slotIndex].OnLastFrame && input.WentDown(PlayerButton.Block))
                || input.WentDown(PlayerButton.Use)
                || (cardPlayers[slotIndex].OnLastFrame && input.WentDown(PlayerButton.Special))
                || input.WentDown(PlayerButton.Select))
            {
                if (!selectedCharacters[slotIndex].Valid)
                {
                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                    return;
                }

                Unlock unlock = GetUnlockForSlot(slotIndex);
                if (unlock == null)
                {
                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                    return;
                }

                if (gameType == GameType.Arena)
                {
                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                    return;
                }

                switch (slotStates[slotIndex])
                {
                    case SlotState.Selecting:
                    case SlotState.InMenu:
                    case SlotState.Ready:
                        break;
                    default:
                        return;
                }

                audioPlayer.PlayCueGlobal(CueName.CardFlipSound);
                switch (cardStates[slotIndex])
                {
                    case CardState.Idle:
                        cardStates[slotIndex] = CardState.Flip;
                        break;
                    case CardState.IdleReverse:
                        cardStates[slotIndex] = CardState.FlipReverse;
                        break;
                    case CardState.Flip:
                        cardStates[slotIndex] = CardState.FlipReverse;
                        break;
                    case CardState.FlipReverse:
                        cardStates[slotIndex] = CardState.Flip;
                        break;
                }
                SetCardAnimation(context.Definitions, slotIndex);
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
        /// Here an itemIndex of -1 acts as a confirm and any other value steps forward. It advances
        /// the slot through its life cycle or the menu cursor. Refusals play the negative cue and
        /// return false, and a Ready slot returns false silently. On success it calls Update so
        /// states and animations refresh at once.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions,
            IAudioPlayer audioPlayer, ILocalizationProvider loc,
            int playerIndex)
        {
            int slotIndex = ResolveSlotIndex(playerIndex);

            switch (slotStates[slotIndex])
            {
                case SlotState.Inactive:
                    if (itemIndex == -1)
                    {
                        // Joins only if CycleCharacter finds a character, either the most recent
                        // one or the next available. Otherwise the slot stays Inactive.
                        if (CycleCharacter(context, slotIndex, 1))
                        {
                            slotStates[slotIndex] = SlotState.Selecting;
                            cardStates[slotIndex] = CardState.Selecting;
                            menuStates[slotIndex] = MenuState.Ok;
                        }
                    }
                    else
                    {
                        audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                        return false;
                    }
                    break;
                case SlotState.Selecting:
                    if (itemIndex == -1)
                    {
                        slotStates[slotIndex] = SlotState.InMenu;
                        menuStates[slotIndex] = MenuState.Ok;
                    }
                    else
                    {
                        // The select animation and its cue play only when the card is resting
                        // Idle.
                        CycleCharacter(context, slotIndex, 1);
                        if (cardStates[slotIndex] == CardState.Idle)
                        {
                            cardStates[slotIndex] = CardState.Selecting;
                            audioPlayer.PlayCueGlobal(CueName.CardSelectSound);
                        }
                        SetCardAnimation(context.Definitions, slotIndex);
                    }
                    break;
                case SlotState.InMenu:
                    if (itemIndex == -1)
                    {
                        switch (menuStates[slotIndex])
                        {
                            case MenuState.Ok:
                                slotStates[slotIndex] = SlotState.Ready;
                                break;
                            case MenuState.Rename:
                                // Rename is refused under an UpdateContext and for non-heroes.
                                // Otherwise this method changes no state, and PlayerChangingName
                                // keeps reporting the Rename cursor.
                                var updateContext = context as UpdateContext;
                                if (updateContext != null)
                                {
                                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                                    return false;
                                }
                                if (!selectedCharacters[slotIndex].characterType.IsHero())
                                {
                                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                                    return false;
                                }
                                break;
                            case MenuState.Skin:
                                AnimationSet[] animationSets =
                                    definitions.GetAnimationSetsIfMany(selectedCharacters[slotIndex].characterType);
                                if (animationSets == null)
                                {
                                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                                    return false;
                                }
                                // Skins wrap around: with three animation sets, index 2 goes to 3
                                // and back to 0.
                                selectedCharacters[slotIndex].skinIndex++;
                                if (selectedCharacters[slotIndex].skinIndex >= animationSets.Length)
                                {
                                    selectedCharacters[slotIndex].skinIndex = 0;
                                }
                                UpdateMostRecent(slotIndex);
                                break;
                            case MenuState.Reset:
                                if (!selectedCharacters[slotIndex].characterType.IsHero())
                                {
                                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                                    return false;
                                }
                                menuStates[slotIndex] = MenuState.ResetConfirm;
                                break;
                            case MenuState.ResetConfirm:
                                // Resets the hero in the slot's unlock collection and returns the
                                // cursor to Ok. The card is set to Flip unless it is already
                                // IdleReverse or FlipReverse.
                                UnlockCollection unlockCollection = GetUnlockCollectionForSlot(slotIndex);
                                unlockCollection.ResetHero(selectedCharacters[slotIndex].characterType);
                                menuStates[slotIndex] = MenuState.Ok;
                                if (cardStates[slotIndex] != CardState.FlipReverse
                                    && cardStates[slotIndex] != CardState.IdleReverse)
                                {
                                    cardStates[slotIndex] = CardState.Flip;
                                }
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    else
                    {
                        // A forward step leaves ResetConfirm unchanged because it has no case
                        // here.
                        switch (menuStates[slotIndex])
                        {
                            case MenuState.Ok:
                                menuStates[slotIndex] = inSimulation ? MenuState.Skin : MenuState.Rename;
                                break;
                            case MenuState.Rename:
                                menuStates[slotIndex] = MenuState.Skin;
                                break;
                            case MenuState.Skin:
                                menuStates[slotIndex] = inSimulation ? MenuState.Ok : MenuState.Reset;
                                break;
                            case MenuState.Reset:
                                menuStates[slotIndex] = MenuState.Ok;
                                break;
                        }
                    }
                    break;
                case SlotState.Ready:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Update(context, definitions);
            return true;
        }

        /// <summary>
        /// Here an itemIndex of -1 acts as back and any other value steps backward. Like
        /// SelectItemAt, it ends by running Update and returning true unless the action was
        /// refused.
        /// </summary>
        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions,
            IAudioPlayer audioPlayer, ILocalizationProvider loc,
            int playerIndex)
        {
            int slotIndex = ResolveSlotIndex(playerIndex);

            switch (slotStates[slotIndex])
            {
                case SlotState.Inactive:
                    if (itemIndex == -1)
                    {
                        // Backing out while every slot is empty writes -9, which fails
                        // ExitToParentMenu's 0..3 check.
                        if (!AtLeastOnePlayerActive())
                        {
                            parent.playerIndex = -9;
                        }
                    }
                    else
                    {
                        audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                        return false;
                    }
                    break;
                case SlotState.Selecting:
                    if (itemIndex == -1)
                    {
                        int activeSlots = 0;
                        for (int i = 0; i < slotStates.Length; i++)
                        {
                            if (slotStates[i] != SlotState.Inactive)
                            {
                                activeSlots++;
                            }
                        }

                        // In multi-slot mode a player leaves only if another slot stays active and
                        // the context is not an UpdateContext. One slot becomes Ready with
                        // singleSlotDidCancel set, so the exit path follows. Anything else is
                        // refused.
                        if (SlotCount > 1 && activeSlots > 1 && !(context is UpdateContext))
                        {
                            selectedCharacters[slotIndex] = default(SelectedCharacter);
                            slotStates[slotIndex] = SlotState.Inactive;
                        }
                        else if (SlotCount == 1)
                        {
                            slotStates[slotIndex] = SlotState.Ready;
                            singleSlotDidCancel = true;
                        }
                        else
                        {
                            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                            return false;
                        }
                    }
                    else
                    {
                        // Unlike the forward step, the cue here plays on every backward cycle.
                        CycleCharacter(context, slotIndex, -1);
                        if (cardStates[slotIndex] == CardState.Idle)
                        {
                            cardStates[slotIndex] = CardState.Selecting;
                        }
                        SetCardAnimation(definitions, slotIndex);
                        audioPlayer.PlayCueGlobal(CueName.CardSelectSound);
                    }
                    break;
                case SlotState.InMenu:
                    if (itemIndex == -1)
                    {
                        // Back from ResetConfirm returns to Reset. Any other entry drops the slot
                        // to Selecting and keeps the cursor value, which SelectItemAt resets to Ok
                        // on re-entry.
                        switch (menuStates[slotIndex])
                        {
                            case MenuState.ResetConfirm:
                                menuStates[slotIndex] = MenuState.Reset;
                                break;
                            default:
                                slotStates[slotIndex] = SlotState.Selecting;
                                break;
                        }
                    }
                    else
                    {
                        // A backward step goes Ok, Reset, Skin, Rename, then back to Ok, or
                        // alternates Ok and Skin in simulation.
                        switch (menuStates[slotIndex])
                        {
                            case MenuState.Ok:
                                menuStates[slotIndex] = inSimulation ? MenuState.Skin : MenuState.Reset;
                                break;
                            case MenuState.Rename:
                                menuStates[slotIndex] = MenuState.Ok;
                                break;
                            case MenuState.Skin:
                                menuStates[slotIndex] = inSimulation ? MenuState.Ok : MenuState.Rename;
                                break;
                            case MenuState.Reset:
                                menuStates[slotIndex] = MenuState.Skin;
                                break;
                        }
                    }
                    break;
                case SlotState.Ready:
                    // Leaving Ready replays the select card animation.
                    slotStates[slotIndex] = SlotState.Selecting;
                    cardStates[slotIndex] = CardState.Selecting;
                    menuStates[slotIndex] = MenuState.Ok;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Update(context, definitions);
            return true;
        }

        /// <summary>
        /// Needs a non-null unlock collection. The mask depends on Arena, act 0, the won-and-reset
        /// flag and the exclusive-hero flag. An empty slot first takes its most recent character if
        /// the mask allows it. Otherwise it steps in the given direction. It returns false when
        /// nothing differs, such as one available character. A new character resets skinIndex to 0.
        /// </summary>
        public bool CycleCharacter(IReadOnlyContext context, int slotIndex, int direction)
        {
            UnlockCollection unlockCollection = GetUnlockCollectionForSlot(slotIndex);
            bool isArena = gameType == GameType.Arena;

            ulong mask = UnlockCollection.GetMaskFor(
                isArena,
                context.GameState.storyProgress.Act == 0,
                context.GameState.storyProgress.wonAndResetStory,
                unlockCollection.HasExclusiveKunioAndRiki);

            if (!selectedCharacters[slotIndex].Valid
                && mostRecentCharacter != null
                && slotIndex < mostRecentCharacter.Length
                && unlockCollection.IsAvailable(mostRecentCharacter[slotIndex].characterType, mask))
            {
                selectedCharacters[slotIndex] = mostRecentCharacter[slotIndex];
                return true;
            }

            CharacterType next = unlockCollection.GetNextAvailable(
                selectedCharacters[slotIndex].characterType, 
                mask,
                direction);
            if (next != CharacterType.Invalid && next != selectedCharacters[slotIndex].characterType)
            {
                selectedCharacters[slotIndex].characterType = next;
                selectedCharacters[slotIndex].skinIndex = 0;
                UpdateMostRecent(slotIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// No hit zones; items are not picked by position.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }

        /// <summary>
        /// Unlike DrawItemAt, this does not apply playerIndices. One slot maps every player to 0.
        /// </summary>
        public int ResolveSlotIndex(int playerIndex)
        {
            int slotIndex = SlotCount == 1 ? 0 : playerIndex;
            return slotIndex;
        }
    }
}
