/*
 * Runs a stage picker: a single-item circular menu that shows the chosen arena in a centre slot,
 * with neighbours to either side, a title and a wrapped description. Only levels in the
 * definitions' level list whose IsDefinedAsAnArena holds count as stages. NextArena and
 * PreviousArena walk that list with wrap-around and, unless peeking, move arenaIndex. CustomInput
 * moves arenaIndex first and starts a transition counter. Each Update then steps the slide by
 * retargeting the slot players and setting an X offset, which DrawItemAt adds to every slot.
 * Confirming either switches straight to the arena mid-match or returns to the game-setup level
 * with the choice recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.UI
{
    public class ArenaSelectMenu : IDrawableGameMenuHost
    {
        /// <summary>
        /// Players for every drawn piece. Update only ticks the background; the five level slots
        /// and the two arrows are retargeted with SetWithoutRestart during slides.
        /// </summary>
        AnimationPlayer backgroundPlayer;        
        AnimationPlayer titlePlayer;
        AnimationPlayer descriptionBoxPlayer;
        AnimationPlayer leftArrowPlayer;
        AnimationPlayer rightArrowPlayer;
        AnimationPlayer leftLevelPlayer;
        AnimationPlayer selectedLevelPlayer;
        AnimationPlayer rightLevelPlayer;
        AnimationPlayer extraLevelPlayer;

        readonly GameMenu parent;
        readonly ArenaState arenaState;
        /// <summary>
        /// Index into definitions.levelsList of the highlighted arena. It is changed only by
        /// NextArena or PreviousArena called without peek.
        /// </summary>
        byte arenaIndex;
        public Level selectedLevel;
        readonly bool isMidMatch;
        /// <summary>
        /// Slide state. -1 means idle, 0 and above counts a forward slide, and -2 and below counts
        /// a backward slide. CustomInput ignores input while it is anything but -1.
        /// </summary>
        int transitionTick = -1;
        /// <summary>
        /// X shift added to every level slot while sliding. The idle branch of Update resets it to
        /// zero.
        /// </summary>
        Position transitionOffset = Position.Zero;

        /// <summary>
        /// description and arenaTitle are filled only by Update. DrawItemAt draws nothing while
        /// arenaTitle is null or blank, so nothing appears before the first Update.
        /// </summary>
        private string description;
        /// <summary>
        /// Controls whether the description box, arrows and title are drawn. Update clears it on
        /// every transition tick except the setup phase.
        /// </summary>
        private bool drawChrome = true;
        private string arenaTitle;

        public virtual Position Position { get { return Position.Zero; } }

        public virtual int Width { get { return 360; } }

        public virtual int Height { get { return 224; } }

        public bool DeferLayout { get { return false; } }

        /// <summary>
        /// Builds the chrome players, makes sure selectedLevel is an arena, then sets arenaIndex
        /// from its place in levelsList and fills the centre, left, right and extra slots. Side
        /// slots and the extra slot use the Disabled variant of each level's animation. The extra
        /// slot starts two arenas to the right of the centre.
        /// </summary>
        public ArenaSelectMenu(Definitions definitions, GameMenu parent, ArenaState arenaState, Level selectedLevel, bool isMidMatch)
        {
            this.parent = parent;
            this.arenaState = arenaState;
            this.selectedLevel = selectedLevel;
            this.isMidMatch = isMidMatch;

            backgroundPlayer = new AnimationPlayer(definitions.arenaSelectScreen[new TagSet(Symbols.Background)]);
            titlePlayer = new AnimationPlayer(definitions.arenaSelectScreen[new TagSet(Symbols.PickAStage)]);
            descriptionBoxPlayer = new AnimationPlayer(definitions.arenaSelectScreen[new TagSet(Symbols.DescriptionBox)]);
            leftArrowPlayer = new AnimationPlayer(definitions.arenaSelectScreen[new TagSet(Symbols.LeftArrow)]);
            rightArrowPlayer = new AnimationPlayer(definitions.arenaSelectScreen[new TagSet(Symbols.RightArrow)]);
            
            EnsureArenaIsChosen(definitions);

            // IndexOf searches levelsList, a different collection from the levels dictionary that
            // EnsureArenaIsChosen searched.
            arenaIndex = (byte)definitions.levelsList.IndexOf(this.selectedLevel);

            var levelSelectName = definitions.levelsList[arenaIndex].behaviourName;
            TagSet currentLevelTags = new TagSet(levelSelectName);

            selectedLevelPlayer = new AnimationPlayer(definitions.arenaSelectScreen[currentLevelTags]);

            var rightLevelPath = NextArena(definitions.levelsList, arenaIndex, positions: 1, peek: true);
            TagSet rightTags = new TagSet(rightLevelPath, Symbols.Disabled);
            Animation rightAnimation = definitions.arenaSelectScreen[rightTags];
            rightLevelPlayer = new AnimationPlayer(rightAnimation);

            var leftLevelPath = PreviousArena(definitions.levelsList, arenaIndex, positions: 1, peek: true);
            TagSet leftTags = new TagSet(leftLevelPath, Symbols.Disabled);
            Animation leftAnimation = definitions.arenaSelectScreen[leftTags];
            leftLevelPlayer = new AnimationPlayer(leftAnimation);

            var extraLevelPath = NextArena(definitions.levelsList, arenaIndex, positions: 2, peek: true);
            TagSet extraTags = new TagSet(extraLevelPath, Symbols.Disabled);
            Animation extraAnimation = definitions.arenaSelectScreen[extraTags];
            extraLevelPlayer = new AnimationPlayer(extraAnimation);

        }

        /// <summary>
        /// Returns the current level when it is already an arena, and otherwise the first arena met
        /// while enumerating the levels dictionary. If no level is an arena, the current level is
        /// returned anyway.
        /// </summary>
        public static Level GetDefaultArenaLevel(IReadOnlyContext localContext)
        {
            if (localContext.GameState.currentLevel.IsDefinedAsAnArena == false)
            {
                foreach (Level field in localContext.Definitions.levels.Values)
                {
                    if (field.IsDefinedAsAnArena)
                    {
                        return field;
                    }
                }
            }
            return localContext.GameState.currentLevel;
        }

        /// <summary>
        /// Leaves selectedLevel untouched if it is already an arena, or if no level in the
        /// dictionary is one.
        /// </summary>
        private void EnsureArenaIsChosen(Definitions definitions)
        {
            if (selectedLevel != null && selectedLevel.IsDefinedAsAnArena)
                return;

            foreach (Level field in definitions.levels.Values)
            {
                if (field.IsDefinedAsAnArena)
                {
                    selectedLevel = field;
                    return;
                }
            }
        }

        /// <summary>
        /// Switches to the given level at its default spawn, then sets the arena state on the level
        /// behaviour read after the switch. An UpdateContext goes through
        /// GameState.SetAsCurrentLevel; any other context is cast to LocalContext, and that cast
        /// throws for other types.
        /// </summary>
        public static void SelectArenaLevel(IReadOnlyContext context, Level level, ArenaState arenaState)
        {
            UpdateContext updateContext = context as UpdateContext;
            if (updateContext != null)
            {
                updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
                updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
                return;
            }

            LocalContext localContext = (LocalContext)context;
            localContext.LocalSetAsCurrentLevel(level, Symbols.DefaultSpawn);
            localContext.GameState.currentLevelBehaviour.arenaState = arenaState;
        }

        /// <summary>
        /// Returns the behaviour name of the arena lying `positions` arena steps after startAt,
        /// wrapping past the end. Each step scans forward from startAt+1, and if the end is reached
        /// with no arena, startAt becomes -1 and the scan repeats from index 0. Example: with
        /// arenas at indexes 1 and 4 in a six-item list, startAt 4 and positions 2 first finds 1 by
        /// wrapping, then 4. With peek false, arenaIndex follows each step and ends on the last
        /// arena found.
        /// </summary>
        private string NextArena(List<Level> levels, int startAt, int positions, bool peek = false)
        {
            Level nextLevel;
            int nextIndex;
            while (true)
            {
                nextLevel = null;
                nextIndex = startAt + 1;
                for (int i = nextIndex; i < levels.Count; i++)
                {
                    if (levels[i].IsDefinedAsAnArena)
                    {
                        nextLevel = levels[i];
                        nextIndex = i;
                        if (peek == false)
                        {
                            this.arenaIndex = (byte)i;
                        }
                        break;
                    }
                }

                if (nextLevel == null)
                {
                    // A scan that finds nothing restarts just before index 0.
                    startAt = -1;
                }
                else
                {
                    break;
                }
            }

            // Recursion continues from the arena just found until the steps run out, so positions
            // must start at 1 or more.
            positions--;
            if (positions == 0)
            {
                return nextLevel.behaviourName;
            }
            return NextArena(levels, nextIndex, positions, peek);
        }

        /// <summary>
        /// Mirror of NextArena that scans backwards from startAt-1. When it passes index 0 with no
        /// arena, it restarts from the end of the list. Example: with arenas at indexes 1 and 4,
        /// startAt 1 and positions 1 wraps and returns the level at index 4.
        /// </summary>
        private string PreviousArena(List<Level> levels, int startAt, int positions, bool peek = false)
        {
            Level nextLevel;
            int nextIndex;
            while (true)
            {
                nextLevel = null;
                nextIndex = startAt - 1;
                for (int i = nextIndex; i >= 0; i--)
                {
                    if (levels[i].IsDefinedAsAnArena)
                    {
                        nextLevel = levels[i];
                        nextIndex = i;
                        if (peek == false)
                        {
                            this.arenaIndex = (byte)i;
                        }
                        break;
                    }
                }

                if (nextLevel == null)
                {
                    // Setting startAt to Count makes the next scan begin at the last index.
                    startAt = levels.Count;
                }
                else
                {
                    break;
                }
            }

            positions--;
            if (positions == 0)
            {
                return nextLevel.behaviourName;
            }
            return PreviousArena(levels, nextIndex, positions, peek);
        }

        public TransitionDirection? Transition { get { return null; } }

        public bool HasBackground { get { return false; } }

        /// <summary>
        /// The menu has no header title; the stage name is drawn inside DrawItemAt instead.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            title = null;
            color = new Color();
            return false;
        }
        public bool ShouldDrawCaret(int itemIndex)
        {
            return false;
        }

        /// <summary>
        /// Ticks the background animation, then runs exactly one of three branches: a forward slide
        /// step, a backward slide step, or the idle refresh of title and description from
        /// arenaIndex. Both slide branches return early, so the idle refresh happens only once
        /// transitionTick is back at -1.
        /// </summary>
        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            backgroundPlayer.Tick();

            var levels = context.Definitions.levelsList;
            
            // TRANSITION FORWARD
            if (transitionTick > -1)
            {
                // CustomInput has already moved arenaIndex to the new arena. Here "right" is the
                // new arena, "left" is the one being left, "extra" is the one before that, and
                // newSelectedLevelPath is the one after the new arena.
                string rightLevelPath = levels[arenaIndex].behaviourName;
                string leftLevelPath = PreviousArena(levels, arenaIndex, positions: 1, peek: true);
                string extraLevelPath = PreviousArena(levels, arenaIndex, positions: 2, peek: true);
                string newSelectedLevelPath = NextArena(levels, arenaIndex, positions: 1, peek: true);
                drawChrome = false;

                // While sliding, the text stays on the arena being left, although the chrome
                // holding it is hidden after the setup phase.
                description = context.Definitions.GetSingleString(new TagSet(leftLevelPath, Symbols.Description), context.Language);
                arenaTitle = context.Definitions.GetSingleString(leftLevelPath, context.Language);
                // Each phase lasts four ticks. Ticks 0 to 3 set up the slots and show the chrome;
                // 4 to 7 shift by -90; 8 to 11 shift by -167. Ticks 12 to 15 snap to -10 with the
                // slots reassigned, and tick 16 ends the slide at -11 and restores the normal
                // right arrow. The next idle Update clears the offset.
                switch (transitionTick / 4)
                {
                    case 0:
                        transitionTick++;
                        drawChrome = true;
                        rightArrowPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(Symbols.RightArrowSelect)]);
                        // Setup layout: left shows two arenas back, the centre keeps the arena
                        // being left, right shows the new arena, and the extra slot shows the one
                        // after it. Shifting the whole row left therefore brings the new arena
                        // toward the centre.
                        leftLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(extraLevelPath, Symbols.Disabled)]);
                        selectedLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(leftLevelPath)]);
                        rightLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(rightLevelPath, Symbols.Disabled)]);
                        extraLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(newSelectedLevelPath, Symbols.Disabled)]);
                        break;
                    case 1:
                        transitionTick++;
                        transitionOffset = new Position(-90, 0);
                        break;
                    case 2:
                        transitionTick++;
                        transitionOffset = new Position(-167, 0);
                        break;
                    case 3:
                        transitionTick++;
                        transitionOffset = new Position(-10, 0);
                        // The slots now hold the final layout, with the new arena in the centre,
                        // so the offset drops back near zero instead of continuing toward -207.
                        leftLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(leftLevelPath, Symbols.Disabled)]);
                        selectedLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(rightLevelPath)]);
                        rightLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(newSelectedLevelPath, Symbols.Disabled)]);
                        break;
                    case 4:
                        transitionTick = -1;
                        transitionOffset = new Position(-11, 0);
                        rightArrowPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(Symbols.RightArrow)]);
                        break;
                }
                return;
            }

            // TRANSITION BACK
            if (transitionTick < -1)
            {
                // Mirror of the forward branch. arenaIndex already points at the new arena, so
                // "left" is the new arena, "right" is the one being left, and the extra paths are
                // two and three arena steps to the right of the new one.
                string leftLevelPath = levels[arenaIndex].behaviourName;
                string rightLevelPath = NextArena(levels, arenaIndex, positions: 1, peek: true);
                string extraLevelPath = NextArena(levels, arenaIndex, positions: 2, peek: true);
                string extraLevelPath2 = NextArena(levels, arenaIndex, positions: 3, peek: true);
                string newSelectedLevelPath = PreviousArena(levels, arenaIndex, positions: 1, peek: true);
                drawChrome = false;

                description = context.Definitions.GetSingleString(new TagSet(rightLevelPath, Symbols.Description), context.Language);
                arenaTitle = context.Definitions.GetSingleString(rightLevelPath, context.Language);

                // Integer division truncates toward zero, and Math.Abs turns the quotient into the
                // phase number. Ticks -2 and -3 give phase 0, -4 to -7 phase 1, -8 to -11 phase 2
                // and -12 to -15 phase 3. Reaching -16 ends the slide.
                switch (Math.Abs(transitionTick / 4))
                {
                    case 0:
                        transitionTick--;
                        drawChrome = true;
                        leftArrowPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet("LeftArrowSelect")]);
                        // Setup layout for a rightward shift: left shows the new arena, the centre
                        // keeps the arena being left, and right shows the arena after that.
                        leftLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(leftLevelPath, Symbols.Disabled)]);
                        selectedLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(rightLevelPath)]);
                        rightLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(extraLevelPath, Symbols.Disabled)]);
                        extraLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(extraLevelPath2, Symbols.Disabled)]);
                        break;
                    case 1:
                        transitionTick--;
                        transitionOffset = new Position(90, 0);
                        break;
                    case 2:
                        transitionTick--;
                        transitionOffset = new Position(167, 0);
                        break;
                    case 3:
                        transitionTick--;
                        transitionOffset = new Position(10, 0);
                        // Final layout with the new arena centred between its neighbours. The
                        // offset snaps to +10, then +11 on the last tick, before the idle branch
                        // clears it.
                        leftLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(newSelectedLevelPath, Symbols.Disabled)]);
                        selectedLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(leftLevelPath)]);
                        rightLevelPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(rightLevelPath, Symbols.Disabled)]);
                        break;
                    case 4:
                        transitionTick = -1;
                        transitionOffset = new Position(11, 0);
                        leftArrowPlayer.SetWithoutRestart(context.Definitions.arenaSelectScreen[new TagSet(Symbols.LeftArrow)]);
                        break;
                }
                return;
            }

            // Idle state: chrome on, no offset, and title and description taken from the arena at
            // arenaIndex.
            drawChrome = true;
            transitionOffset = Position.Zero;
            description = context.Definitions.GetSingleString(new TagSet(levels[arenaIndex].behaviourName, Symbols.Description), context.Language);
            arenaTitle = context.Definitions.GetSingleString(levels[arenaIndex].behaviourName, context.Language);
        }

        /// <summary>
        /// A single item on a single page. Default paging and left/right navigation are off, and
        /// CustomInput handles stage changes.
        /// </summary>
        public int ItemsPerPage { get { return 1; } }
        public int GetCount(Definitions definitions) { return 1; }

        public bool IsCircular { get { return true; } }
        public bool UseLeftRightNavigation { get { return false; } }
        public bool UseLeftRightSelection { get { return false; } }
        public bool UseDefaultPagingInput { get { return false; } }

        /// <summary>
        /// Draws the whole screen for item 0 and returns itemPosition unchanged. Slots sit 207
        /// apart at y 92 (left -207, centre 0, right 207), each plus transitionOffset. The extra
        /// slot is drawn only during a slide: at +414 when sliding forward and at -414 when sliding
        /// back.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition,
                                   Position offset, CustomDrawContext drawContext, bool blink)
        {
            var returnPos = itemPosition;
            // Nothing at all is drawn until Update has set a non-blank title.
            if (String.IsNullOrWhiteSpace(arenaTitle))
            {
                return returnPos;
            }

            if (itemIndex == 0)
            {
                if (backgroundPlayer.animation != null)
                    backgroundPlayer.CurrentFrame.Draw(drawContext, Position.Zero, false);

                if (titlePlayer.animation != null)
                    titlePlayer.CurrentFrame.Draw(drawContext, new Position(0, 191), false);

                if (leftLevelPlayer.animation != null)
                    leftLevelPlayer.CurrentFrame.Draw(drawContext, new Position(-207, 92) + transitionOffset, false);

                if (selectedLevelPlayer.animation != null)
                    selectedLevelPlayer.CurrentFrame.Draw(drawContext, new Position(0, 92) + transitionOffset, false);

                if (rightLevelPlayer.animation != null)
                    rightLevelPlayer.CurrentFrame.Draw(drawContext, new Position(207, 92) + transitionOffset, false);

                if (extraLevelPlayer.animation != null)
                {
                    if (transitionTick > -1)
                    {
                        extraLevelPlayer.CurrentFrame.Draw(drawContext, new Position(414, 92) + transitionOffset, false);
                    }
                    else if (transitionTick < -1)
                    {
                        extraLevelPlayer.CurrentFrame.Draw(drawContext, new Position(-414, 92) + transitionOffset, false);
                    }
                }

                if (drawChrome)
                {
                    var descriptionBoxPos = new Position(0, 37);

                    if (descriptionBoxPlayer.animation != null)
                    {
                        descriptionBoxPlayer.CurrentFrame.Draw(drawContext, descriptionBoxPos, false);

                        if (description != null)
                        {
                            // The text block starts at (-78, 85) and is raised by half the
                            // difference between the description box height and the measured
                            // height of drawContext.output.
                            var test = drawContext.defaultFont.MeasureString(drawContext.output);
                            float offsetPos = (descriptionBoxPlayer.animation.cachedBounds.Height - test.Y) / 2;
                            Position pos = new Position(-78, 85);
                            pos.Y -= (int)offsetPos;
                            // Wraps the description to 157 pixels into drawContext.output, using
                            // drawContext.working as scratch space, and the result is drawn in
                            // white.
                            LineWrapping.Wrap(description,
                                              drawContext.output,
                                              157,
                                              drawContext.defaultFont,
                                              drawContext.working,
                                              isLocalisedLangScript: true);

                            drawContext.SpriteBatch.DrawString(drawContext.defaultFont,
                                                               drawContext.output,
                                                               pos.ToDisplay,
                                                               Color.White,
                                                               0,
                                                               Vector2.Zero,
                                                               1f,
                                                               SpriteEffects.None,
                                                               0);
                        }

                        // The arrows are drawn only together with the description box, so they
                        // vanish with the rest of the chrome during a slide.
                        leftArrowPlayer.CurrentFrame.Draw((DrawContext)drawContext, new Position(-105, 126), false);
                        rightArrowPlayer.CurrentFrame.Draw((DrawContext)drawContext, new Position(104, 126), false);

                        int width = descriptionBoxPlayer.animation.cachedBounds.Width;
                        int height = descriptionBoxPlayer.animation.cachedBounds.Height;

                        // The title strip spans the box width and is one font line tall, placed at
                        // the box's Y minus half its height minus 125. It is drawn centred at 1.5
                        // scale.
                        var textRect = new Rectangle(descriptionBoxPos.X - width / 2, descriptionBoxPos.Y - height / 2 - 125, width, drawContext.defaultFont.LineSpacing);

                        drawContext.DrawAlignedString(drawContext.defaultFont, arenaTitle, textRect, CustomDrawContext.Alignment.Center, NESColors.White, false, 1.5f);
                    }
                }
            }
            return returnPos;
        }

        /// <summary>
        /// Confirms the arena at arenaIndex. With an UpdateContext, a mid-match menu switches
        /// straight to the arena; otherwise control returns to the game-setup level with the choice
        /// recorded. With any other context, both cases switch to the arena, and the non-mid-match
        /// case also sets parent.playerIndex to -9. Update then refreshes the title and
        /// description.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            selectedLevel = context.Definitions.levelsList[arenaIndex];

            UpdateContext updateContext = context as UpdateContext;
            if (updateContext != null)
            {
                if (isMidMatch)
                {
                    SelectArenaLevel(updateContext, selectedLevel, arenaState);
                }
                else
                {
                    BackToGameSetup(updateContext, definitions);
                }
            }
            else if (isMidMatch)
            {
                SelectArenaLevel(context, selectedLevel, arenaState);
            }
            else
            {
                SelectArenaLevel(context, selectedLevel, arenaState);
                parent.playerIndex = -9;
            }

            Update(context, definitions);
            return true;
        }

        /// <summary>
        /// Loads the game-setup UI level by its dictionary key, hands it the arena state and runs
        /// its menu's Update once. It then stores the chosen arena as lastArenaLevel and puts that
        /// menu's caret and item on index 4. The cast to GameSetupLevel throws if that level's
        /// behaviour is of another type.
        /// </summary>
        private void BackToGameSetup(UpdateContext updateContext, Definitions definitions)
        {
            updateContext.GameState.SetAsCurrentLevel(
                updateContext.Definitions.levels[@"uilevels\game-setup"],
                Symbols.DefaultSpawn,
                updateContext);
            updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
            GameSetupLevel menu = (GameSetupLevel)updateContext.GameState.currentLevelBehaviour;
            menu.gameMenu.Update(updateContext, definitions);
            updateContext.GameState.lastArenaLevel = selectedLevel;
            menu.gameMenu.caretIndex = 4;
            menu.gameMenu.itemIndex = 4;
        }

        /// <summary>
        /// Uses the selectedLevel field as last set by the constructor or a confirm, not the arena
        /// currently browsed. With an UpdateContext it returns to game setup; otherwise it switches
        /// to that level.
        /// </summary>
        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            UpdateContext updateContext = context as UpdateContext;
            if (updateContext != null)
            {
                BackToGameSetup(updateContext, definitions);
            }
            else
            {
                SelectArenaLevel(context, selectedLevel, arenaState);
            }
            return true;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
            // Input is dropped until the running slide finishes and transitionTick is back at -1.
            if (transitionTick != -1)
                return;

            if (input.WentDownDirection(PlayerButton.Right) || input.WentDown(PlayerButton.Special) || input.WentDown(PlayerButton.Block))
            {
                audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
                // Moves arenaIndex immediately (peek false), so Update's slide code reads the new
                // index on its very first tick.
                NextArena(context.Definitions.levelsList, arenaIndex, positions: 1, peek: false);
                transitionTick = 0;
            }
            
            if (input.WentDownDirection(PlayerButton.Left) || input.WentDown(PlayerButton.Select) || input.WentDown(PlayerButton.Use))
            {
                audioPlayer.PlayCueGlobal(CueName.NavPositiveSound, null);
                PreviousArena(context.Definitions.levelsList, arenaIndex, positions: 1, peek: false);
                transitionTick = -2;
            }
        }

        /// <summary>
        /// Returns true and does nothing else; stage changes come only from CustomInput.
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
        /// Returns null for every item, so no item has a hit rectangle.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }
    }
}
