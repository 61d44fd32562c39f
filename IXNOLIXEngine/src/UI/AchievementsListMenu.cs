/*
 * Draws a paged, non-selectable list of achievements, three per page, inside a parent menu host
 * whose position and size it borrows. Each row looks up the achievement at its index in the
 * definitions. An achieved entry gets its own ribbon, title and description; a locked one gets a
 * grey ribbon and a hint. Moving off an entry records a visit for it through the achievement
 * tracker. The draw code colours an achieved entry's description by whether the store reports it
 * visited. Cancelling hands the shared GameMenu back to the pause menu of the player chosen
 * through SetCharacter, so SetCharacter must run before a cancel is handled.
 */
using Common;
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI.Helpers;

namespace IXNOLIX.Engine.UI
{
    public class AchievementsListMenu : IDrawableGameMenuHost, ISubMenu
    {
        /// <summary>
        /// Placeholder texts used when a localized string lookup returns null, so a missing entry
        /// is visible on screen rather than blank.
        /// </summary>
        private const string MissingHint = "<HINT!>";
        private const string MissingDescription = "<DESCRIPTION!>";
        private const string MissingTitle = "<TITLE!>";

        public bool IsActive { get { return true; } }
        public Position Position { get { return parentHost.Position; } }
        public int Width { get { return parentHost.Width; } }
        public int Height { get { return parentHost.Height; } }

        private readonly GameMenu parent;
        private readonly IDrawableGameMenuHost parentHost;

        /// <summary>
        /// Set by SetCharacter and read by ExitToParentMenu for its controller; it is null until
        /// SetCharacter runs.
        /// </summary>
        private Actors.Character player;

        public bool DeferLayout { get { return false; } }

        public int ItemsPerPage { get { return 3; } }

        public TransitionDirection? Transition
        {
            get { return null; }
        }
        public bool HasBackground { get { return false; } }

        public bool IsCircular { get { return false; } }

        public bool UseLeftRightSelection { get { return false; } }

        public bool UseLeftRightNavigation { get { return true; } }

        public bool UseDefaultPagingInput { get { return true; } }
        /// <summary>
        /// Tags for the grey ribbon drawn instead of an entry's own ribbon while its achievement is
        /// not achieved.
        /// </summary>
        private static readonly TagSet LockedTags = new TagSet(Symbols.HonoursGrey);

        public bool ShouldDrawCaret(int itemIndex)
        {
            return true;
        }

        /// <summary>
        /// Looks the player up including inactive ones, so a slot that is not currently active
        /// still resolves to a character.
        /// </summary>
        public void SetCharacter(byte playerIndex, IReadOnlyContext updateContext)
        {
            player = updateContext.GameState.GetPlayerIncludeInactive(playerIndex);
        }

