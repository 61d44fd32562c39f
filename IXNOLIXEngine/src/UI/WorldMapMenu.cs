/*
 * Shows a world map as a menu host for a player's pause menu. SetCharacter must run first: it
 * reads story progress to build the lists of visible objectives, hideouts and subways, selects the
 * first objective, and creates the caret and the optional helicopter animation. DrawItemAt draws
 * the whole map for item 0, looking up icon positions in Definitions through those lists and using
 * the blink flag to flash the selected objective and the player's head. OnPreviousItem and
 * OnNextItem cycle selectedObjectiveIndex with wraparound. Selecting or cancelling hands control
 * back to the pause menu with a cooldown and plays a negative cue.
 */
using System.Collections.Generic;
using Common;
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.UI
{
    public class WorldMapMenu : IDrawableGameMenuHost
    {
        #region Fields

        /// <summary>
        /// Each entry holds the objective's position in Definitions.mapObjectives and its resolved
        /// speaker name; the order of this list is the order selectedObjectiveIndex steps through.
        /// </summary>
        public readonly List<MapObjectiveInstance> mapObjectives = new List<MapObjectiveInstance>();
        /// <summary>
        /// Hold positions in Definitions.mapHideouts and Definitions.mapSubways of the entries
        /// visible at the last SetCharacter call; DrawItemAt reads each icon's map position through
        /// these indices.
        /// </summary>
        public readonly List<byte> mapHideouts = new List<byte>();
        public readonly List<byte> mapSubways = new List<byte>();

        /// <summary>
        /// Tag set for the highlighted objective icon, built once and reused on every draw.
        /// </summary>
        private static readonly TagSet SelectedObjectiveTags = new TagSet(
            Symbols.Objective,
            Symbols.Selected
        );

        private AnimationPlayer helicopterPlayer;

        private AnimationPlayer caret;

        private Actors.Character player;

        /// <summary>
        /// This is a position within mapObjectives, not a Definitions index. It is -1 when no
        /// objective was visible; otherwise OnPreviousItem and OnNextItem keep it in 0..Count-1.
        /// </summary>
        public int selectedObjectiveIndex = -1;

        /// <summary>
        /// Copy of the game state's current level behaviour, used when drawing to find the active
        /// district backdrop and the player's marker position.
        /// </summary>
        private LevelBehaviour currentLevelBehaviour;

        /// <summary>
        /// Set when story Act is above 0; in Act 0 the district labels are not drawn.
        /// </summary>
        private bool showDistrictNames;
        #endregion Fields

        #region IGameMenuHost implementation
        public bool IsActive => true;

        public virtual Position Position => new Position(-180, 228);

        public virtual int Width => 360;

        public virtual int Height => 224;

        public bool DeferLayout => false;

        /// <summary>
        /// Every visible objective counts as an item, but DrawItemAt draws the whole map only for
        /// item 0.
        /// </summary>
        public int ItemsPerPage => mapObjectives.Count;

        public int GetCount(Definitions definitions)
        {
            return mapObjectives.Count;
        }

        public TransitionDirection? Transition => null;

        public bool HasBackground => false;

        public bool IsCircular => true;

        public bool UseLeftRightSelection => false;

        public bool UseLeftRightNavigation => true;

        public bool UseDefaultPagingInput => false;

        /// <summary>
        /// Returns false for every item, so the menu's usual caret is not drawn; DrawItemAt draws
        /// its own pair of caret arrows instead.
        /// </summary>
        public bool ShouldDrawCaret(int itemIndex)
        {
            return false;
        }

        /// <summary>
        /// Rebuilds all per-player map state from the current story progress. It must run before
        /// Update or DrawItemAt, because those read the player, caret, lists and level behaviour
        /// set here. Each list is cleared first, so calling it again replaces the earlier results.
        /// </summary>
        public void SetCharacter(byte playerIndex, IReadOnlyContext updateContext)
        {
            this.player = updateContext.GameState.GetPlayerIncludeInactive(playerIndex);
            this.caret = new AnimationPlayer(updateContext.Definitions.hud[new TagSet(Symbols.Caret)]);
            this.showDistrictNames = updateContext.GameState.storyProgress.Act > 0;

            this.mapObjectives.Clear();
            // Objectives with the same dialogueTags text are shown only once, and the first
            // visible entry in Definitions order wins. Example: if visible entries A and B have
            // equal tags and C has different tags, the list becomes A, C.
            var alreadyAddedToList = new List<string>();

            foreach (var mapObjectiveData in updateContext.Definitions.mapObjectives)
                if (mapObjectiveData.isVisibleFunc(updateContext.GameState.storyProgress))
                    if (!alreadyAddedToList.Contains(mapObjectiveData.dialogueTags.ToString()))
                    {
                        var mapObjectiveInstance = new MapObjectiveInstance
                        {
                            index = (byte)updateContext.Definitions.mapObjectives.IndexOf(mapObjectiveData),
                            speakerName = updateContext.Definitions.GetRuntimeSpeakerName(updateContext, mapObjectiveData.dialogueSpeaker),
                        };

                        this.mapObjectives.Add(mapObjectiveInstance);
                        alreadyAddedToList.Add(mapObjectiveData.dialogueTags.ToString());
                    }

            this.mapHideouts.Clear();
            foreach (var mapHideout in updateContext.Definitions.mapHideouts)
                if (mapHideout.isVisibleFunc(updateContext.GameState.storyProgress))
                    this.mapHideouts.Add((byte)updateContext.Definitions.mapHideouts.IndexOf(mapHideout));

            this.mapSubways.Clear();
            foreach (var mapSubway in updateContext.Definitions.mapSubways)
                if (mapSubway.isVisibleFunc(updateContext.GameState.storyProgress))
                    this.mapSubways.Add((byte)updateContext.Definitions.mapSubways.IndexOf(mapSubway));

            // Starts on the first objective, or uses -1 when none is visible.
            this.selectedObjectiveIndex = this.mapObjectives.Count == 0 ? -1 : 0;

            this.currentLevelBehaviour = updateContext.GameState.currentLevelBehaviour;

            // The helicopter animation is created only in Act 2 while the backer quest is active.
            // Otherwise this method does not assign it, and Update and DrawItemAt tick and draw it
            // only when its animation is set.
            if (updateContext.GameState.storyProgress.Act == 2 && updateContext.GameState.storyProgress.BackerQuestIsActive)
            {
                this.helicopterPlayer = new AnimationPlayer(updateContext.Definitions.worldMapScreen[Symbols.Helicopter]);
            }
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            if (this.helicopterPlayer.animation != null)
                this.helicopterPlayer.Tick();
        }

        /// <summary>
        /// Draws the full map when itemIndex is 0 and nothing for other items. In every case it
        /// returns a point 19 less in Y than the incoming position and lowers itemPosition.Y by 15.
        /// Example: an incoming Y of 100 returns Y 81 and leaves itemPosition.Y at 85.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            var language = drawContext.localSettings.language;
            var startPosition = itemPosition;
            startPosition.Y -= 19; // Center for caret. (Assumes ItemsPerPage is 1.)

            var lineColor = Color.White;

            // Draw order sets the layering: district backdrop, city map, legend, district names,
            // subway, hideout and objective icons, caret arrows, player head, then helicopter,
            // each drawn over the earlier ones.
            if (itemIndex == 0)
            {
                // Need this for DW chopper rides.
                var districtSymbol = Definitions.GetActiveDistrictSymbol(this.currentLevelBehaviour);
                // GetActiveDistrictSymbol can return null; then the city map is the only backdrop.
                if (districtSymbol != null)
                    drawContext.definitions.worldMapScreen[districtSymbol].Frames[0].Draw((DrawContext)drawContext, Position.Zero, false);

                // Just call bg map BG with CITY MAP symbol.
                drawContext.definitions.worldMapScreen[new TagSet(Symbols.City)].Frames[0].Draw((DrawContext)drawContext, Position.Zero, false);

                // Legend: objective, hideout and subway, each next to its little map icon
                // Display objective
                drawContext.definitions.worldMapScreen[Symbols.Objective].Frames[0].Draw((DrawContext)drawContext, new Position(76, 53), false);

                // Each legend label sits 7 to the right of its icon and 12 greater in Y. Example:
                // the objective icon is at (76, 53) and its text at (83, 65).
                var mapDescriptionString = drawContext.definitions.GetSingleString(Symbols.Objective, language);
                ((DrawContext)drawContext).DrawString(
                    drawContext.defaultFont,
                    mapDescriptionString,
                    new Position(83, 65).ToDisplay,
                    lineColor,
                    Vector2.Zero,
                    1f
                );

                // Display hideout
                drawContext.definitions.worldMapScreen[Symbols.Hideout].Frames[0].Draw((DrawContext)drawContext, new Position(76, 42), false);

                mapDescriptionString = drawContext.definitions.GetSingleString(Symbols.Hideout, language);
                ((DrawContext)drawContext).DrawString(
                    drawContext.defaultFont,
                    mapDescriptionString,
                    new Position(83, 54).ToDisplay,
                    lineColor,
                    Vector2.Zero,
                    1f
                );

                // Display subway
                drawContext.definitions.worldMapScreen[Symbols.Subway].Frames[0].Draw((DrawContext)drawContext, new Position(76, 32), false);

                mapDescriptionString = drawContext.definitions.GetSingleString(Symbols.Subway, language);
                ((DrawContext)drawContext).DrawString(
                    drawContext.defaultFont,
                    mapDescriptionString,
                    new Position(83, 44).ToDisplay,
                    lineColor,
                    Vector2.Zero,
                    1f
                );

                // District names
                if (this.showDistrictNames)
                {
                    // Passed to DrawAlignedString for every label. Each call gives the label's
                    // left edge and Y on the map, and the width the name is centred in.
                    var drawDebug = false;
                    DrawDistrict(drawContext, new Position(9, 98), 55, Definitions.FlatironsDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(-40, 130), 65, Definitions.RollingwoodDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(40, 145), 50, Definitions.LittleTokyoDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(-110, 185), 50, Definitions.OceanHeightsDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(-162, 75), 50, Definitions.RCHSDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(105, 137), 50, Definitions.OldRCHSDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(-113, 102), 50, Definitions.ForestDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(27, 165), 50, Definitions.MervilleDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(-105, 75), 50, Definitions.SticksvilleDistrictSymbol, language, lineColor, drawDebug);
                    DrawDistrict(drawContext, new Position(99, 103), 50, Definitions.OakHillDistrictSymbol, language, lineColor, drawDebug);
                }

                // Subways
                foreach (var mapSubwayIndex in mapSubways)
                    drawContext.definitions.worldMapScreen[Symbols.Subway].Frames[0].Draw((DrawContext)drawContext, drawContext.definitions.mapSubways[mapSubwayIndex].position, false);

                // Hideouts
                foreach (var mapHideoutIndex in mapHideouts)
                    drawContext.definitions.worldMapScreen[Symbols.Hideout].Frames[0].Draw((DrawContext)drawContext, drawContext.definitions.mapHideouts[mapHideoutIndex].position, false);

                // Objectives
                foreach (var mapObjectiveInstance in this.mapObjectives)
                {
                    // Each objective is drawn from its Definitions entry. The selected one is
                    // matched by Definitions index, taken from the list entry at
                    // selectedObjectiveIndex.
                    var mapObjectiveData = drawContext.definitions.mapObjectives[mapObjectiveInstance.index];
                    var isSelected = mapObjectiveInstance.index == this.mapObjectives[selectedObjectiveIndex].index;
                    // Objectives without a pipHead use the shared objective icon, or the
                    // SelectedObjectiveTags icon when selected. Entries with a pipHead draw that
                    // head 4 lower in Y. In both cases the selected objective is drawn only on
                    // blink frames, so it flashes while the others stay visible.
                    if (mapObjectiveData.pipHead == null)
                    {
                        if (!isSelected || blink)
                        {
                            if (isSelected)
                                drawContext.definitions.worldMapScreen[SelectedObjectiveTags].Frames[0]
                                    .Draw((DrawContext)drawContext, mapObjectiveData.position, mapObjectiveData.flipX);
                            else
                                drawContext.definitions.worldMapScreen[Symbols.Objective].Frames[0]
                                    .Draw((DrawContext)drawContext, mapObjectiveData.position, mapObjectiveData.flipX);
                        }
                    }
                    else if (blink || !isSelected)
                    {
                        var p = mapObjectiveData.position;
                        p.Y -= 4;
                        mapObjectiveData.pipHead[Symbols.Head].Frames[0]
                            .Draw((DrawContext)drawContext, p, mapObjectiveData.flipX);
                    }
                }

                // Caret arrows appear only when there is more than one objective to cycle through.
                // The same frame is drawn twice, the second time mirrored, at X+5 and X+3 and at
                // Y+42 from the bottom bar's display bounds.
                if (this.mapObjectives.Count > 1)
                {
                    this.caret
                        .CurrentFrame
                        .Draw(
                            (DrawContext)drawContext,
                            new Position(
                                drawContext.Camera.BottomBarDisplayBounds.X + 5,
                                drawContext.Camera.BottomBarDisplayBounds.Y + 42
                            ),
                            false
                        );
                    this.caret
                        .CurrentFrame
                        .Draw(
                            (DrawContext)drawContext,
                            new Position(
                                drawContext.Camera.BottomBarDisplayBounds.X + 3,
                                drawContext.Camera.BottomBarDisplayBounds.Y + 42
                            ),
                            true
                        );
                }

                // Draw player on map
                var position = drawContext.definitions.GetActivePosition(this.currentLevelBehaviour);
                // The player's head is drawn only on blink frames and only where GetActivePosition
                // finds a position for the current level behaviour, offset 4 lower in Y like the
                // pip heads.
                if (position.HasValue)
                    if (blink)
                    {
                        this.player.animationSet[Symbols.Head].Frames[0]
                            .Draw(
                                (DrawContext)drawContext,
                                position.Value - new Position(0, 4),
                                false
                            );
                    }

                if (this.helicopterPlayer.animation != null)
                    this.helicopterPlayer
                        .CurrentFrame
                        .Draw((DrawContext)drawContext, Position.Zero, false);
            }

            itemPosition.Y -= 15;

            return startPosition;
        }

        // Draw district names
        private static void DrawDistrict(CustomDrawContext dc, Position position, int width, string symbol, Language language, Color lineColor, bool drawDebug)
        {
            // Builds a box one font line tall and width wide, with its left edge at position.X and
            // its Y negated, then centres the localized district name in it. Example: position (9,
            // 98) with width 55 gives Rectangle(9, -98, 55, LineSpacing).
            var districtString = dc.definitions.GetSingleString(symbol, language);
            var rect = new Rectangle(position.X, -position.Y, width, dc.defaultFont.LineSpacing);

            dc.DrawAlignedString(
                dc.defaultFont,
                districtString,
                rect,
                CustomDrawContext.Alignment.Center,
                lineColor,
                drawDebug,
                1f
            );
        }

        /// <summary>
        /// Selecting and cancelling behave the same way: both leave the map for the pause menu and
        /// return false.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            // The pause menu changes only when SetCharacter has set a player and the context is an
            // UpdateContext. With any other context, only the negative cue plays.
            if (this.player != null && context is UpdateContext)
            {
                // Casts the player's controller to PlayerController to find the pause menu that
                // player controls.
                var playerController = (PlayerController)this.player.controller;
                var pauseMenu = context.GameState.GetPauseMenuControlledBy(playerController);

                // Add wait period before opening pause menu again.
                pauseMenu.coolDownTicks = 40;

                // Makes the pause menu host its own menu again and resets the item, caret and
                // selected indices, so it reopens on its first entry.
                pauseMenu.gameMenu.host = pauseMenu;
                pauseMenu.gameMenu.itemIndex = 0;
                pauseMenu.gameMenu.caretIndex = 0;
                pauseMenu.gameMenu.ResetSelectedItemIndex();
            }

            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, null);
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
        }

        /// <summary>
        /// Steps back with wraparound. Example: with 3 objectives, index 0 drops to -1 and is set
        /// to 2. Always returns true.
        /// </summary>
        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            this.selectedObjectiveIndex--;
            if (this.selectedObjectiveIndex < 0)
                this.selectedObjectiveIndex = this.mapObjectives.Count - 1;

            return true;
        }

        /// <summary>
        /// Steps forward with wraparound. Example: with 3 objectives, index 2 rises to 3 and is set
        /// back to 0. Always returns true.
        /// </summary>
        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            this.selectedObjectiveIndex++;
            if (this.selectedObjectiveIndex > this.mapObjectives.Count - 1)
                this.selectedObjectiveIndex = 0;

            return true;
        }

        /// <summary>
        /// Always supplies a title: the localized world map title in uppercase, coloured
        /// ColumbiaBlue.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            var language = drawContext.localSettings.language;

            title = drawContext.definitions.GetSingleStringUppercase(Symbols.WorldMapTitle, language);
            color = NESColors.ColumbiaBlue;

            return true;
        }

        /// <summary>
        /// Returns null for every item, so no item has a hit zone.
        /// </summary>
        public System.Nullable<Rectangle> GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }
        #endregion IGameMenuHost implementation
    }
}
