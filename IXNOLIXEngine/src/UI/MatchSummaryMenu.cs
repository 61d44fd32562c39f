/*
 * Shows the post-match summary screen as a one-item menu: an animated backdrop, a pose for each
 * player slot, and offensive and defensive award tables. The award rows show the winners' names
 * and their totals, both taken from the arena state. Update ticks the backdrop and refreshes the
 * player list, and DrawItemAt reads that list, so each Update is expected to run before the
 * matching draw. Select, cancel and the Start button all go to DoneViewing. DoneViewing clears the
 * team win counters and, when given an UpdateContext, switches to the game-setup level and passes
 * it this same arena state.
 */
using System;
using System.Text;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.UI.Helpers;

namespace IXNOLIX.Engine.UI
{
    internal class MatchSummaryMenu : IDrawableGameMenuHost
    {
        /// <summary>
        /// Advanced once per Update. Only its current frame is drawn, at the origin, under
        /// everything else.
        /// </summary>
        private AnimationPlayer backgroundPlayer;
        /// <summary>
        /// Only frame 0 of this animation is ever drawn, tinted, beside the OK label.
        /// </summary>
        private Animation caret;
        private readonly GameMenu parent;
        /// <summary>
        /// Taken from the level that is current when the menu is built. DoneViewing hands this same
        /// object to the game-setup level after the level switch.
        /// </summary>
        private readonly ArenaState arenaState;

        /// <summary>
        /// Refreshed on every Update. DrawItemAt, DrawBackdrop and the award queries all read this
        /// snapshot.
        /// </summary>
        private EnumerablePlayers allPlayers;

        #region IDrawableGameMenuHost
        /// <summary>
        /// A fixed 360 by 224 canvas. The drawing code below also uses 360 directly, so changing
        /// Width alone does not move the layout.
        /// </summary>
        public virtual Pixel3D.Position Position { get { return Pixel3D.Position.Zero; } }
        public virtual int Width { get { return 360; } }
        public virtual int Height { get { return 224; } }
        public bool DeferLayout { get { return false; } }
        public TransitionDirection? Transition { get { return null; } }
        public bool HasBackground { get { return false; } }

        /// <summary>
        /// There is exactly one item. Item 0 draws the whole summary, and every item draws the OK
        /// label.
        /// </summary>
        public int ItemsPerPage { get { return 1; } }
        public int GetCount(Definitions definitions) { return ItemsPerPage; }
        public bool ShouldDrawCaret(int itemIndex) { return true; }
        public bool IsCircular { get { return false; } }
        public bool UseLeftRightNavigation { get { return true; } }
        public bool UseLeftRightSelection { get { return false; } }
        public bool UseDefaultPagingInput { get { return true; } }

        /// <summary>
        /// Requires the current level behaviour to carry an arena state and the HUD and lobby
        /// definitions to contain these tags. All of them are looked up once, here.
        /// </summary>
        public MatchSummaryMenu(GameMenu parent, IReadOnlyContext updateContext)
        {
            this.parent = parent;

            this.arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;
            this.caret = updateContext.Definitions.hud[new TagSet(Symbols.Caret)];

            this.backgroundPlayer = new AnimationPlayer(updateContext.Definitions.lobbyScreen[new TagSet(Symbols.LobbyBackdropSummary)]);
        }

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            // Uses the same uppercase summary string that DrawItemAt draws as its centred header.
            title = drawContext.definitions.GetSingleStringUppercase(Symbols.MatchSummary, drawContext.localSettings.language);
            color = NESColors.Jasmine;
            return true;
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            this.backgroundPlayer.Tick();
            // Called with true on every tick. The snapshot can therefore change while the summary
            // is on screen.
            this.allPlayers = context.GameState.GetAllPlayers(true);
        }