        public AchievementsListMenu(GameMenu parent, IDrawableGameMenuHost parentHost)
        {
            this.parent = parent;
            this.parentHost = parentHost;
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {

        }

        /// <summary>
        /// Draws one achievement row and moves the shared ref position 30 units down the Y axis for
        /// the next row. Relative to itemPosition.Y, the ribbon is drawn at -46, the title at -18
        /// and the description at -31, with the text 13 to the right. The returned position is
        /// itemPosition shifted by (-6, -3): for example, (100, 200) gives (94, 197).
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            Language language = drawContext.localSettings.language;
            var pos2 = itemPosition;
            pos2.Y -= 16;

            AchievementInfo info = drawContext.definitions.achievementInfo[itemIndex];
            // Achieved decides the ribbon, the text source and the colours. Visited only changes
            // the description colour of an achieved entry.
            bool isVisible = drawContext.achievementStore.IsAchieved(info.achievementSymbol);
            bool haveVisited = drawContext.achievementStore.IsVisited(info.achievementSymbol);
            TagSet ribbonTags = info.ribbonTags;

            // Only the first frame of the ribbon animation is drawn, so ribbons do not animate
            // here.
            var ribbon = drawContext.definitions.pauseScreen[isVisible ? ribbonTags : LockedTags].Frames[0];

            var pos3 = pos2;
            pos3.Y -= 30;
            ribbon.Draw(drawContext, pos3, false);

            const int textToRojoX = 13;

            TagSet safeTags1 = new TagSet(info.achievementSymbol, Symbols.Title);
            // The colon is appended even to the missing-title placeholder.
            string title = string.Format("{0}:", drawContext.definitions.GetSingleString(safeTags1, language) ?? MissingTitle);

            string description;
            Color descriptionColor;
            Color titleColor;
            if (isVisible)
            {
                TagSet safeTags2 = new TagSet(info.achievementSymbol, Symbols.Description);
                description = drawContext.definitions.GetSingleString(safeTags2, language) ?? MissingDescription;
                // An achieved entry that the store does not report as visited is highlighted in
                // Jasmine; once visited it is drawn in White.
                descriptionColor = haveVisited ? NESColors.White : NESColors.Jasmine;
                titleColor = NESColors.Jasmine;
            }
            else
            {
                // Locked entries show their hint instead of the description, in grey with a silver
                // title.
                TagSet safeTags2 = new TagSet(info.achievementSymbol, Symbols.Hint);
                description = drawContext.definitions.GetSingleString(safeTags2, language) ?? MissingHint;
                descriptionColor = NESColors.Gray;
                titleColor = NESColors.Silver;
            }

            Position pos4 = pos2.OffsetX(textToRojoX).OffsetY(-2);
            this.DrawScrollingLine(parent, drawContext, itemPosition, pos4, itemIndex, title, titleColor, false, -18);
           pos4 = pos4.OffsetY(-13);
            this.DrawScrollingLine(parent, drawContext, itemPosition, pos4, itemIndex, description, descriptionColor, false, -18);

            // Advances the caller's cursor by one 30-unit slot, the same height as the rectangle
            // from GetItemHitZone.
            itemPosition.Y -= 30;
            pos2.X -= 6;
            pos2.Y += 13;

            return pos2;
        }

        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions,
                                 IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            return false;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions,
                                 IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // Returns false even though the parent menu has already been pointed back at the pause
            // menu.
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            // The cast throws if player is null or its controller is not a PlayerController.
            PlayerController controller = (PlayerController)player.controller;

            // Points the shared GameMenu at the pause menu owned by this player's controller and
            // resets its cursor to item 2 on the first page.
            parent.host = context.GameState.GetPauseMenuControlledBy(controller);
            parent.itemIndex = 2;
            parent.caretIndex = 2;
            parent.pageStart = 0;
            parent.ResetSelectedItemIndex();

            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound, null);
        }

        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            // A 176 by 30 rectangle starting 10 to the right of start and 47 above it, covering
            // the ribbon and text that DrawItemAt places for the row.
            return new Rectangle(start.X + 10, start.Y - 18 - 29, 176, 30);
        }

        public int GetCount(Definitions definitions)
        {
            return definitions.achievementInfo.Length;
        }

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            Language language = drawContext.localSettings.language;
            title = drawContext.definitions.GetSingleStringUppercase(Symbols.Honours, language);
            color = NESColors.ColumbiaBlue;
            return true;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc,
            PlayerInput input, int playerIndex)
        {
            
        }

        /// <summary>
        /// previousIndex is the entry being left, so the visit is recorded for the item just
        /// viewed, not the one moved to.
        /// </summary>
        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            VisitAchievement(context, previousIndex);
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            VisitAchievement(context, previousIndex);
            return true;
        }

        private static void VisitAchievement(IReadOnlyContext context, int itemIndex)
        {
            AchievementTracker tracker;
            // When the context has no achievement tracker, the visit is silently not recorded.
            if (!context.TryGetAchievementTracker(out tracker))
                return;

            AchievementInfo info = context.Definitions.achievementInfo[itemIndex];

            tracker.storage.Visit(info.achievementSymbol);
        }
    }
}
