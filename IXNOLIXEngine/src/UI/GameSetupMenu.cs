/*
 * Runs a lobby screen where players pick story or arena play, change settings, add CPU opponents,
 * arrange arena teams and then start the game. Update copies the state it needs from the shared
 * GameState into fields each frame, and DrawItemAt, SelectItemAt and CustomInput read those fields
 * and write changes back to GameState or ArenaState. Row indices are fixed: 0 is game type, 1–4
 * are the left column and 5–8 the right column. The add-CPU row, the team capsule row and Ready
 * sit at the end, and their positions depend on ItemsPerPage. A successful start stores the frame
 * counter in exitStarted, and ReadyToStart turns true 66 Update calls later. Subclasses supply the
 * character, CPU and arena pickers through the abstract methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Common;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI.Helpers;
using IXNOLIX.Engine.Story;
using Symbols = IXNOLIX.Engine.Symbols;

namespace IXNOLIX.Engine.UI
{
    /// <summary>
    /// Every host interface member has a fixed value or a short computation. All per-lobby state
    /// lives in the fields below, so each instance serves one setup session.
    /// </summary>
    public abstract class GameSetupMenu : IDrawableGameMenuHost, IGameMenuHost, ISubMenu
    {
        #region Fields

        /// <summary>
        /// Number of player slots. It bounds the slot loops and sizes cpuPlayers. It is also the
        /// shift applied to parentMenu.itemIndex when the row list grows from 7 rows to 11 or 12
        /// and back, which moves the cursor between add-CPU positions 5 and 9.
        /// </summary>
        protected const byte slots = 4;
        protected readonly GameMenu parentMenu;
        /// <summary>
        /// Incremented once per Update call. It is the clock that TimeElapsed and exitStarted are
        /// measured against.
        /// </summary>
        private ushort readyFrameCounter;
        /// <summary>
        /// -1 means no start has been cued. Otherwise it holds the readyFrameCounter value at the
        /// moment TryStartGame succeeded. It drives StartCued, ReadyToStart and ShouldDrawCaret,
        /// and it hides every row except the backdrop while drawing.
        /// </summary>
        private int exitStarted = -1;
        /// <summary>
        /// Cached from ArenaState by UpdateTeamSelection, so it is refreshed only while an arena
        /// state exists. It sets the team index for the next CPU player and decides
        /// ShouldDrawCapsule.
        /// </summary>
        private byte teamCount;
        /// <summary>
        /// CPU count cached by UpdateTeamSelection. It is added to the human count in
        /// TotalPlayersCount, which gates most of the arena rows.
        /// </summary>
        private byte cpuPlayersCount;
        /// <summary>
        /// Computed by TeamCapsuleCalculator from team indices, capsule order and slot states. It
        /// picks which branch of DrawTeamSelectionCapsule draws the boxes.
        /// </summary>
        private CapsuleLayout capsuleLayout;
        /// <summary>
        /// Built from GameState.random in the constructor. It is used only when
        /// FillSlotWithRandomCpuPlayer picks a random CPU character.
        /// </summary>
        private readonly XorShift random;
        /// <summary>
        /// Cursor position inside the team capsule, in capsule order rather than slot order.
        /// Browsing wraps it within 0..TotalPlayersCount-1. It is reset to 0 when a human leaves a
        /// slot or when the first CPU joins a solo player.
        /// </summary>
        protected sbyte capsuleIndex;
        /// <summary>
        /// True while the capsule entry under the cursor is picked up, so Left and Right slide that
        /// player between teams instead of moving the cursor. Selecting the capsule row toggles it.
        /// Up, Down or cancel clears it, and so does a human leaving a slot.
        /// </summary>
        protected bool selectingTeam;
        /// <summary>
        /// Armed when team mode is entered and disarmed by any slide. If select is pressed again on
        /// a CPU entry while it is armed, the CPU character picker opens instead of leaving team
        /// mode.
        /// </summary>
        protected bool canSelectCpuPlayer;
        /// <summary>
        /// One cached Character per slot index 0–3, filled by FillSlotWithRandomCpuPlayer or
        /// ResolveCpuPlayer. It feeds the backdrop pawns, and on start its animation sets are
        /// copied into ArenaState.arenaPlayers.
        /// </summary>
        protected Character[] cpuPlayers = new Character[slots];
        /// <summary>
        /// Act that the story "Act" row shows and resets to. It starts at the current story act,
        /// and each select cycles it 0→1→2→3→0 before rebuilding story progress.
        /// </summary>
        private byte? resetToAct;
        protected GameType gameType;
        private bool friendlyFire;
        protected Language language;
        /// <summary>
        /// Text key for the level-name rows: the last arena level's behaviour name in arena play,
        /// otherwise the last story level's.
        /// </summary>
        private string levelBehaviourName;
        /// <summary>
        /// Indexed by slot 0–3. The code treats a null entry as a slot with no human in it.
        /// </summary>
        private EnumerablePlayers allPlayers;
        /// <summary>
        /// Copied each Update from WonTheGameOrNewGamePlus. It gates the act-reset row, the free
        /// cycling of story difficulty and the NewGamePlus step in that cycle.
        /// </summary>
        private bool hasWonTheGame;
        private byte storyAct;
        private string storyDifficulty;
        /// <summary>
        /// Modal opened when a locked story difficulty is selected. It is updated and drawn only
        /// while its playerIndex is above -1.
        /// </summary>
        public readonly DrawableGameMenu warningModal;
        public bool unlockDifficulty;

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called from row 1 with the player who pressed select.
        /// </summary>
        public abstract void SelectCharacters(IReadOnlyContext context, int initiatedByPlayerIndex);
        /// <summary>
        /// Called from the capsule row when select is pressed on a CPU entry with
        /// canSelectCpuPlayer armed. It receives the capsule position and the Character that
        /// ResolveCpuPlayer found or created.
        /// </summary>
        public abstract void SelectCpuCharacter(IReadOnlyContext context, int initiatedByPlayerIndex, int capsuleIndex, Character cpuPlayer);
        /// <summary>
        /// Called from row 5 only when at least two players, human or CPU, are present.
        /// </summary>
        public abstract void SelectArena(IReadOnlyContext context, int initiatedByPlayerIndex);
        /// <summary>
        /// Called by RetainCpuPlayers once for each slot marked as CPU, with that slot's character
        /// type and default-skin animation set.
        /// </summary>
        public abstract void SetCpuPlayer(IReadOnlyContext context, byte i, CharacterType characterType, AnimationSet animationSet);
        /// <summary>
        /// Called whenever the game-type row switches play to Story.
        /// </summary>
        public abstract void FilterNonStoryCharacters(IReadOnlyContext context);

        #endregion

        #region Derived Properties

        /// <summary>
        /// The host properties from here on are constants. The menu is always active, lays out at
        /// once, has no transition or background, and does not wrap. Navigation is up/down only,
        /// with the default paging input.
        /// </summary>
        public bool IsActive => true;

        /// <summary>
        /// Virtual so a subclass can move or resize the 360×224 box. The -180 x offset centres the
        /// 360-wide box on x = 0.
        /// </summary>
        public virtual Position Position => new Position(-180, 200);

        public virtual int Width => 360;

        public virtual int Height => 224;

        public bool DeferLayout => false;

        public TransitionDirection? Transition => null;

        public bool HasBackground => false;

        /// <summary>
        /// Reports ItemsPerPage as the total count, so the whole list is one page. SelectItem
        /// relies on this: count / ItemsPerPage is 1, which gives pageStart 0.
        /// </summary>
        public int GetCount(Definitions definitions) => ItemsPerPage;

        public bool IsCircular => false;

        public bool UseLeftRightNavigation => false;

        public bool UseLeftRightSelection => false;

        public bool UseDefaultPagingInput => true;

        /// <summary>
        /// Row count depends on mode and players. Because the last row is always Ready, the add-CPU
        /// and capsule rows are found relative to this value instead of fixed numbers.
        /// </summary>
        public int ItemsPerPage
        {
            get
            {
                // Story play has 6 rows: 0 game type, 1–4 left column, 5 Ready.
                if (ArenaState is null)
                    return 6;
                // A solo arena has 7 rows: 0–4, add-CPU at 5 and Ready at 6. The right-column
                // settings stay out of reach until a second player joins.
                if (TotalPlayersCount <= 1)
                    return 7;
                // Two or more arena players give 11 rows: 0–8, add-CPU at 9 and Ready at 10. When
                // the capsule is shown, 12 rows: add-CPU 9, capsule 10, Ready 11.
                return ShouldDrawCapsule ? 12 : 11;
            }
        }

        /// <summary>
        /// Re-read from currentLevelBehaviour.arenaState on every Update. Null means story setup,
        /// and nearly every draw and select branch switches on that.
        /// </summary>
        public ArenaState ArenaState { get; private set; }

        /// <summary>
        /// True only when no start is cued and no player is picked up in the capsule.
        /// </summary>
        public bool ShouldDropOut => !StartCued && !selectingTeam;

        public bool StartCued => exitStarted != -1;

        /// <summary>
        /// Example: a start cued at counter 120 makes this true from counter 186 onward.
        /// </summary>
        public bool ReadyToStart => StartCued && TimeElapsed(exitStarted, 66);

        /// <summary>
        /// Needs at least one team and a player count other than one. One human and no CPU gives
        /// false; two humans with teams gives true.
        /// </summary>
        public bool ShouldDrawCapsule => teamCount > 0 && TotalPlayersCount != 1;

        /// <summary>
        /// Humans come from the snapshot taken by GetAllPlayers(true). CPUs come from the cached
        /// count, which is not refreshed in story play.
        /// </summary>
        public int TotalPlayersCount => allPlayers.Count + cpuPlayersCount;

        #endregion

        /// <summary>
        /// Prepares the parent cursor and GameState. Update has not yet run here, so the fields
        /// copied from GameState still hold their defaults.
        /// </summary>
        protected GameSetupMenu(IReadOnlyContext context, GameMenu parentMenu)
        {
            this.parentMenu = parentMenu;

            // Runs before any player data is read, so the first snapshot sees the reset players.
            context.GameState.ResetPlayerChangesAfterArena();

            // ArenaState is still null at this point, so ItemsPerPage returns 6 and the parent
            // cursor starts on row 5, the Ready row of the story list.
            parentMenu.itemIndex = (byte)(ItemsPerPage - 1);
            parentMenu.caretIndex = (byte)(ItemsPerPage - 1);
            language = context.GameState.language;
            // Sets GameState's game type from whether the current level behaviour carries an arena
            // state. The gameType field catches up on the next Update.
            context.GameState.gameType = context.GameState.currentLevelBehaviour.arenaState is not null ? GameType.Arena : GameType.Story;

            // A story already in hard or no-progression mode needs no unlock, so the difficulty
            // row is freed at once.
            if (context.GameState.storyProgress.hardMode || context.GameState.storyProgress.noProgressionMode)
                unlockDifficulty = true;

            random = new XorShift(context.GameState.random);
            // Starts the act row at the current act, so the first press moves it one step forward
            // from there.
            resetToAct = context.GameState.storyProgress.Act;

            warningModal = new DrawableGameMenu();
        }

        /// <summary>
        /// Always supplies a title: the uppercase game-setup string in Jasmine.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            title = drawContext.definitions.GetSingleStringUppercase(new TagSet(Symbols.GameSetup), language);
            color = NESColors.Jasmine;
            return true;
        }

        /// <summary>
        /// Hides the caret on every row once a start is cued, whatever the row.
        /// </summary>
        public bool ShouldDrawCaret(int itemIndex) => exitStarted == -1;

        /// <summary>
        /// Must run before drawing or selecting, because DrawItemAt and SelectItemAt read only the
        /// fields it fills.
        /// </summary>
        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            readyFrameCounter++;

            #region Determine State

            ArenaState = context.GameState.currentLevelBehaviour.arenaState;
            // Picks the level name source from the gameType field.
            levelBehaviourName = gameType == GameType.Arena ? context.GameState.lastArenaLevel.behaviourName : context.GameState.storyProgress.lastLevel.behaviourName;
            allPlayers = context.GameState.GetAllPlayers(true);
            friendlyFire = context.GameState.friendlyFire;
            language = context.GameState.language;
            gameType = context.GameState.gameType;
            hasWonTheGame = context.GameState.storyProgress.WonTheGameOrNewGamePlus;
            storyAct = context.GameState.storyProgress.Act;
            storyDifficulty = GetStoryDifficultySymbol(context);

            #endregion

            // Team slots are reconciled only in arena play. teamCount, cpuPlayersCount and
            // capsuleLayout keep their last values otherwise.
            if (ArenaState is not null)
                UpdateTeamSelection();

            // The modal updates only while shown. A playerIndex of -1 or lower means it is closed.
            if (warningModal.playerIndex > -1)
                warningModal.Update(context, context.Definitions);
        }

        /// <summary>
        /// Maps the two flags to four symbols. Both set gives Insane, hard only gives Hard,
        /// no-progression only gives NewGamePlus, and neither gives Story. ToggleDifficulty steps
        /// through these same pairs.
        /// </summary>
        private string GetStoryDifficultySymbol(IReadOnlyContext context)
        {
            if (context.GameState.HardMode && context.GameState.NoProgressionMode)
                return Symbols.Insane;
            if (context.GameState.HardMode && !context.GameState.NoProgressionMode)
                return Symbols.Hard;
            if (!context.GameState.HardMode && context.GameState.NoProgressionMode)
                return Symbols.NewGamePlus;
            return Symbols.Story;
        }

        /// <summary>
        /// Per the comments below, slot states are 0 empty, 1 human and 2 CPU. The loop brings
        /// those states in line with which humans are present, then renumbers teams and caches the
        /// counts the draw code uses.
        /// </summary>
        private void UpdateTeamSelection()
        {
            // Read once before the loop so the cap check below compares against the count at
            // entry.
            byte teams = ArenaState.GetTeamCount();

            // keep player where they are
            for (var i = 0; i < ArenaState.slotStates.Length; i++)
            {
                // add 0 if there's a player and they're not already accounted for, increment team count
                if ((ArenaState.slotStates[i] == 0) && (allPlayers[i] is not null))
                {
                    // Example: with 2 teams at entry the newcomer gets the index returned by
                    // GetTeamCount now. With 4 teams at entry they join index 3.
                    var teamIndex = (byte)((teams < 4) ? ArenaState.GetTeamCount() : teams - 1); // 4 is cap, so it makes sure that when we gotta put a player next to the 3 teams we don't make it 4 but put it on a team
                    ArenaState.slotStates[i] = 1;
                    ArenaState.teamIndices[i] = teamIndex;
                }
                // 2: cpu player, but an ingame player took the slot. mark it as a player
                if (ArenaState.slotStates[i] == 2 && allPlayers[i] is not null)
                {
                    // A human taking a CPU slot keeps the team index already stored for that slot.
                    ArenaState.slotStates[i] = 1;
                }
                // player's not there, trip it back to 0
                if ((ArenaState.slotStates[i] == 1) && (allPlayers[i] is null))
                {
                    // A human leaving shifts the capsule entries, so team mode is dropped and the
                    // cursor goes back to the first entry.
                    ArenaState.slotStates[i] = 0;
                    selectingTeam = false;
                    capsuleIndex = 0;
                }
            }

            // at this stage we have some empty slots wating for cpu players, which will be added on their own teams unless they're changed. determine the length of the capsule initially like this
            TeamCapsuleCalculator.CollapseTeams(ArenaState.teamIndices, ArenaState.slotStates);
            // Layout is computed after CollapseTeams so it reflects the renumbered team indices.
            capsuleLayout = TeamCapsuleCalculator.GetCapsuleLayout(ArenaState.teamIndices, ArenaState.playerIndices, ArenaState.slotStates);
            teamCount = ArenaState.GetTeamCount();
            // Counts are cached after collapsing so TotalPlayersCount and ShouldDrawCapsule match
            // the drawn capsule.
            cpuPlayersCount = (byte)ArenaState.GetCpuPlayersCount();
        }

        /// <summary>
        /// False while the start tick is -1. Example: started at 100 with duration 66, it turns
        /// true once the counter reaches 166.
        /// </summary>
        public bool TimeElapsed(int startedAtTick, int durationTicks) => startedAtTick != -1 && (readyFrameCounter >= startedAtTick + durationTicks);

        /// <summary>
        /// Called once per row by the parent menu and returns where the caret goes for that row.
        /// Row 0 also draws the shared background. Rows with a custom caret move the returned
        /// position 3000 pixels left, far outside the 360-wide box.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            var caretPosition = itemPosition;

            // The modal is drawn on every row call while it is shown.
            if (warningModal.playerIndex > -1)
                warningModal.Draw(drawContext, true, true, true);

            #region Draw Background Stuff

            // The backdrop, title, Ready button and team section are drawn only with row 0, so
            // they appear once per frame.
            if (itemIndex == 0)
            {
                DrawBackdrop(drawContext);

                // Once a start is cued, only the coloured backdrop remains.
                if (exitStarted > -1)
                    return caretPosition;

                // Y is negated from the row's position, so the title stays at a fixed screen
                // height whichever row draws it.
                var backgroundRect = new Rectangle(-180, -caretPosition.Y + 4, 360, drawContext.defaultFont.LineSpacing);
                var title = drawContext.definitions.GetSingleStringUppercase(Symbols.GameSetup, drawContext.localSettings.language);
                drawContext.DrawAlignedString(drawContext.defaultFont, title, backgroundRect, CustomDrawContext.Alignment.Center, NESColors.Jasmine);

                backgroundRect = new Rectangle(-180, -(13 * itemIndex) - 46 + 6, 360, 20);
                // For row 0 this gives -40 plus -11, so the Ready label box sits at Y = -51.
                backgroundRect.Y += ((((itemIndex - 1) * 13) + 2));

                // The window frame behind the Ready label, 67×20 at (-35, 49).
                WindowDrawer.Draw(drawContext, new Position(-35, 49), 67, 20, true);

                // Ready is drawn silver when no player is present and white otherwise.
                var readyColor = TotalPlayersCount > 0 ? NESColors.White : NESColors.Silver;
                var readyString = drawContext.definitions.GetSingleString(Symbols.Ready, drawContext.localSettings.language);
                drawContext.DrawAlignedString(drawContext.defaultFont, readyString, backgroundRect, CustomDrawContext.Alignment.Center, readyColor);
                if (ArenaState is not null)
                    DrawTeamSelection(drawContext, caretPosition);
            }

            // Every row other than the backdrop stops here after a start is cued.
            if (exitStarted > -1)
                return caretPosition;

            #endregion

            switch (itemIndex)
            {
                case 0: // game type
                    var gameTypeString = gameType == GameType.Arena ? drawContext.definitions.GetSingleString(Symbols.Arena, drawContext.localSettings.language) : drawContext.definitions.GetSingleString(Symbols.Story, drawContext.localSettings.language);
                    var text = drawContext.definitions.GetSingleString(new TagSet(Symbols.GameType), drawContext.localSettings.language) + ": " + gameTypeString;
                    var backgroundRectTop = new Rectangle(-180, -caretPosition.Y + 10 + 13 - 7, 360, drawContext.defaultFont.LineSpacing);
                    drawContext.DrawAlignedString(drawContext.defaultFont, text, backgroundRectTop, CustomDrawContext.Alignment.Center, NESColors.ColumbiaBlue);
                    caretPosition.X = -(int)drawContext.defaultFont.MeasureString(text).X / 2;
                    // Row 0 caret Y is 157 + 13 = 170.
                    caretPosition.Y = ((157 - (13 * itemIndex)) + 13);
                    break;
                case 1 or 2 or 3 or 4: // left side
                    // Left rows step 13 apart: row 1 is at 158 and row 4 at 119.
                    caretPosition.Y = ((157 - (13 * itemIndex)) + 13 + 1);
                    DrawLeftSide(itemIndex, drawContext, ref caretPosition);
                    break;
                case 5 or 6 or 7 or 8: // right side
                    // The +52 offset lines the right column up with the left: row 5 gives 158, the
                    // same as row 1, and row 8 gives 119, the same as row 4.
                    caretPosition.Y = (157 - (13 * itemIndex)) + 52 + 13 + 1;
                    DrawRightSide(itemIndex, drawContext, ref caretPosition);
                    break;
            }

            // Story play has no right-column rows, so the hideout label and level name are drawn
            // during every row call. The caret is restored because DrawRightSide would set its X
            // to 11.
            if (ArenaState is null)
            {
                var backup = caretPosition;
                DrawRightSide(5, drawContext, ref caretPosition);
                DrawRightSide(6, drawContext, ref caretPosition);
                caretPosition = backup;
            }

            if (ArenaState is not null)
            {
                // only remove caret if hovering 
                var pIndex = ShouldDrawCapsule ? ItemsPerPage - 3 : ItemsPerPage - 2;
                if (itemIndex == pIndex && parentMenu.itemIndex == pIndex)
                {
                    // The add-CPU caret is drawn at a fixed spot in ColumbiaBlue, and the host
                    // caret is then pushed away.
                    caretPosition = new Position(-44, 101);
                    drawContext.definitions.hud[Symbols.Caret].Frames[0].Draw(drawContext, caretPosition, false, NESColors.ColumbiaBlue);
                    caretPosition.X -= 3000;
                }

                // The capsule row shows the capsule highlight instead of a caret.
                if (ShouldDrawCapsule && itemIndex == ItemsPerPage - 2 && parentMenu.itemIndex == ItemsPerPage - 2)
                {
                    caretPosition.X -= 3000;
                }
            }


            var itemIndexBottom = ItemsPerPage - 1;
            if (itemIndex == itemIndexBottom && parentMenu.itemIndex == itemIndexBottom)
            {
                // The Ready row gets its own Jasmine caret at (-25, 36), whichever layout is
                // active.
                caretPosition = new Position(-25, 36);
                drawContext.definitions.hud[Symbols.Caret].Frames[0].Draw(drawContext, caretPosition, false, NESColors.Jasmine);
                caretPosition.X -= 3000;
            }

            return caretPosition;
        }

        /// <summary>
        /// Draws the full-width lobby backdrop and up to four pawns over it. The gray backdrop
        /// shows while setting up and the coloured one once a start is cued.
        /// </summary>
        private void DrawBackdrop(CustomDrawContext drawContext)
        {
            var drawPosition = new Position(-180, 0);
            if (exitStarted > -1)
            {
                var colouredBackdrop = drawContext.definitions.lobbyScreen[Symbols.LobbyBackdrop];
                colouredBackdrop.Frames[0].Draw(drawContext, drawPosition, false, Color.White);
            }
            else
            {
                var grayscaleBackdrop = drawContext.definitions.lobbyScreen[Symbols.LobbyBackdropGray];
                grayscaleBackdrop.Frames[0].Draw(drawContext, drawPosition, false, Color.White);
            }

            // In arena play the pawns follow capsule order through playerIndices, so teammates
            // stand together. In story play they follow slot order 0–3.
            var player1 = allPlayers[(ArenaState is null) ? 0 : ArenaState.playerIndices[0]];
            var player2 = allPlayers[(ArenaState is null) ? 1 : ArenaState.playerIndices[1]];
            var player3 = allPlayers[(ArenaState is null) ? 2 : ArenaState.playerIndices[2]];
            var player4 = allPlayers[(ArenaState is null) ? 3 : ArenaState.playerIndices[3]];

            // A human pawn uses the human's own animation set. A CPU slot falls back to the cached
            // cpuPlayers entry, or to the default-skin set for that arena player's character type.
            // Empty slots draw nothing.
            if (player1 is not null)
                DrawBackdropPawn(drawContext, 0, player1.animationSet);
            else if (ArenaState is not null && ArenaState.slotStates[ArenaState.playerIndices[0]] == 2)
            {
                var animationSet = cpuPlayers[ArenaState.playerIndices[0]] is not null ? cpuPlayers[ArenaState.playerIndices[0]].animationSet : drawContext.definitions.GetAnimationSet(ArenaState.arenaPlayers[ArenaState.playerIndices[0]].characterType, new UnsanitizedSkinIndex(0));
                DrawBackdropPawn(drawContext, 0, animationSet);
            }

            if (player2 is not null)
                DrawBackdropPawn(drawContext, 1, player2.animationSet);
            else if (ArenaState is not null && ArenaState.slotStates[ArenaState.playerIndices[1]] == 2)
            {
                var animationSet = cpuPlayers[ArenaState.playerIndices[1]] is not null ? cpuPlayers[ArenaState.playerIndices[1]].animationSet : drawContext.definitions.GetAnimationSet(ArenaState.arenaPlayers[ArenaState.playerIndices[1]].characterType, new UnsanitizedSkinIndex(0));
                DrawBackdropPawn(drawContext, 1, animationSet);
            }

            if (player3 is not null)
                DrawBackdropPawn(drawContext, 2, player3.animationSet);
            else if (ArenaState is not null && ArenaState.slotStates[ArenaState.playerIndices[2]] == 2)
            {
                var animationSet = cpuPlayers[ArenaState.playerIndices[2]] is not null ? cpuPlayers[ArenaState.playerIndices[2]].animationSet : drawContext.definitions.GetAnimationSet(ArenaState.arenaPlayers[ArenaState.playerIndices[2]].characterType, new UnsanitizedSkinIndex(0));
                DrawBackdropPawn(drawContext, 2, animationSet);
            }

            if (player4 is not null)
                DrawBackdropPawn(drawContext, 3, player4.animationSet);
            else if (ArenaState is not null && ArenaState.slotStates[ArenaState.playerIndices[3]] == 2)
            {
                var animationSet = cpuPlayers[ArenaState.playerIndices[3]] is not null ? cpuPlayers[ArenaState.playerIndices[3]].animationSet : drawContext.definitions.GetAnimationSet(ArenaState.arenaPlayers[ArenaState.playerIndices[3]].characterType, new UnsanitizedSkinIndex(0));
                DrawBackdropPawn(drawContext, 3, animationSet);
            }
        }

        /// <summary>
        /// Splits the 360-wide box into four 90-wide columns and centres the pawn in its column.
        /// Example: i = 2 gives -180 + 180 + 45 = 45, and the four centres are -135, -45, 45 and
        /// 135.
        /// </summary>
        private void DrawBackdropPawn(CustomDrawContext dc, int i, AnimationSet animationSet)
        {
            var leftMargin = -180 + (i * 90);
            var backdropPosition = leftMargin + 45;
            var bottomPosition = 29;

            var backdrop = animationSet[Symbols.Backdrop];
            backdrop.Frames[0].Draw(dc, new Position(backdropPosition, bottomPosition), false, NESColors.White);
        }

        /// <summary>
        /// In arena play draws the team-selection header and the CPU count, for example "CPU
        /// players:2". The capsule is drawn only when ShouldDrawCapsule holds.
        /// </summary>
        private void DrawTeamSelection(CustomDrawContext drawContext, Position drawPosition)
        {
            if (gameType == GameType.Arena)
            {
                var drawRect = new Rectangle(-180, -drawPosition.Y + 73 + 13 - 7, 360, drawContext.defaultFont.LineSpacing);
                var teamSelectionSting = drawContext.definitions.GetSingleStringUppercase(Symbols.TeamSelection, drawContext.localSettings.language);
                drawContext.DrawAlignedString(drawContext.defaultFont, teamSelectionSting, drawRect, CustomDrawContext.Alignment.Center, NESColors.Jasmine);
                // The CPU count line sits 10 pixels below the header in the same box.
                drawRect.Y += 10;
                teamSelectionSting = drawContext.definitions.GetSingleString(Symbols.CpuPlayers, drawContext.localSettings.language) + ":" + cpuPlayersCount;
                drawContext.DrawAlignedString(drawContext.defaultFont, teamSelectionSting, drawRect, CustomDrawContext.Alignment.Center, NESColors.ColumbiaBlue);
            }
            if (ShouldDrawCapsule)
                DrawTeamSelectionCapsule(drawContext);

        }

        /// <summary>
        /// Draws the team capsule. Each team gets a filled box made by stretching one pixel to
        /// width×45, behind window frames and under a 1P–4P or CPU badge per entry. Frames are 50
        /// wide for one entry and grow by 54 per extra teammate (104, 158, 212). Four-entry frames
        /// start at x = -107, -53, 1 and 55, and badges sit 25 in, at -82, -28, 26 and 80.
        /// </summary>
        private void DrawTeamSelectionCapsule(CustomDrawContext drawContext)
        {
            var capsuleItemIndex = ShouldDrawCapsule ? ItemsPerPage - 2 : ItemsPerPage - 1;
            var capsuleColorActive = NESColors.MidnightGreen;
            // The highlight is ColumbiaBlue while the cursor is on the capsule row and browsing,
            // Flame while a player is picked up, and MidnightGreen when the cursor is on another
            // row.
            var capsuleColorColorSelected = (parentMenu.itemIndex == capsuleItemIndex ? (!selectingTeam ? NESColors.ColumbiaBlue : NESColors.Flame) : NESColors.MidnightGreen);
            short offsetH = -107;
            short val;
            // Matches the capsule row in the 12-row list (ItemsPerPage-2 = 10). Most branches
            // highlight an entry only when the parent cursor is on this row.
            var teamSelectionItemIndex = 10;
            switch (capsuleLayout)
            {
                // One entry alone. Its highlight depends only on capsuleIndex, not on the parent
                // cursor row.
                case CapsuleLayout.One:
                    offsetH = -27;
                    // draw window
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleIndex == 0 ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    WindowDrawer.Draw(drawContext, new Position(-26, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-2, 59), false);
                    break;

                // Two single-player teams: two 50-wide windows at -53 and 1, badges centred in
                // each.
                case CapsuleLayout.OneOne:
                    offsetH = -58;
                    short val2 = 7;
                    // draw window
                    drawContext.DrawPixel((new Position(offsetH + 7, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 0) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val2 - 3, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 1) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                    WindowDrawer.Draw(drawContext, new Position(-53, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(1, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    break;

                // Three single-player teams: windows at -80, -26 and 28, badges at -55, -1 and 53.
                case CapsuleLayout.OneOneOne:
                    offsetH = -80;
                    val = -27;
                    var val3 = 34;
                    // draw window
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 0) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(44, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 3, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 1) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 2) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(44, 45), SpriteEffects.None, 0);
                    WindowDrawer.Draw(drawContext, new Position(-80, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(-26, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(28, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-55, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-1, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(53, 59), false);
                    break;

                case CapsuleLayout.OneOneOneOne:
                    offsetH = -107;
                    val = -58;
                    val3 = 6;
                    var val4 = 55;
                    // draw window
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 0) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 8, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 1) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 2) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val4 + 2, 97).ToDisplay), (parentMenu.itemIndex == teamSelectionItemIndex && capsuleIndex == 3) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(-53, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(1, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(55, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // A lone entry, then a team of two. The base draws the 45-wide single box and the
                // 99-wide pair box, then the highlight box is drawn over the entry under the
                // cursor.
                case CapsuleLayout.OneTwo:
                    offsetH = -80;
                    val = -20;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val - 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(99, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 1, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(50, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val - 3 + 50, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-80, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(-26, 99), 104, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-55, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-1, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(53, 59), false);
                    break;

                // Two lone entries, then a team of two. Four base boxes give way to a highlight at
                // the cursor's entry, and the pair shares a 104-wide frame.
                case CapsuleLayout.OneOneTwo:
                    offsetH = -107;
                    val = -58;
                    val3 = 6;
                    val4 = 57;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 7, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(99, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val + 7, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(50, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4 - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(-53, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(1, 99), 104, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // A lone entry, a team of two in the middle and a lone entry at the end. Frames
                // are 50, 104 and 50 wide.
                case CapsuleLayout.OneTwoOne:
                    offsetH = -107;
                    val = -47;
                    val3 = 3;
                    val4 = 57;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 2, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val - 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(99, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 + 54, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(50, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(-53, 99), 104, 50);
                    WindowDrawer.Draw(drawContext, new Position(55, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // One team of two. Each half is highlighted from capsuleIndex alone.
                case CapsuleLayout.Two:
                    offsetH = -107;
                    val = -58;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 57, 97).ToDisplay), (capsuleIndex == 0) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 57, 97).ToDisplay), (capsuleIndex == 1) ? capsuleColorColorSelected : capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    WindowDrawer.Draw(drawContext, new Position(-53, 99), 104, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    break;

                // A team of two, then a lone entry. Frames are 104 wide at -80 and 50 wide at 28.
                case CapsuleLayout.TwoOne:
                    offsetH = -107;
                    val = -58;
                    val3 = 6;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 30, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 30, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 + 24, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 30, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val + 30, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 + 24, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-80, 99), 104, 50);
                    WindowDrawer.Draw(drawContext, new Position(28, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-55, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-1, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(53, 59), false);
                    break;

                // Two teams of two, each in a 104-wide frame at -107 and 1.
                case CapsuleLayout.TwoTwo:
                    offsetH = -107;
                    val = -58;
                    val3 = 7;
                    val4 = 55;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 + -3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val4 + -2, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(50, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4 - 2, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(offsetH, 99), 104, 50);
                    WindowDrawer.Draw(drawContext, new Position(1, 99), 104, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // A team of two, then two lone entries. The pair's frame is 104 wide at -107.
                case CapsuleLayout.TwoOneOne:
                    offsetH = -107;
                    val = 3;
                    val3 = 7;
                    val4 = 55;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(99, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val3 + 2, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(40, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val4 + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(50, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val - 57, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(49, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4 + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 104, 50);
                    WindowDrawer.Draw(drawContext, new Position(1, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(55, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // One team of three: a single 153-wide base and a 158-wide frame, with 51-wide
                // highlight slices.
                case CapsuleLayout.Three:
                    offsetH = -78;
                    val = -29;
                    val3 = 24;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(153, 45), SpriteEffects.None, 0);

                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val + 2, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-81, 99), 158, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-55, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-1, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(53, 59), false);
                    break;

                // A team of three, then a lone entry at x = 55.
                case CapsuleLayout.ThreeOne:
                    offsetH = -107;
                    val = -58;
                    val3 = 6;
                    val4 = 55;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(153, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val + 2, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val4 + 2, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val + 5, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 8, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4 + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 158, 50);
                    WindowDrawer.Draw(drawContext, new Position(55, 99), 50, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // A lone entry, then a team of three in a 158-wide frame from -53.
                case CapsuleLayout.OneThree:
                    offsetH = -107;
                    val = -50;
                    val3 = 6;
                    val4 = 57;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 2, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(46, 45), SpriteEffects.None, 0);
                    drawContext.DrawPixel((new Position(val, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(152, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(45, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 5, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4 - 5, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(51, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 50, 50);
                    WindowDrawer.Draw(drawContext, new Position(-53, 99), 158, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                // All four players on one team: one 207-wide base and a 212-wide frame, with
                // 52-wide highlight slices.
                case CapsuleLayout.Four:
                    offsetH = -107;
                    val = -58;
                    val3 = 6;
                    val4 = 57;
                    // draw base
                    drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorActive, 0, Vector2.Zero, new Vector2(207, 45), SpriteEffects.None, 0);
                    // draw selected, if any
                    if (parentMenu.itemIndex == teamSelectionItemIndex)
                    {
                        switch (capsuleIndex)
                        {
                            case 0:
                                drawContext.DrawPixel((new Position(offsetH + 3, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(52, 45), SpriteEffects.None, 0);
                                break;
                            case 1:
                                drawContext.DrawPixel((new Position(val + 5, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(52, 45), SpriteEffects.None, 0);
                                break;
                            case 2:
                                drawContext.DrawPixel((new Position(val3 - 8, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(52, 45), SpriteEffects.None, 0);
                                break;
                            case 3:
                                drawContext.DrawPixel((new Position(val4 - 7, 97).ToDisplay), capsuleColorColorSelected, 0, Vector2.Zero, new Vector2(52, 45), SpriteEffects.None, 0);
                                break;
                        }
                    }

                    WindowDrawer.Draw(drawContext, new Position(-107, 99), 212, 50);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(0)].Frames[0].Draw(drawContext, new Position(-82, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(1)].Frames[0].Draw(drawContext, new Position(-28, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(2)].Frames[0].Draw(drawContext, new Position(26, 59), false);
                    drawContext.definitions.hud[GetCapsulePlayerSymbol(3)].Frames[0].Draw(drawContext, new Position(80, 59), false);
                    break;

                default:
                    // Any layout value not listed above throws.
                    throw new ArgumentOutOfRangeException();

            }
            // The plus sign is drawn after the capsule so it sits on top.
            MaybeDrawPlusSign(drawContext);
        }

        /// <summary>
        /// Shows a plus while a player is picked up. The exception is when the cursor is on the
        /// last entry and that entry's team already differs from the previous entry's. Example with
        /// three entries and the cursor on entry 2: if entries 1 and 2 share a team the plus shows,
        /// and if they differ it does not.
        /// </summary>
        private void MaybeDrawPlusSign(CustomDrawContext drawContext)
        {
            if ((capsuleIndex > -1 && selectingTeam) &&
                (!((capsuleIndex == (sbyte)(TotalPlayersCount - 1) &&
                    ArenaState.teamIndices[ArenaState.playerIndices[capsuleIndex]] != ArenaState.teamIndices[ArenaState.playerIndices[(sbyte)(capsuleIndex - 1)]]
                 ))))
            {
                drawContext.definitions.hud[Symbols.Plus].Frames[0].Draw(drawContext, new Position(118, 65), false);
            }
        }

        /// <summary>
        /// Steps i forward past capsule positions whose slotStates entry is 0, stopping at 3. It
        /// then maps that capsule position to a slot through playerIndices. An empty human slot
        /// gives the CPU badge; otherwise the slot number picks 1P–4P.
        /// </summary>
        private string GetCapsulePlayerSymbol(int i)
        {
            while (ArenaState.slotStates[i] == 0 && i < 3)
                i++;

            var indexOfPlayerInCapsule = ArenaState.playerIndices[i];
            var character = allPlayers[indexOfPlayerInCapsule];
            if (character is null)
                return Symbols.Cpu;
            return indexOfPlayerInCapsule switch
            {
                0 => Symbols._1P,
                1 => Symbols._2P,
                2 => Symbols._3P,
                3 => Symbols._4P,
                _ => throw new ArgumentException(),
            };
        }

        /// <summary>
        /// Draws one right-column row left-aligned from x = 10 and sets caret X to 11 when text is
        /// drawn. Example: row 5 gives top = 40 and box Y = -177, which matches left row 1.
        /// </summary>
        private void DrawRightSide(int itemIndex, CustomDrawContext drawContext, ref Position caretPosition)
        {
            var margin = 55;
            var top = 104 - 13 * itemIndex + 1;
            string text = null;
            Color textColor = NESColors.White;
            switch (itemIndex)
            {
                // In arena play with fewer than two players this row reads as the training arena
                // in silver. Otherwise it shows the level name, or MissingLevelName when the
                // lookup returns null. Story play shows "Hideout:".
                case 5: // current level
                    if (ArenaState is not null)
                    {
                        if (TotalPlayersCount < 2)
                        {
                            text = drawContext.definitions.GetSingleString(Symbols.TrainingArena, drawContext.localSettings.language);
                            textColor = NESColors.Silver;
                        }
                        else
                        {
                            text = drawContext.definitions.GetSingleString(levelBehaviourName, drawContext.localSettings.language) ?? drawContext.definitions.MissingLevelName;
                        }
                    }
                    else
                    {
                        text = $"{drawContext.definitions.GetSingleString(Symbols.Hideout, drawContext.localSettings.language)}:";
                    }
                    break;

                // Arena play shows the mode name only with two or more players. Story play shows
                // the silver level name here, so it reads beside "Hideout:".
                case 6: // arena mode
                    if (ArenaState is not null)
                    {
                        if (TotalPlayersCount >= 2)
                        {
                            // Any mode outside the four listed throws.
                            var modeSymbol = ArenaState.mode switch
                            {
                                ArenaMode.Marathon => Symbols.Marathon,
                                ArenaMode.RoundRobin => Symbols.RoundRobin,
                                ArenaMode.Random => Symbols.Random,
                                ArenaMode.Manual => Symbols.Manual,
                                _ => throw new ArgumentOutOfRangeException(),
                            };
                            text = $"Mode: {drawContext.definitions.GetSingleString(modeSymbol, drawContext.localSettings.language)}";
                        }
                    }
                    else
                    {
                        textColor = NESColors.Silver;
                        text = drawContext.definitions.GetSingleString(levelBehaviourName, drawContext.localSettings.language) ?? drawContext.definitions.MissingLevelName;
                    }
                    break;
                case 7: // modifiers
                    if (TotalPlayersCount >= 2 && ArenaState is not null)
                        text = drawContext.definitions.GetSingleString(ArenaState.modifiers is not null ? Symbols.ModifiersOn : Symbols.ModifiersOff, drawContext.localSettings.language);
                    break;
                case 8: // rounds
                    if (ArenaState is not null && TotalPlayersCount >= 2)
                    {
                        // Maps required wins to best-of: 5→7, 3→5, 2→3, and anything else to 1, a
                        // single match. Example: 3 required wins makes the BestOf format string
                        // show 5.
                        var ruleset = ArenaState.requiredTeamWins switch
                        {
                            5 => 7,
                            3 => 5,
                            2 => 3,
                            _ => 1,
                        };
                        var bo = ruleset == 1 ? drawContext.definitions.GetSingleString(Symbols.SingleMatch, drawContext.localSettings.language) : string.Format(drawContext.definitions.GetSingleString(Symbols.BestOf, drawContext.localSettings.language), ruleset);
                        var roundsText = drawContext.definitions.GetSingleString(Symbols.Rounds, drawContext.localSettings.language);
                        text = $"{roundsText}: {bo}";
                    }
                    break;
            }
            // Null or whitespace text draws nothing and leaves the caret where the caller put it.
            if (!string.IsNullOrWhiteSpace(text))
            {
                var rect = new Rectangle(margin - 45, -top - 137, 360, 20);
                drawContext.DrawAlignedString(drawContext.defaultFont, text, rect, CustomDrawContext.Alignment.Left, textColor);
                caretPosition.X = 11;
            }
        }

        /// <summary>
        /// Draws one left-column row right-aligned in a 360-wide box starting at -365, so text ends
        /// at x = -5. The caret is set 4 pixels left of the text. Example: row 1 gives top = 79 and
        /// box Y = -177, and row 4 gives Y = -138.
        /// </summary>
        private void DrawLeftSide(int itemIndex, DrawContext drawContext, ref Position caretPosition)
        {
            var dc = (CustomDrawContext)drawContext;
            var left = -320;
            var top = 91 - 13 * itemIndex + 1;
            string text = null;
            var rect = new Rectangle(left - 45, -top - 98, 360, 20);
            var color = NESColors.White;
            switch (itemIndex)
            {
                case 1: // select characters
                    text = dc.definitions.GetSingleString(Symbols.SelectCharacters, dc.localSettings.language);
                    break;

                case 2: // friendly fire
                    text = friendlyFire ? dc.definitions.GetSingleString(Symbols.FriendlyFireOn, dc.localSettings.language) : dc.definitions.GetSingleString(Symbols.FriendlyFireOff, dc.localSettings.language);
                    break;

                case 3: // difficulty
                    text = DrawDifficulty(dc);
                    break;

                case 4: // time limit
                    if (ArenaState is not null)
                    {
                        text = DrawTimeLimit(dc);
                    }
                    else
                    {
                        if (!hasWonTheGame)
                        {
                            color = NESColors.Silver;
                            text = $"{dc.definitions.GetSingleString(Symbols.NewGamePlus, dc.localSettings.language)}\uE010";
                        }
                        else
                        {
                            // Act 0 shows the Tutorial string instead of a number. The object cast
                            // lets both branches of the conditional share one type.
                            var act = resetToAct ?? storyAct;
                            var actString = act == 0 ? dc.definitions.GetSingleString(Symbols.Tutorial, dc.localSettings.language) : (object)act;
                            text = $"{dc.definitions.GetSingleString(Symbols.Act, dc.localSettings.language)}: {actString}";
                        }
                    }
                    break;
            }

            if (!string.IsNullOrWhiteSpace(text))
            {
                dc.DrawAlignedString(dc.defaultFont, text, rect, CustomDrawContext.Alignment.Right, color);
                caretPosition.X = -(int)dc.defaultFont.MeasureString(text).X - 4;
            }
        }

        private string DrawDifficulty(CustomDrawContext dc)
        {
            if (ArenaState is not null)
            {
                var difficultySymbol = GetArenaDifficultySymbol();
                var diff = dc.definitions.GetSingleString(difficultySymbol, dc.localSettings.language);
                var prefix = dc.definitions.GetSingleString(Symbols.CpuDifficultyHeader, dc.localSettings.language);
                return $"{prefix}: {diff}";
            }
            else
            {
                var difficultySymbol = storyDifficulty;
                var diff = dc.definitions.GetSingleString(difficultySymbol, dc.localSettings.language);
                var prefix = dc.definitions.GetSingleString(Symbols.DifficultyHeader, dc.localSettings.language);
                if (!unlockDifficulty && !hasWonTheGame)
                    return $"{prefix}: {diff}\uE010";
                return $"{prefix}: {diff}";
            }
        }

        /// <summary>
        /// ArenaNormal and any unlisted value map to Normal.
        /// </summary>
        private string GetArenaDifficultySymbol()
        {
            return ArenaState.difficulty switch
            {
                Difficulty.ArenaEasy => Symbols.Easy,
                Difficulty.ArenaInsane => Symbols.Insane,
                Difficulty.ArenaHard => Symbols.Hard,
                _ => Symbols.Normal,
            };
        }

        /// <summary>
        /// Shows "Off" when no limit is set. Otherwise the stored value is divided by 60 twice for
        /// the minutes shown, so 3*60*60 shows 3.
        /// </summary>
        private string DrawTimeLimit(CustomDrawContext dc)
        {
            var timeString = dc.definitions.GetSingleString(Symbols.Time, dc.localSettings.language);
            var minutesString = dc.definitions.GetSingleString(Symbols.TimeUnitMinutes, dc.localSettings.language);
            if (!ArenaState.timeLimit.HasValue)
            {
                var offStatus = dc.definitions.GetSingleString(Symbols.Off, dc.localSettings.language);
                return $"{timeString}: {offStatus}";
            }
            else
                return $"{timeString}: {ArenaState.timeLimit / 60 / 60} {minutesString}";
        }

        /// <summary>
        /// Returns true when the press changed something, and false for Ready or for a row that
        /// refused the press, which plays the negative cue. Row meaning depends on mode and player
        /// count, so order matters below.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // The add-CPU row shares its index with row 5 in the 7-row list, so it must be handled
            // before the ordinary switch.
            if (ArenaState is not null && TryAddCpuPlayer(itemIndex, context))
                return true;

            // Ready is always the last row. The result is false whether or not the start succeeds.
            if (itemIndex == ItemsPerPage - 1) // Ready
            {
                TryStartGame(context, audioPlayer);
                return false;
            }

            switch (itemIndex)
            {
                case 0: // gametype
                    context.GameState.gameType = context.GameState.gameType == GameType.Story ? GameType.Arena : GameType.Story;

                    // Switching to story filters out non-story characters. Switching to arena
                    // installs a fresh match.
                    if (context.GameState.gameType == GameType.Story)
                        FilterNonStoryCharacters(context);
                    else
                        context.GameState.currentLevelBehaviour.arenaState = ArenaState.NewMatch();

                    // Fixes the arena state and level for the new type with droppingIn false, so
                    // arena play needs two players to leave the training arena. The snapshot is
                    // then refreshed so the next draw uses the new row count.
                    EnsureLevelIsCorrect(context, false);
                    Update(context, context.Definitions);
                    return true;

                case 1: // select characters
                    SelectCharacters(context, playerIndex);
                    return true;

                case 2: // friendly
                    context.GameState.friendlyFire = !context.GameState.friendlyFire;
                    return true;

                case 3: // difficulty
                    if (ArenaState is not null)
                    {
                        ToggleDifficulty(context);
                    }
                    else
                    {
                        // Story difficulty is free to cycle once won or unlocked. Otherwise a
                        // 205×60 unlock modal opens with its cursor on item 1.
                        if (hasWonTheGame || unlockDifficulty)
                            ToggleDifficulty(context);
                        else
                        {
                            warningModal.host = new UnlockDifficultyModal(warningModal, this, 205, 60);
                            warningModal.Show(playerIndex);
                            warningModal.itemIndex = 1;
                            warningModal.caretIndex = 1;
                        }
                    }
                    return true;

                case 4: // time limit
                    if (ArenaState is not null)
                    {
                        // Cycles off → 1 → 3 → 5 → 7 → off, in units of 60*60. Any other stored
                        // value is left unchanged.
                        switch (ArenaState.timeLimit)
                        {
                            case null:
                                ArenaState.timeLimit = 60 * 60;
                                break;

                            case 60 * 60:
                                ArenaState.timeLimit = 3 * 60 * 60;
                                break;

                            case 3 * 60 * 60:
                                ArenaState.timeLimit = 5 * 60 * 60;
                                break;

                            case 5 * 60 * 60:
                                ArenaState.timeLimit = 7 * 60 * 60;
                                break;

                            case 7 * 60 * 60:
                                ArenaState.timeLimit = null;
                                break;

                        }
                    }
                    else if (hasWonTheGame)
                    {
                        // Advances the target act first, then rebuilds story progress for that act
                        // on the same press.
                        switch (resetToAct)
                        {
                            case 0:
                                resetToAct = 1;
                                break;
                            case 1:
                                resetToAct = 2;
                                break;
                            case 2:
                                resetToAct = 3;
                                break;
                            case 3:
                                resetToAct = 0;
                                break;
                        }

                        // These values are read before storyProgress is replaced, so they survive
                        // the reset.
                        var storedWeapons = context.GameState.storyProgress.storedWeapons;
                        var animalFriendly = context.GameState.storyProgress.animalFriendly;
                        var posterUnlocked = context.GameState.storyProgress.posterUnlocked;
                        var pBotUnlocked = context.GameState.storyProgress.pBotUnlocked;
                        var adoptedCats = context.GameState.storyProgress.adoptedCats;
                        var suitParts = context.GameState.storyProgress.suitParts;
                        var roboParts = context.GameState.storyProgress.roboParts;
                        var saunasPurchased = context.GameState.storyProgress.saunasPurchased;
                        var foodShopsPatronized = context.GameState.storyProgress.foodShopsPatronized;
                        var bookfaceBooksBought = context.GameState.storyProgress.bookfaceBooksBought;
                        var ostubashRecordsBought = context.GameState.storyProgress.ostubashRecordsBought;
                        var mysteryBoxes = context.GameState.storyProgress.mysteryBoxes;
                        var visitedMoves = context.GameState.storyProgress.visitedMoves;
                        var whippled = context.GameState.storyProgress.whippled;

                        // A new StoryProgress marked wonAndResetStory gets the saved values copied
                        // back in. Stored weapons are copied entry by entry and visited moves are
                        // appended.
                        context.GameState.storyProgress = new StoryProgress();
                        context.GameState.storyProgress.wonAndResetStory = true;
                        foreach (var item in storedWeapons)
                        {
                            context.GameState.storyProgress.storedWeapons.Add(item.Key, item.Value);
                        }

                        context.GameState.storyProgress.animalFriendly = animalFriendly;
                        context.GameState.storyProgress.posterUnlocked = posterUnlocked;
                        context.GameState.storyProgress.pBotUnlocked = pBotUnlocked;
                        context.GameState.storyProgress.adoptedCats = adoptedCats;
                        context.GameState.storyProgress.suitParts = suitParts;
                        context.GameState.storyProgress.roboParts = roboParts;
                        context.GameState.storyProgress.saunasPurchased = saunasPurchased;
                        context.GameState.storyProgress.foodShopsPatronized = foodShopsPatronized;
                        context.GameState.storyProgress.bookfaceBooksBought = bookfaceBooksBought;
                        context.GameState.storyProgress.ostubashRecordsBought = ostubashRecordsBought;
                        context.GameState.storyProgress.mysteryBoxes = mysteryBoxes;
                        context.GameState.storyProgress.visitedMoves.AddRange(visitedMoves);
                        context.GameState.storyProgress.whippled = whippled;

                        // Act 0 is a full reset. Acts 1–3 first apply NoNonStoryTutorials, then
                        // reset to their act.
                        switch (resetToAct)
                        {
                            case 0:
                                context.GameState.storyProgress.ResetStoryToAct0(context.Definitions);
                                break;
                            case 1:
                                context.GameState.storyProgress.NoNonStoryTutorials();
                                context.GameState.storyProgress.ResetStoryToAct1(context.Definitions);
                                break;
                            case 2:
                                context.GameState.storyProgress.NoNonStoryTutorials();
                                context.GameState.storyProgress.ResetStoryToAct2(context.Definitions);
                                break;
                            case 3:
                                context.GameState.storyProgress.NoNonStoryTutorials();
                                context.GameState.storyProgress.ResetStoryToAct3(context.Definitions);
                                break;
                        }

                        // Acts 0, 2 and 3 get an explicit start level and spawn. Act 1 gets none
                        // here.
                        switch (resetToAct)
                        {
                            case 0:
                                context.GameState.storyProgress.lastLevel = context.Definitions.levels["cutscenes\\flashback-start"];
                                context.GameState.storyProgress.lastLevelTargetSpawn = Symbols.DefaultSpawn;
                                break;
                            case 2:
                                context.GameState.storyProgress.lastLevel = context.Definitions.levels["levels\\auto-shop-inside"];
                                context.GameState.storyProgress.lastLevelTargetSpawn = Symbols.Hideout;
                                break;
                            case 3:
                                context.GameState.storyProgress.lastLevel = context.Definitions.levels["levels\\cyndis-house-interior"];
                                context.GameState.storyProgress.lastLevelTargetSpawn = Symbols.Hideout;
                                break;
                        }
                    }
                    else
                        break;
                    // Reached after an arena time-limit change or a story act reset. Story play
                    // without a win takes the break above and ends on the negative cue.
                    return true;

                case 5: // level select
                    // Arena selection is refused with fewer than two players.
                    if (TotalPlayersCount >= 2)
                    {
                        SelectArena(context, playerIndex);
                        return true;
                    }
                    break;

                case 6: // arena mode
                    // Mode cycles Marathon → RoundRobin → Random → Manual → Marathon. An unknown
                    // value throws.
                    if (TotalPlayersCount >= 2 && context.GameState.currentLevelBehaviour.arenaState is not null)
                    {
                        switch (context.GameState.currentLevelBehaviour.arenaState.mode)
                        {
                            case ArenaMode.Marathon:
                                context.GameState.currentLevelBehaviour.arenaState.mode = ArenaMode.RoundRobin;
                                break;
                            case ArenaMode.RoundRobin:
                                context.GameState.currentLevelBehaviour.arenaState.mode = ArenaMode.Random;
                                break;
                            case ArenaMode.Random:
                                context.GameState.currentLevelBehaviour.arenaState.mode = ArenaMode.Manual;
                                break;
                            case ArenaMode.Manual:
                                context.GameState.currentLevelBehaviour.arenaState.mode = ArenaMode.Marathon;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        return true;
                    }
                    break;
                case 7: // modifiers
                    if (TotalPlayersCount >= 2 && context.GameState.currentLevelBehaviour.arenaState is not null)
                    {
                        // Modifiers toggle between off (null) and RandomizedTutorial.
                        if (context.GameState.currentLevelBehaviour.arenaState.modifiers is not null)
                            context.GameState.currentLevelBehaviour.arenaState.modifiers = null;
                        else
                            context.GameState.currentLevelBehaviour.arenaState.modifiers = ArenaModifiers.RandomizedTutorial;
                        return true;
                    }
                    break;
                case 8: // rounds
                    if (TotalPlayersCount >= 2 && context.GameState.currentLevelBehaviour.arenaState is not null)
                    {
                        // Required wins cycle 1 → 2 → 3 → 5 → 1, which the rounds row shows as
                        // single match, best of 3, 5 and 7.
                        switch (context.GameState.currentLevelBehaviour.arenaState.requiredTeamWins)
                        {
                            case 1:
                                context.GameState.currentLevelBehaviour.arenaState.requiredTeamWins = 2;
                                break;
                            case 2:
                                context.GameState.currentLevelBehaviour.arenaState.requiredTeamWins = 3;
                                break;
                            case 3:
                                context.GameState.currentLevelBehaviour.arenaState.requiredTeamWins = 5;
                                break;
                            case 5:
                                context.GameState.currentLevelBehaviour.arenaState.requiredTeamWins = 1;
                                break;
                        }
                        return true;
                    }
                    break;
                case 10: // Team selection 
                    // First press: canSelectCpuPlayer is false, so it is armed and the player is
                    // picked up. A second press without sliding, on a CPU entry, opens the CPU
                    // picker and disarms. On a human entry it drops the player instead.
                    if (ShouldDrawCapsule)
                    {
                        if (canSelectCpuPlayer && ArenaState is not null && ArenaState.slotStates[ArenaState.playerIndices[capsuleIndex]] == 2)
                        {
                            var whoAreWeTalkingAbout = ArenaState.playerIndices[capsuleIndex];
                            // The capsule position maps to a slot through playerIndices, and the
                            // Character is cached per slot.
                            var cpuPlayer = ResolveCpuPlayer(context, whoAreWeTalkingAbout);
                            SelectCpuCharacter(context, playerIndex, capsuleIndex, cpuPlayer);
                            canSelectCpuPlayer = false;
                        }
                        else
                        {
                            if (!selectingTeam)
                                canSelectCpuPlayer = true;

                            selectingTeam = !selectingTeam;
                        }
                        return true;
                    }

                    break;
            }

            // Every refused or unknown row ends here.
            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
            return false;
        }

        /// <summary>
        /// Arena difficulty cycles Easy → Normal → Hard → Insane → Easy. Story cycles Story → Hard
        /// → Insane → NewGamePlus → Story once won, and skips NewGamePlus before that. The new
        /// setting is then described in dialogue.
        /// </summary>
        private void ToggleDifficulty(IReadOnlyContext context)
        {
            if (ArenaState is not null)
            {
                switch (ArenaState.difficulty)
                {
                    case Difficulty.ArenaEasy:
                        ArenaState.difficulty = Difficulty.ArenaNormal;
                        break;
                    case Difficulty.ArenaNormal:
                        ArenaState.difficulty = Difficulty.ArenaHard;
                        break;
                    case Difficulty.ArenaHard:
                        ArenaState.difficulty = Difficulty.ArenaInsane;
                        break;
                    case Difficulty.ArenaInsane:
                        ArenaState.difficulty = Difficulty.ArenaEasy;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (!context.GameState.HardMode && !context.GameState.NoProgressionMode)
                {
                    context.GameState.HardMode = true;
                    context.GameState.NoProgressionMode = false;
                }
                else if (context.GameState.HardMode && !context.GameState.NoProgressionMode)
                {
                    context.GameState.HardMode = true;
                    context.GameState.NoProgressionMode = true;
                }
                else if (context.GameState.NoProgressionMode && context.GameState.HardMode)
                {
                    // After Insane, only a won game goes on to NewGamePlus. Otherwise it wraps
                    // straight back to Story.
                    if (hasWonTheGame)
                    {
                        context.GameState.HardMode = false;
                        context.GameState.NoProgressionMode = true;
                    }
                    else
                    {
                        context.GameState.HardMode = false;
                        context.GameState.NoProgressionMode = false;
                    }
                }
                else if (!context.GameState.HardMode && context.GameState.NoProgressionMode)
                {
                    context.GameState.HardMode = false;
                    context.GameState.NoProgressionMode = false;
                }
            }
            DescribeDifficulty(context);
        }

        /// <summary>
        /// Reads the arena state from the update context, not the cached field. For every slot
        /// marked CPU it reports the character type and default-skin animation set to the subclass.
        /// </summary>
        public void RetainCpuPlayers(UpdateContext updateContext)
        {
            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            for (byte i = 0; i < slots; i++)
            {
                if (arenaState.slotStates[i] == 2)
                {
                    var cpuPlayer = arenaState.arenaPlayers[i];
                    var animationSet = updateContext.Definitions.GetAnimationSet(cpuPlayer.characterType, new UnsanitizedSkinIndex(0));
                    SetCpuPlayer(updateContext, i, cpuPlayer.characterType, animationSet);
                }
            }
        }

        /// <summary>
        /// Returns the cached CPU Character for a slot if there is one. Otherwise it uses the arena
        /// player's animation set, or the default skin for its character type when that is null,
        /// picks an unlocked CPU through LevelBehaviour and caches the result.
        /// </summary>
        private Character ResolveCpuPlayer(IReadOnlyContext context, byte whoAreWeTalkingAbout)
        {
            var cpuPlayer = cpuPlayers[whoAreWeTalkingAbout];
            if (cpuPlayer is not null)
            {
                return cpuPlayer;
            }

            var animationSet = ArenaState.arenaPlayers[whoAreWeTalkingAbout].animationSet;
            animationSet ??= context.Definitions.GetAnimationSet(ArenaState.arenaPlayers[whoAreWeTalkingAbout].characterType, new UnsanitizedSkinIndex(0));
            cpuPlayer = cpuPlayers[whoAreWeTalkingAbout] = LevelBehaviour.PickUnlockedCpuPlayer(context, animationSet, context.GameState.language);
            return cpuPlayer;
        }

        /// <summary>
        /// Adds a CPU player. Returns <see langword="true"/> if <paramref name="itemIndex"/> points to the CPU player slot; otherwise <see langword="false"/>.
        /// </summary>
        private bool TryAddCpuPlayer(int itemIndex, IReadOnlyContext context)
        {
            // Example: with 12 rows this is 9, with 11 rows 9, and with 7 rows 5.
            var addCpuPlayerSlot = ShouldDrawCapsule ? ItemsPerPage - 3 : ItemsPerPage - 2;

            if (itemIndex == addCpuPlayerSlot)
            {
                var totalPlayersCount = TotalPlayersCount;
                // With every slot used, pressing add-CPU removes all CPUs instead. The cursor
                // moves back 4: with one human and three CPUs that takes it from 9 to 5, the
                // add-CPU row of the 7-row list.
                if (totalPlayersCount >= slots) // We don't have a slot left, so we kill all CPU players.
                {
                    ResetCpuPlayers();

                    parentMenu.itemIndex -= slots;
                    parentMenu.caretIndex -= slots;
                    Update(context, context.Definitions);
                }
                else // Otherwise, add to a new team
                {
                    // A new CPU starts on its own team at index teamCount, capped at 3. Example:
                    // with teams 0 and 1 in use it goes to team 2. A team count above 4 throws.
                    byte teamIndex = teamCount switch
                    {
                        0 => 0,
                        1 => 1,
                        2 => 2,
                        3 or 4 => 3,
                        _ => throw new ArgumentException()
                    };

                    // Find empty slot and plop us in it
                    if (allPlayers[0] is null && ArenaState.slotStates[0] == 0)
                        FillSlotWithRandomCpuPlayer(context, 0, teamIndex);
                    else if (allPlayers[1] is null && ArenaState.slotStates[1] == 0)
                        FillSlotWithRandomCpuPlayer(context, 1, teamIndex);
                    else if (allPlayers[2] is null && ArenaState.slotStates[2] == 0)
                        FillSlotWithRandomCpuPlayer(context, 2, teamIndex);
                    else if (allPlayers[3] is null && ArenaState.slotStates[3] == 0)
                        FillSlotWithRandomCpuPlayer(context, 3, teamIndex);

                    // Going from one player to two grows the list from 7 rows to 11 or 12, so the
                    // cursor moves from 5 to 9 to stay on add-CPU.
                    if (totalPlayersCount == 1) // We need to adjust itemIndex if there was only one player
                    {
                        parentMenu.itemIndex += slots;
                        parentMenu.caretIndex += slots;
                        capsuleIndex = 0;
                    }

                    // Renumbers teams so the new CPU's index has no gaps.
                    TeamCapsuleCalculator.CollapseTeams(ArenaState.teamIndices, ArenaState.slotStates);
                }

                var trialLevel = context.Definitions.levels["levels\\versus\\trial"];
                // Once a CPU is present the arena level must not be the trial level. A null or
                // trial level is replaced by the default arena level.
                context.GameState.lastArenaLevel = context.GameState.lastArenaLevel is null || context.GameState.lastArenaLevel == trialLevel ? ArenaSelectMenu.GetDefaultArenaLevel(context) : context.GameState.lastArenaLevel;
                if (context is not UpdateContext)
                    ArenaSelectMenu.SelectArenaLevel(context, context.GameState.lastArenaLevel, context.GameState.currentLevelBehaviour.arenaState);
                // Reports the row as handled whether CPUs were added or removed.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the slot as CPU on the given team. The out arguments store the picked character
        /// type and animation set straight into the slot's arenaPlayers entry.
        /// </summary>
        private void FillSlotWithRandomCpuPlayer(IReadOnlyContext context, byte slot, byte team)
        {
            ArenaState.teamIndices[slot] = team;
            ArenaState.slotStates[slot] = 2;
            cpuPlayers[slot] = LevelBehaviour.PickRandomUnlockedCpuPlayer(slot, context, random, language, out ArenaState.arenaPlayers[slot].characterType, out ArenaState.arenaPlayers[slot].animationSet);
        }

        /// <summary>
        /// Only the slot states are cleared. Team indices and the cpuPlayers cache stay, and the
        /// next UpdateTeamSelection recounts CPUs.
        /// </summary>
        private void ResetCpuPlayers()
        {
            for (byte i = 0; i < ArenaState.slotStates.Length; i++)
            {
                if (ArenaState.slotStates[i] == 2)
                {
                    ArenaState.slotStates[i] = 0;
                }
            }
        }

        /// <summary>
        /// Keeps the arena state and level consistent with the game type, then refreshes the
        /// snapshot. Story play drops the arena state. Arena play needs one player when dropping
        /// in, keeping any existing state, and two otherwise with a fresh match. Below that count
        /// the level becomes the trial arena; at or above it a null or trial level is swapped for
        /// the default arena.
        /// </summary>
        public void EnsureLevelIsCorrect(IReadOnlyContext context, bool droppingIn)
        {
            var trialLevel = context.Definitions.levels["levels\\versus\\trial"];

            switch (context.GameState.gameType)
            {
                case GameType.Story:
                    context.GameState.currentLevelBehaviour.arenaState = null;
                    break;

                case GameType.Arena:
                    var playersRequired = droppingIn ? 1 : 2;
                    var arenaState = droppingIn ? context.GameState.currentLevelBehaviour.arenaState ?? ArenaState.NewMatch() : ArenaState.NewMatch();
                    if (TotalPlayersCount < playersRequired)
                    {
                        context.GameState.lastArenaLevel = trialLevel;
                        context.GameState.currentLevelBehaviour.arenaState = arenaState;
                    }
                    else
                    {
                        context.GameState.currentLevelBehaviour.arenaState = arenaState;
                        context.GameState.lastArenaLevel = context.GameState.lastArenaLevel is null || context.GameState.lastArenaLevel == trialLevel ?
                            ArenaSelectMenu.GetDefaultArenaLevel(context) : context.GameState.lastArenaLevel;
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            Update(context, context.Definitions);
        }

        private void TryStartGame(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            // Once a start is cued, further presses do nothing.
            if (exitStarted > -1)
                return;

            var gameCanBePlayed = true;

            var playersRequired = context.GameState.gameType == GameType.Arena ? 2 : 1;
            // Story play with too few players posts a self-expiring NotEnoughPlayers line.
            if (ArenaState is null && TotalPlayersCount < playersRequired)
            {
                var dialogue = GetDialogueManager(context);
                dialogue.Add(
                    new Dialogue()
                    {
                        actor = null,
                        addPeriod = false,
                        addQuotes = false,
                        expires = true,
                        ignoreIfLineLastSpoken = false,
                        line = context.Definitions.GetSingleString(Symbols.NotEnoughPlayers, context.Language),
                        name = null,
                        nameIsInLine = false,
                        suffix = null
                    }
                );
                gameCanBePlayed = false;
            }

            // An arena with fewer than two teams is accepted only for a lone player. It runs the
            // trial level with no time remaining and one required win. Several players on one team
            // get NotEnoughTeams instead.
            if (ArenaState is not null && ArenaState.GetTeamCount() < 2)
            {
                if (TotalPlayersCount == 1)
                {
                    context.GameState.lastArenaLevel = context.Definitions.levels["levels\\versus\\trial"];
                    ArenaState.timeRemaining = null;
                    ArenaState.requiredTeamWins = 1;
                }
                else
                {
                    var dialogue = GetDialogueManager(context);
                    dialogue.Add(new Dialogue() { actor = null, addPeriod = false, addQuotes = false, expires = true, ignoreIfLineLastSpoken = false, line = context.Definitions.GetSingleString(Symbols.NotEnoughTeams, language), name = null, nameIsInLine = false, suffix = null });
                    gameCanBePlayed = false;
                }
            }

            if (!gameCanBePlayed)
            {
                audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                return;
            }

            audioPlayer.PlayCueGlobal(CueName.SelectScreenReadySound);

            // The level is loaded first, then the lobby's copies of the settings are written back
            // to GameState.
            SetAsCurrentLevel(context);

            context.GameState.friendlyFire = friendlyFire;
            context.GameState.language = language;
            context.GameState.gameType = ArenaState is null ? GameType.Story : GameType.Arena;
            context.GameState.currentLevelBehaviour.arenaState = ArenaState;

            if (ArenaState is not null)
            {
                // The match is reset before stats are applied. CPU slots then get the animation
                // sets of their cached Characters.
                ArenaState.ResetForNextMatch();
                foreach (var player in allPlayers)
                {
                    if (player.IsPlayer)
                    {
                        // Human players start the arena with level 20 stats and full meters.
                        player.SetStatsForArena(context.Definitions, 20);
                        LevelBehaviour.RefillArenaMeters(player);
                    }
                }

                for (int i = 0; i < cpuPlayers.Length; i++)
                {
                    var cpuPlayer = cpuPlayers[i];
                    if (cpuPlayer is null)
                        continue;

                    ArenaState.arenaPlayers[i].animationSet = cpuPlayer.animationSet;
                }
            }
            else
            {
                // In story play every player is set to the good team.
                foreach (var player in allPlayers)
                    player.team = Team.Good;
            }

            MusicManager.SetMenuMusic(null);
            // Records the start frame. ReadyToStart and the coloured backdrop follow from this
            // value.
            exitStarted = readyFrameCounter;
        }

        /// <summary>
        /// Loads the chosen level through UpdateContext or LocalContext. Any other context type
        /// loads nothing. In arena play the arena state is written onto currentLevelBehaviour after
        /// the load, so it lands on whichever behaviour the load left current.
        /// </summary>
        private void SetAsCurrentLevel(IReadOnlyContext context)
        {
            if (ArenaState is not null)
            {
                if (context is UpdateContext uc)
                {
                    var lastArenaSelect = uc.GameState.lastArenaLevel ?? ArenaSelectMenu.GetDefaultArenaLevel(context);
                    uc.GameState.SetAsCurrentLevel(lastArenaSelect, Symbols.DefaultSpawn, uc);
                    uc.GameState.currentLevelBehaviour.arenaState = ArenaState;
                }
                else if (context is LocalContext lc)
                {
                    var lastArenaSelect = lc.GameState.lastArenaLevel ?? ArenaSelectMenu.GetDefaultArenaLevel(context);
                    lc.LocalSetAsCurrentLevel(lastArenaSelect, Symbols.DefaultSpawn);
                    lc.GameState.currentLevelBehaviour.arenaState = ArenaState;
                }

                return;
            }

            if (context is UpdateContext u)
            {
                u.GameState.SetAsCurrentLevel(u.GameState.storyProgress.lastLevel, context.GameState.storyProgress.lastLevelTargetSpawn, u);
                u.GameState.currentLevelBehaviour.arenaState = ArenaState;
            }
            else if (context is LocalContext l)
            {
                l.LocalSetAsCurrentLevel(context.GameState.storyProgress.lastLevel, context.GameState.storyProgress.lastLevelTargetSpawn);
            }
        }

        /// <summary>
        /// Cancel always reports no selection and delegates to ExitToParentMenu.
        /// </summary>
        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        /// <summary>
        /// The first cancel while a player is picked up only drops them. Otherwise, outside
        /// UpdateContext, the parent menu's playerIndex is set to -9. The negative cue plays in
        /// both cases.
        /// </summary>
        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            if (selectingTeam)
            {
                selectingTeam = false;
                canSelectCpuPlayer = false;
            }
            else
            {
                if (context is not UpdateContext)
                    parentMenu.playerIndex = -9;
            }
            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
            // Up or Down always drops a picked-up player before the row changes.
            if (input.WentDownDirection(PlayerButton.Up) || input.WentDownDirection(PlayerButton.Down))
                selectingTeam = false;

            if (input.WentDownDirection(PlayerButton.Left) || input.WentDownDirection(PlayerButton.Right))
            {
                // In story play, Left or Right jumps from rows 0–3 to row 4, and from row 4 back
                // to row 0.
                if (ArenaState is null) // Selecting game modes
                {
                    switch (parentMenu.itemIndex)
                    {
                        case 0:
                            SelectItem(context.Definitions, 4);
                            break;
                        case 1:
                            SelectItem(context.Definitions, 4);
                            break;
                        case 2:
                            SelectItem(context.Definitions, 4);
                            break;
                        case 3:
                            SelectItem(context.Definitions, 4);
                            break;
                        case 4:
                            SelectItem(context.Definitions, 0);
                            break;
                    }
                    audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
                    return;
                }

                audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
                // In arena play with two or more players, Left or Right jumps across columns: 1–4
                // go to 5–8 and 5–8 go back to 1–4. Row 10 moves within the capsule, and row 9
                // stays put.
                if (TotalPlayersCount > 1)
                {
                    switch (parentMenu.itemIndex)
                    {
                        case 1: // 5
                            SelectItem(context.Definitions, 5);
                            break;
                        case 2: // 6
                            SelectItem(context.Definitions, 6);
                            break;
                        case 3: // 7
                            SelectItem(context.Definitions, 7);
                            break;
                        case 4: // 8
                            SelectItem(context.Definitions, 8);
                            break;
                        case 5:
                            SelectItem(context.Definitions, 1);
                            break;
                        case 6:
                            SelectItem(context.Definitions, 2);
                            break;
                        case 7:
                            SelectItem(context.Definitions, 3);
                            break;
                        case 8:
                            SelectItem(context.Definitions, 4);
                            break;
                        case 9: // Add CPU player
                            var pIndex = ShouldDrawCapsule ? ItemsPerPage - 3 : ItemsPerPage - 2;
                            if (parentMenu.itemIndex == pIndex)
                                audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                            break;
                        case 10:
                            HandleCapsuleSelection(input);
                            break;
                    }

                    // On the difficulty row the current difficulty is described. Elsewhere,
                    // outside UpdateContext, the dialogue is cleared.
                    if (parentMenu.itemIndex == 3)
                        DescribeDifficulty(context);
                    else if (context is not UpdateContext)
                    {
                        var dialogue = GetDialogueManager(context);
                        dialogue.Clear();
                    }
                    return;
                }

                // A solo arena has no right column to jump to.
                audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
            }
        }

        /// <summary>
        /// While a player is picked up, Left or Right slides them to a neighbouring team. The
        /// cursor is then found again by slot, since the slide can reorder playerIndices. While
        /// browsing, the cursor wraps: with three entries, Right from 2 goes to 0 and Left from 0
        /// goes to 2.
        /// </summary>
        private void HandleCapsuleSelection(PlayerInput input)
        {
            if (ShouldDrawCapsule)
            {
                if (input.WentDownDirection(PlayerButton.Right))
                {
                    if (selectingTeam)
                    {
                        var atPlayerIndex = ArenaState.playerIndices[capsuleIndex];

                        TeamCapsuleCalculator.SlideRight(atPlayerIndex, ArenaState.teamIndices, ArenaState.playerIndices, ArenaState.slotStates);

                        canSelectCpuPlayer = false;

                        for (sbyte i = 0; i < ArenaState.playerIndices.Length; i++)
                        {
                            if (ArenaState.playerIndices[i] == atPlayerIndex)
                            {
                                capsuleIndex = i;
                                return;
                            }
                        }
                    }
                    else
                    {
                        capsuleIndex++;
                        if (capsuleIndex > (TotalPlayersCount - 1))
                        {
                            capsuleIndex = 0;
                        }
                    }
                }
                else if (input.WentDownDirection(PlayerButton.Left))
                {
                    if (selectingTeam)
                    {
                        var atPlayerIndex = ArenaState.playerIndices[capsuleIndex];

                        TeamCapsuleCalculator.SlideLeft(atPlayerIndex, ArenaState.teamIndices, ArenaState.playerIndices, ArenaState.slotStates);

                        canSelectCpuPlayer = false;

                        for (sbyte i = 0; i < ArenaState.playerIndices.Length; i++)
                        {
                            if (ArenaState.playerIndices[i] == atPlayerIndex)
                            {
                                capsuleIndex = i;
                                return;
                            }
                        }
                    }
                    else
                    {
                        capsuleIndex--;
                        if (capsuleIndex < 0)
                        {
                            capsuleIndex = (sbyte)(TotalPlayersCount - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moving to the previous row is never blocked.
        /// </summary>
        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        /// <summary>
        /// Moving to the next row is never blocked.
        /// </summary>
        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        /// <summary>
        /// Only a symbol equal to the string "Insane" posts a lasting description line, in arena or
        /// story play. Every other symbol just clears the dialogue.
        /// </summary>
        private void DescribeDifficulty(IReadOnlyContext context)
        {
            var difficultyDescriptionSymbol = ArenaState is not null ? GetArenaDifficultySymbol() : GetStoryDifficultySymbol(context);
            switch (difficultyDescriptionSymbol)
            {
                case "Insane":
                    difficultyDescriptionSymbol = Symbols.DescriptionInsane;
                    var dialogue = GetDialogueManager(context);
                    dialogue.Clear();
                    dialogue.Add(
                        new Dialogue()
                        {
                            actor = null,
                            addPeriod = false,
                            addQuotes = false,
                            expires = false,
                            ignoreIfLineLastSpoken = false,
                            line = context.Definitions.GetSingleString(difficultyDescriptionSymbol, language),
                            name = null,
                            nameIsInLine = false,
                            suffix = null
                        }
                    );
                    break;
                default:
                    var d = GetDialogueManager(context);
                    d.Clear();
                    break;
            }
        }

        /// <summary>
        /// Moves the parent cursor straight to row i. Since GetCount equals ItemsPerPage, page is 1
        /// and pageStart is always 0.
        /// </summary>
        private void SelectItem(Definitions definitions, byte i)
        {
            int count = GetCount(definitions);
            int page = ItemsPerPage > 0 ? (count / ItemsPerPage) : 1;
            parentMenu.itemIndex = i;
            parentMenu.caretIndex = i;
            parentMenu.pageStart = (byte)Math.Max(0, page - 1);
        }

        /// <summary>
        /// Virtual so a subclass can send lobby messages elsewhere than the shared game dialogue.
        /// </summary>
        public virtual DialogueManager GetDialogueManager(IReadOnlyContext context) => context.GameState.dialogue;

        /// <summary>
        /// Rows have no hit zones, so only button input selects them.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }
    }
}