        /// <summary>
        /// Draws everything for item 0, then the OK label and its caret for any index. The returned
        /// position is the caret position moved 3000 to the left on X.
        /// </summary>
        public Pixel3D.Position DrawItemAt(int itemIndex, ref Pixel3D.Position itemPosition, Pixel3D.Position offset, CustomDrawContext drawContext, bool blink)
        {
            var pos = itemPosition;
            var color = NESColors.White;
            var color2 = NESColors.White;

            if (itemIndex == 0)
            {
                // Drawn first so that the pawns and text drawn afterwards appear on top of it.
                this.backgroundPlayer.CurrentFrame.Draw(drawContext, Pixel3D.Position.Zero, false);

                // The player poses go before the text, so labels overlap them rather than the
                // reverse.
                DrawBackdrop(drawContext);
                
                {
                    // first things first, let's draw the header

                    var rectangle = new Rectangle(-360 / 2, -pos.Y - 195, 360, drawContext.defaultFont.LineSpacing);

                    var s = drawContext.definitions.GetSingleStringUppercase(Symbols.MatchSummary, drawContext.localSettings.language);
                    drawContext.DrawAlignedString(drawContext.defaultFont, s, rectangle, CustomDrawContext.Alignment.Center, NESColors.Jasmine, false);
                }

                // With no players, both award tables are skipped, but the header, the window frame
                // and OK are still drawn.
                if (allPlayers.Count > 0)
                {
                    // now let's pass some awards

                    {
                        // Label column: the left half of the canvas (x -180, width 180). Text is
                        // right-aligned so every label ends at x = 0. The first row starts at
                        // -pos.Y - 158 - 13 = -pos.Y - 171, and each later row is 13 lower.
                        var awardsRectangle = new Rectangle(-360 / 2, -pos.Y - 158, 360 / 2, 11);
                        awardsRectangle.Y += -13;
                        var shadow2 = false;

                        // Highlight band behind the offensive heading. itemIndex is always 0 here,
                        // so the band sits at y -183.
                        drawContext.DrawFilledRectangle(new Vector2(-360/2, -183 + itemIndex * 13), new Vector2(360, 12), NESColors.Coquelicot);

                        var rectangle = new Rectangle(-360 / 2, -pos.Y - 183, 360, drawContext.defaultFont.LineSpacing);

                        var s = drawContext.definitions.GetSingleString(Symbols.OffensiveAwards, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, rectangle, CustomDrawContext.Alignment.Center, NESColors.Jasmine, false);

                        s = drawContext.definitions.GetSingleString(Symbols.MostDamageDealt, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        s = drawContext.definitions.GetSingleString(Symbols.MostCombosLanded, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        s = drawContext.definitions.GetSingleString(Symbols.MostSpecialsLanded, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        s = drawContext.definitions.GetSingleString(Symbols.MostKnockDowns, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        // Value column: starts at x = 1 and is 150 wide. Y is kept negated; each
                        // row builds its rectangle with -textRectangle.Y, so subtracting 13 here
                        // moves the drawn row 13 down, in step with the labels' += 13.
                        var textRectangle = new Rectangle(1, -pos.Y + 183, 150, 10);
                        textRectangle.Y -= 13;

                        // Second anchor handed to DrawScrollingLine, starting 12 left of and 172
                        // below pos. It is stepped by -13 per row, alongside textRectangle.
                        var drawPosition = pos;
                        drawPosition.X -= 12;
                        drawPosition.Y += 172;

                        {
                            int statistic;
                            // Returns the set of tied leaders and writes their total to statistic.
                            // The ticker reads as "name, name (total)", for example "A, B (42)"
                            // for a two-way tie at 42.
                            var names = arenaState.MostDamageDealt(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                            drawPosition.Y -= 13;
                            textRectangle.Y -= 13;
                        }

                        {
                            int statistic;
                            var names = arenaState.MostCombosLanded(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                            drawPosition.Y -= 13;
                            textRectangle.Y -= 13;
                        }

                        {
                            int statistic;
                            var names = arenaState.MostSpecialsLanded(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                            drawPosition.Y -= 13;
                            textRectangle.Y -= 13;
                        }

                        {
                            // This query and the other knock-down/block/escape queries output a
                            // short, while the others output an int. Each block declares the
                            // matching type.
                            short statistic;
                            var names = arenaState.MostKnockDowns(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                        }
                    }

                    {
                        // The defensive table repeats the offensive layout 63 pixels further along
                        // Y: labels at -95 instead of -158, and the heading at -120 instead of
                        // -183.
                        var awardsRectangle = new Rectangle(-360 / 2, -pos.Y - 95, 360 / 2, 11);
                        awardsRectangle.Y += -13;
                        var shadow2 = false;

                        // Same band as the offensive heading, in a different colour, at y -120.
                        drawContext.DrawFilledRectangle(new Vector2(-360 / 2, -120 + itemIndex * 13), new Vector2(360, 12), NESColors.DarkCyan);

                        var rectangle = new Rectangle(-360 / 2, -pos.Y - 120, 360, drawContext.defaultFont.LineSpacing);

                        var s = drawContext.definitions.GetSingleString(Symbols.DefensiveAwards, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, rectangle, CustomDrawContext.Alignment.Center, NESColors.Jasmine, false);

                        s = drawContext.definitions.GetSingleString(Symbols.LeastDamageTaken, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        s = drawContext.definitions.GetSingleString(Symbols.MostBlocks, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        s = drawContext.definitions.GetSingleString(Symbols.MostWillpowerUsed, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        s = drawContext.definitions.GetSingleString(Symbols.MostEscapes, drawContext.localSettings.language);
                        drawContext.DrawAlignedString(drawContext.defaultFont, s, awardsRectangle, CustomDrawContext.Alignment.Right, color2, shadow2);
                        awardsRectangle.Y += 13;

                        // The value column mirrors the offensive one, measured from +120 instead
                        // of +183.
                        var textRectangle = new Rectangle(1, -pos.Y + 120, 150, 10);
                        textRectangle.Y -= 13;

                        var drawPosition = pos;
                        drawPosition.X -= 12;
                        // The offset is 108 here, against 172 for the offensive table.
                        drawPosition.Y += 108;

                        {
                            int statistic;
                            var names = arenaState.LeastDamageTaken(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                            drawPosition.Y -= 13;
                            textRectangle.Y -= 13;
                        }

                        {
                            short statistic;
                            var names = arenaState.MostBlocks(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                            drawPosition.Y -= 13;
                            textRectangle.Y -= 13;
                        }

                        {
                            int statistic;
                            var names = arenaState.MostWillpowerUsed(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                            drawPosition.Y -= 13;
                            textRectangle.Y -= 13;
                        }

                        {
                            short statistic;
                            var names = arenaState.MostEscapes(allPlayers, out statistic);
                            var tickerString = string.Format("{0} ({1})", GetNamesFor(names), statistic);

                            var x = new Rectangle(textRectangle.X, -textRectangle.Y, textRectangle.Width, textRectangle.Height);
                            this.DrawScrollingLine(parent, drawContext, x, drawPosition, itemIndex, tickerString, color, false, 0, centerIfFits: false);
                        }
                    }
                }

                // A window frame at (-35, 55), 67 wide and 20 high, drawn with its background
                // after the award tables.
                WindowDrawer.Draw(drawContext, new Pixel3D.Position(-35, 55, 0), 67, 20, drawBackground: true);
            }

            // From here on, pos is only the caret anchor. Its Y is fixed at 38, and 4 is added
            // below to give 42.
            pos.Y = 38;

            // The OK row's Y is -(90 - 13 * itemIndex) + 33, which is -57 for item 0. Each further
            // index would move it 13 pixels.
            var rectangle2 = new Rectangle(-360 / 2, -(90 - 13 * itemIndex) + 33, 360, 20);

            var color3 = NESColors.White;

            var mainMenuString = drawContext.definitions.GetSingleString(Symbols.OK, drawContext.localSettings.language);
            // If the localized OK string is blank, neither the label nor the caret is drawn, and
            // pos keeps its X from itemPosition.
            if (!string.IsNullOrWhiteSpace(mainMenuString))
            {
                var actualPos = drawContext.DrawAlignedString(drawContext.defaultFont, mainMenuString, rectangle2, CustomDrawContext.Alignment.Center, color3, false);

                // Puts the caret half the string's measured width, plus 7 pixels, left of the X
                // that DrawAlignedString returned.
                pos.X = (int)(actualPos.X - drawContext.defaultFont.MeasureString(mainMenuString).X / 2);
                pos.X -= 7;
                pos.Y += 4;
                caret.Frames[0].Draw(drawContext, pos, false, NESColors.Jasmine);
            }

            pos.X -= 3000;

            return pos;
        }

        #endregion

        /// <summary>
        /// Checks slots 0 to 3 in order. The names come from the arena state's players for those
        /// slots, not from the winner objects. A separator follows a name only while the running
        /// count is below winningPlayers.Count. For example, winners in slots 0 and 2 with Count 2
        /// give "Name0, Name2". If nothing matches, the result is empty and the ticker reads "
        /// (total)".
        /// </summary>
        private StringBuilder GetNamesFor(EnumerablePlayers winningPlayers)
        {
            var sb = new StringBuilder();

            var count = 0;
            if (winningPlayers[0] != null)
            {
                sb.Append(this.arenaState.arenaPlayers[0].playerName);
                count += 1;
                if (count < winningPlayers.Count)
                    sb.Append(", ");
            }
            if (winningPlayers[1] != null)
            {
                sb.Append(this.arenaState.arenaPlayers[1].playerName);
                count += 1;
                if (count < winningPlayers.Count)
                    sb.Append(", ");
            }
            if (winningPlayers[2] != null)
            {
                sb.Append(this.arenaState.arenaPlayers[2].playerName);
                count += 1;
                if (count < winningPlayers.Count)
                    sb.Append(", ");
            }
            if (winningPlayers[3] != null)
            {
                sb.Append(this.arenaState.arenaPlayers[3].playerName);
                count += 1;
                if (count < winningPlayers.Count)
                    sb.Append(", ");
            }

            return sb;
        }

        /// <summary>
        /// Gives each of the four slots a pose. A live player uses its own animation set. An empty
        /// slot marked AI falls back to its character type with skin 0. Any other empty slot draws
        /// nothing.
        /// </summary>
        private void DrawBackdrop(CustomDrawContext drawContext)
        {
            if (this.allPlayers.p1 != null)
            {
                DrawBackdropPawn(drawContext, 0, this.allPlayers.p1.animationSet);
            }
            else
            {
                if (this.arenaState.slotStates[0] == (byte)ArenaSlotState.AI)
                    DrawBackdropPawn(drawContext, 0, drawContext.definitions.GetAnimationSet(this.arenaState.arenaPlayers[0].characterType, new UnsanitizedSkinIndex(0)));
            }

            if (this.allPlayers.p2 != null)
            {
                DrawBackdropPawn(drawContext, 1, this.allPlayers.p2.animationSet);
            }
            else
            {
                if (this.arenaState.slotStates[1] == (byte)ArenaSlotState.AI)
                    DrawBackdropPawn(drawContext, 1, drawContext.definitions.GetAnimationSet(this.arenaState.arenaPlayers[1].characterType, new UnsanitizedSkinIndex(0)));
            }

            if (this.allPlayers.p3 != null)
            {
                DrawBackdropPawn(drawContext, 2, this.allPlayers.p3.animationSet);
            }
            else
            {
                if (this.arenaState.slotStates[2] == (byte)ArenaSlotState.AI)
                    DrawBackdropPawn(drawContext, 2, drawContext.definitions.GetAnimationSet(this.arenaState.arenaPlayers[2].characterType, new UnsanitizedSkinIndex(0)));
            }

            if (this.allPlayers.p4 != null)
            {
                DrawBackdropPawn(drawContext, 3, this.allPlayers.p4.animationSet);
            }
            else
            {
                if (this.arenaState.slotStates[3] == (byte)ArenaSlotState.AI)
                    DrawBackdropPawn(drawContext, 3, drawContext.definitions.GetAnimationSet(this.arenaState.arenaPlayers[3].characterType, new UnsanitizedSkinIndex(0)));
            }
        }

        /// <summary>
        /// Slot i gets column x = -180 + 90 * i, and the pawn is drawn 45 to the right of that. The
        /// resulting X values are -135, -45, 45 and 135.
        /// </summary>
        private void DrawBackdropPawn(CustomDrawContext drawContext, int i, AnimationSet animationSet)
        {
            var x = -360 / 2 + i * 360 / 4;

            var arenaP1 = x + 45;
            var p1 = 29;

            // Players on the winning team get their own backdrop pose. When winningTeamIndex is
            // -1, being alive counts as winning instead.
            var isBackdrop = arenaState.teamIndices[i] == arenaState.winningTeamIndex;

            if (arenaState.winningTeamIndex == -1)
            {
                isBackdrop = arenaState.arenaPlayers[i].isAlive;
            }

            // Losers get the shared defeated animation from the lobby screen, drawn at Y 69
            // instead of 29.
            var animation = isBackdrop ? animationSet[Symbols.Backdrop] : drawContext.definitions.lobbyScreen[Symbols.Defeated];
            if (!isBackdrop)
            {
                p1 += 40;
            }
            animation.Frames[0].Draw(drawContext, new Pixel3D.Position(arenaP1, p1, 0), false, NESColors.White);
        }

        /// <summary>
        /// Confirming returns true after leaving the summary.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // press start for match summary menu
            DoneViewing(context);
            return true;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // pressed start for match summary menu
            DoneViewing(context);

            audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
            // Cancel also leaves the summary, but plays the positive cue and returns false.
            return false;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
            // Only the moment Start is pressed counts, so holding Start does not repeat
            // DoneViewing.
            if (input.WentDown(PlayerButton.Start))
            {
                DoneViewing(context);
            }
        }

        private void DoneViewing(IReadOnlyContext localContext)
        {
            // Clears the win counters for all four teams before going back to setup.
            for (var i = 0; i < 4; ++i)
            {
                this.arenaState.teamWins[i] = 0;
            }

            var updateContext = localContext as UpdateContext;
            if (updateContext != null) // mode GameServer
            {
                // The level is looked up by this fixed key. A missing key fails at the dictionary
                // lookup.
                var gameSetupLevel = updateContext.Definitions.levels["uilevels\\game-setup"];
                updateContext.GameState.SetAsCurrentLevel(gameSetupLevel, Symbols.DefaultSpawn, updateContext);

                // Set on the new level behaviour before its menu is updated below, so that update
                // works with this arena state.
                updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;

                // These casts throw if the setup level's behaviour or menu host is not the
                // expected type.
                var gameSetupLevelBehaviour = (GameSetupLevel)updateContext.GameState.currentLevelBehaviour;

                // yep, it's a dirty hack
                gameSetupLevelBehaviour.gameMenu.Update(updateContext, updateContext.Definitions);

                // Set so the setup level skips its exit modal check on the next tick.
                gameSetupLevelBehaviour.ignoreExitModalForOneTick = true;

                var gameSetupMenu = (GameSetupMenu)gameSetupLevelBehaviour.gameMenu.host;

                gameSetupMenu.Update(updateContext, updateContext.Definitions);
                gameSetupMenu.RetainCpuPlayers(updateContext);

                // Places both the selection and the caret on the setup menu's last item, cast down
                // to byte.
                gameSetupLevelBehaviour.gameMenu.itemIndex = (byte)(gameSetupMenu.ItemsPerPage - 1);
                gameSetupLevelBehaviour.gameMenu.caretIndex = (byte)(gameSetupMenu.ItemsPerPage - 1);
            }
        }

        /// <summary>
        /// Navigation is allowed but changes nothing, since there is only one item.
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
        /// No pointer hit zone is reported for this menu.
        /// </summary>
        public Rectangle? GetItemHitZone(Pixel3D.Position start, int itemIndex)
        {
            return null;
        }
    }
}
