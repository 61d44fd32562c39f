/*
 * Shows one player's move list inside a parent GameMenu, filtered by a move category and by
 * whether the player's controller has unlocked each move. Paging, item and caret state live on the
 * parent, and this class reads and resets them. GetCount, MenuIndexToMoveIndex and
 * UpdateMoveVisitation use the same walk over definitions.movesListIndices, so a menu index maps
 * to a global movesList index. SetCharacter must be called before Update, drawing or counting,
 * because all of them read the player. When a visited-moves snapshot is given, moves scrolled past
 * are collected locally and copied into story progress on exit. Unvisited moves on the current
 * page are drawn in a highlight colour.
 */
using System;
using System.Collections.Generic;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.UI {
    public class MovesListMenu : IDrawableGameMenuHost, ISubMenu {
        readonly GameMenu parent;
        readonly IDrawableGameMenuHost parentHost;
        /// <summary>
        /// A copy of the snapshot, plus every move index added by VisitMove. Duplicates are kept.
        /// </summary>
        readonly List<short> visitedMoves;
        /// <summary>
        /// One visited flag per visible row. It has six slots to match ItemsPerPage and is indexed
        /// by item index minus the parent's pageStart.
        /// </summary>
        readonly bool[] visitedIndices;
        Character player;

        /// <summary>
        /// Starts at All. It is cycled by CustomInput and is used as a filter in every count and
        /// mapping.
        /// </summary>
        MoveListCategory category;
        Animation caret;

        public bool IsActive { get { return true; } }

        public Position Position {
            get {
                return parentHost.Position;
            }
        }

        public int Width {
            get {
                return parentHost.Width;
            }
        }

        public int Height {
            get {
                return parentHost.Height;
            }
        }

        public bool DeferLayout {
            get {
                return false;
            }
        }

        public int ItemsPerPage {
            get {
                return 6;
            }
        }

        public TransitionDirection? Transition {
            get {
                return null;
            }
        }

        public bool HasBackground {
            get {
                return false;
            }
        }

        public bool IsCircular {
            get {
                return false;
            }
        }

        public bool UseLeftRightSelection {
            get {
                return false;
            }
        }

        public bool UseLeftRightNavigation {
            get {
                return false;
            }
        }

        public bool UseDefaultPagingInput {
            get {
                return false;
            }
        }

        public bool ShouldDrawCaret(int itemIndex) {
            return true; // always draw the caret for this menu, we always show viable items
        }

        public MovesListMenu(GameMenu parent, IDrawableGameMenuHost parentHost, List<short> visitedMovesSnapshot, IReadOnlyContext context) {
            this.parent = parent;
            this.parentHost = parentHost;

            caret = context.Definitions.hud[Symbols.Caret];

            // Passing a null snapshot turns visitation tracking off entirely. Both collections
            // then stay null, and every move draws as visited.
            if(visitedMovesSnapshot != null) {
                visitedIndices = new bool[6];
                visitedMoves = new List<short>(visitedMovesSnapshot);
            }
            category = MoveListCategory.All;
        }

        /// <summary>
        /// Looks the player up including inactive ones, so the list can be shown for a player who
        /// is not currently active.
        /// </summary>
        public void SetCharacter(byte playerIndex, IReadOnlyContext updateContext) {
            player = updateContext.GameState.GetPlayerIncludeInactive(playerIndex);
        }

        public void Update(IReadOnlyContext context, Definitions definitions) {
            var controller = (PlayerController)player.controller;
            UpdateMoveVisitation(context, definitions, player.Type, controller);
        }

        /// <summary>
        /// Refreshes the visited flags for the page that starts at the parent's pageStart.
        /// </summary>
        void UpdateMoveVisitation(IReadOnlyContext context, Definitions definitions, CharacterType characterType, PlayerController controller) {
            // Arena levels do not track visits, and neither does a menu built without a snapshot.
            if(context.GameState.currentLevelBehaviour.IsArena || visitedIndices == null)
                return;

            foreach(var index in definitions.movesListIndices) {
                if(index.characterType != characterType)
                    continue;

                // Starting at -1 makes total the zero-based position of the unlocked move after
                // the increment.
                var total = -1;
                var j = 0;

                for(var i = 0; i < index.count; i++) {
                    var move = definitions.movesList[index.start + i];

                    if(category != MoveListCategory.All && !move.category.HasFlag(category))
                        continue;

                    if(controller.IsMoveUnlocked(move, player)) {
                        total++;

                        if(total >= parent.pageStart) {
                            // Moves with unlockIndex -1 always count as visited. Others are looked
                            // up by their global movesList index in story progress.
                            var visited = move.unlockIndex == -1 || context.GameState.storyProgress.visitedMoves.Contains((short)(index.start + i));

                            visitedIndices[j] = visited;

                            j++;

                            // Stops once all six visible rows are filled.
                            if(j == visitedIndices.Length)
                                return;
                        }
                    }
                }

                // Only the first index block matching the character type is examined.
                break;
            }
        }

        /// <summary>
        /// Draws one move row. It also draws the caret sprite at two fixed screen spots, with
        /// opposite boolean arguments.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink) {
            var position = itemPosition;
            position.Y -= 16;
            position.X -= 4;
            var localSettings = drawContext.localSettings;
            var language = localSettings.language;
            var definitions = drawContext.definitions;
            // The hit zone is always non-null here, so .Value cannot fail.
            var hitZone = GetItemHitZone(itemPosition, itemIndex).Value;
            // The display rectangle uses the negated hit-zone Y, lifted by one font line plus 2,
            // and serves as the scroll box bounds.
            var displayRectangle = new Rectangle(hitZone.X, -hitZone.Y - drawContext.defaultFont.LineSpacing - 2, hitZone.Width, hitZone.Height);
            caret.Frames[0].Draw(drawContext, new Position(-31, 131, 0), true, NESColors.ColumbiaBlue);
            caret.Frames[0].Draw(drawContext, new Position(156, 131, 0), false, NESColors.ColumbiaBlue);

            var moveIndex = MenuIndexToMoveIndex(definitions, itemIndex);
            DrawMove(itemIndex, drawContext, definitions.movesList[moveIndex], definitions, language, position, hitZone, displayRectangle, false);

            // Advances the caller's position by 15 for the next row. The returned position is the
            // row's draw position, shifted 4 left and 16 up.
            itemPosition.Y -= 15;
            return position;
        }

        /// <summary>
        /// Maps a filtered menu index to a global movesList index, returning -1 when menuIndex is
        /// at or past the filtered count.
        /// </summary>
        public int MenuIndexToMoveIndex(Definitions definitions, int menuIndex) {
            var controller = (PlayerController)player.controller;

            var total = 0;

            foreach(var index in definitions.movesListIndices) {
                if(index.characterType != player.Type)
                    continue;

                for(int i = 0; i < index.count; i++) {
                    var move = definitions.movesList[index.start + i];

                    if(category != MoveListCategory.All && !move.category.HasFlag(category))
                        continue;

                    if(controller.IsMoveUnlocked(move, player)) {
                        // The post-increment compares the count before this move. For example,
                        // menuIndex 2 returns the third unlocked move in the category.
                        if(total++ == menuIndex)
                            return index.start + i;
                    }
                }
            }

            return -1;
        }

        void DrawMove(int itemIndex, CustomDrawContext drawContext, MoveInfo move, Definitions definitions, Language language, Position drawPosition, Rectangle hitZone, Rectangle displayRectangle, bool debugBounds) {
            var tags = move.drawTag;
            // A move with no name string falls back to definitions.MissingMove.
            var nameString = (definitions.GetSingleString(tags, language) ?? definitions.MissingMove) + ": ";
            var comboString = definitions.GetSingleString(new TagSet(move.drawTag, Symbols.MoveList), language);
            var originalPos = drawPosition;
            originalPos.X = originalPos.X + ((int)drawContext.defaultFont.MeasureString(nameString).X + 2);
            // The full row width is 5 plus the name width plus the combo width. If that reaches
            // the 190-wide hit zone, the row is clipped in a scroll box.
            var pos = 5 + (int)drawContext.defaultFont.MeasureString(nameString).X + (int)drawContext.defaultFont.MeasureString(comboString).X;

            var needsScrolling = pos >= hitZone.Width;

            if(needsScrolling) {
                drawContext.BeginScrollBox(displayRectangle, debugBounds);
            }

            // Only the row under the caret scrolls, using the parent's scrollTicks. Other rows
            // keep an offset of 0.
            var scroll = itemIndex == parent.caretIndex ? ScrollHelper.Scroll(parent.scrollTicks, hitZone.Width, pos) : 0;
            var position = drawPosition.ToDisplay;
            var x = (int)position.X + hitZone.X + scroll + 30;
            var y = (int)position.Y;

            // For example, with pageStart 6, item 8 reads visitedIndices[2].
            var visited = visitedIndices == null || visitedIndices[itemIndex - parent.pageStart];
            var color = visited ? NESColors.White : NESColors.Jasmine;

            drawContext.DrawString(drawContext.defaultFont, nameString, new Point(x, y).AsVector2(), color);

            var wrapPos = new Position(drawPosition.X + scroll, drawPosition.Y, drawPosition.Z);

            wrapPos.X += (int)drawContext.defaultFont.MeasureString(nameString).X + 2;

            // The combo text is wrapped at 275 into the draw context's shared output buffer. It is
            // drawn after the name, shifted right by the name width plus 2.
            LineWrapping.Wrap(comboString, drawContext.output, 275, drawContext.defaultFont, drawContext.working);
            drawContext.SpriteBatch.DrawString(drawContext.defaultFont, drawContext.output, wrapPos.ToDisplay, Color.White, 0f, new Vector2(), 1, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
            if(needsScrolling) {
                drawContext.EndScrollBox();
            }
        }

        /// <summary>
        /// Selecting a move does nothing, because the list is read-only.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex) {
            return false;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex) {
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        /// <summary>
        /// Commits the locally collected visits to story progress, replacing its list outside the
        /// arena. It then hands the parent back to the pause menu owned by this player's
        /// controller.
        /// </summary>
        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer) {
            var arena = context.GameState.currentLevelBehaviour.IsArena;

            if(!arena && visitedMoves != null) {
                context.GameState.storyProgress.visitedMoves.Clear();
                context.GameState.storyProgress.visitedMoves.AddRange(visitedMoves);
            }

            var controller = (PlayerController)player.controller;

            parent.host = context.GameState.GetPauseMenuControlledBy(controller);
            // Puts the parent's item and caret on 0 in the arena and on 1 elsewhere, and resets
            // paging to the first page.
            parent.itemIndex = (byte)(arena ? 0 : 1);
            parent.caretIndex = (byte)(arena ? 0 : 1);
            parent.ResetSelectedItemIndex();
            parent.pageStart = 0;

            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
        }

        /// <summary>
        /// Counts unlocked moves in the current category across every index block for the player's
        /// character type. This count, MenuIndexToMoveIndex and UpdateMoveVisitation must walk
        /// moves in the same order.
        /// </summary>
        public int GetCount(Definitions definitions) {
            var total = 0;

            var controller = (PlayerController)player.controller;

            foreach(var index in definitions.movesListIndices) {
                if(index.characterType != player.Type)
                    continue;

                for(int i = 0; i < index.count; i++) {
                    var move = definitions.movesList[index.start + i];

                    if(category != MoveListCategory.All && !move.category.HasFlag(category))
                        continue;

                    if(controller.IsMoveUnlocked(move, player))
                        total += 1;
                }
            }

            return total;
        }

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color) {
            var language = drawContext.localSettings.language;
            title = drawContext.definitions.GetSingleStringUppercase(Symbols.MoveList, language);
            // Adds " - CATEGORY" to the title only when the category includes neither the All
            // flags nor is None. A category not listed in the switch leaves the suffix empty.
            if(!category.HasFlag(MoveListCategory.All) && category != MoveListCategory.None) {
                var tag = string.Empty;

                switch(category) {
                    case MoveListCategory.General:
                        tag = drawContext.definitions.GetSingleStringUppercase(Symbols.General, language);
                        break;
                    case MoveListCategory.InTheAir:
                        tag = drawContext.definitions.GetSingleStringUppercase(Symbols.InTheAir, language);
                        break;
                    case MoveListCategory.OnTheGround:
                        tag = drawContext.definitions.GetSingleStringUppercase(Symbols.OnTheGround, language);
                        break;
                    case MoveListCategory.Specials:
                        tag = drawContext.definitions.GetSingleStringUppercase(Symbols.Specials, language);
                        break;
                    case MoveListCategory.Grapples:
                        tag = drawContext.definitions.GetSingleStringUppercase(Symbols.Grapples, language);
                        break;
                    case MoveListCategory.ComboList:
                        tag = drawContext.definitions.GetSingleStringUppercase(Symbols.ComboList, language);
                        break;
                }
                title = string.Format("{0} - {1}", title, tag);
            }
            color = NESColors.ColumbiaBlue;
            return true;
        }

        /// <summary>
        /// Every row has a fixed 190x12 zone, 6 left of and 30 above its start position.
        /// </summary>
        public Rectangle? GetItemHitZone(Position start, int itemIndex) {
            return new Rectangle(start.X - 6, start.Y - 30, 190, 12);
        }
    
        /// <summary>
        /// Right and left cycle through categories and skip any category with no unlocked moves.
        /// Each step resets the parent's item, caret and page to 0.
        /// </summary>
        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex) {
            if(input.WentDown(PlayerButton.Right)) {
                audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
                NextMoveCategory();

                while(GetCount(context.Definitions) == 0) {
                    NextMoveCategory();
                }
            }

            if(input.WentDown(PlayerButton.Left)) {
                audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
                PreviousMoveCategory();

                while(GetCount(context.Definitions) == 0) {
                    PreviousMoveCategory();
                }
            }
        }

        /// <summary>
        /// Cycles backward: All, ComboList, Grapples, Specials, OnTheGround, InTheAir, General,
        /// then All again. A category outside this ring stays unchanged.
        /// </summary>
        void PreviousMoveCategory() {
            parent.itemIndex = 0;
            parent.caretIndex = 0;
            parent.pageStart = (0);
            switch(category) {
                case MoveListCategory.General:
                    category = MoveListCategory.All;
                    break;
                case MoveListCategory.InTheAir:
                    category = MoveListCategory.General;
                    break;
                case MoveListCategory.OnTheGround:
                    category = MoveListCategory.InTheAir;
                    break;
                case MoveListCategory.Specials:
                    category = MoveListCategory.OnTheGround;
                    break;
                case MoveListCategory.Grapples:
                    category = MoveListCategory.Specials;
                    break;
                case MoveListCategory.ComboList:
                    category = MoveListCategory.Grapples;
                    break;
                case MoveListCategory.All:
                    category = MoveListCategory.ComboList;
                    break;
            }
        }

        /// <summary>
        /// Cycles forward through the same ring, from All to General and on to ComboList before
        /// returning to All.
        /// </summary>
        void NextMoveCategory() {
            parent.itemIndex = 0;
            parent.caretIndex = 0;
            parent.pageStart = (0);
            switch(category) {
                case MoveListCategory.General:
                    category = MoveListCategory.InTheAir;
                    break;
                case MoveListCategory.InTheAir:
                    category = MoveListCategory.OnTheGround;
                    break;
                case MoveListCategory.OnTheGround:
                    category = MoveListCategory.Specials;
                    break;
                case MoveListCategory.Specials:
                    category = MoveListCategory.Grapples;
                    break;
                case MoveListCategory.Grapples:
                    category = MoveListCategory.ComboList;
                    break;
                case MoveListCategory.ComboList:
                    category = MoveListCategory.All;
                    break;
                case MoveListCategory.All:
                    category = MoveListCategory.General;
                    break;
            }
        }

        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) {
            VisitMove(context);
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) {
            VisitMove(context);
            return true;
        }

        /// <summary>
        /// Records the move at the parent's current itemIndex as visited. It does nothing when
        /// tracking is off.
        /// </summary>
        void VisitMove(IReadOnlyContext context) {
            if(visitedMoves != null)
                visitedMoves.Add((short)MenuIndexToMoveIndex(context.Definitions, parent.itemIndex));
        }
    }
}
