/*
 * Runs a two-choice confirmation dialog: item 0 is the confirm choice and item 1 is the cancel
 * choice. Both are laid out side by side and chosen with left/right navigation. Subclasses change
 * the wording by overriding the tag properties and choose a transition by overriding OnConfirm and
 * OnCancel. SelectItemAt and ExitToParentMenu store the chosen transition in the protected
 * direction field, and the Transition property reports it to the host. TryGetTitle and DrawItemAt
 * turn the tag properties into localized strings when the dialog is drawn.
 */
using System;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine.UI {
    public abstract class ModalMenu : IDrawableGameMenuHost, ISubMenu {
        private readonly int width;
        private readonly int height;

        /// <summary>
        /// Holds the result of the most recent OnConfirm or OnCancel call. Until one of those runs,
        /// it keeps the enum's default value.
        /// </summary>
        protected TransitionDirection direction;

        public virtual int Width {
            get {
                return width;
            }
        }

        public virtual int Height {
            get {
                return height;
            }
        }

        /// <summary>
        /// Centers the dialog horizontally on the dialog's own width. With the default 150x50 size,
        /// this gives (-75, 137, 0).
        /// </summary>
        public virtual Position Position {
            get {
                return new Position(
                -(width / 2),
                112 + height / 2,
                0);
            }
        }

        /// <summary>
        /// Exactly two items per page and two items in total, matching the two cases DrawItemAt and
        /// SelectItemAt handle.
        /// </summary>
        public int ItemsPerPage {
            get {
                return 2;
            }
        }

        public int GetCount(Definitions definitions) {
            return 2;
        }

        public bool IsCircular {
            get {
                return true;
            }
        }

        public bool UseLeftRightNavigation {
            get {
                return true;
            }
        }

        public bool UseLeftRightSelection {
            get {
                return false;
            }
        }

        public bool UseDefaultPagingInput {
            get {
                return true;
            }
        }

        /// <summary>
        /// Never null here, because it always wraps the stored direction.
        /// </summary>
        public TransitionDirection? Transition {
            get {
                return direction;
            }
        }

        public bool HasBackground {
            get {
                return true;
            }
        }

        public bool ShouldDrawCaret(int itemIndex) {
            return true;
        }

        public bool DeferLayout {
            get {
                return false;
            }
        }

        public virtual string ConfirmTags {
            get {
                return Symbols.Yes;
            }
        }

        public virtual string CancelTags {
            get {
                return Symbols.No;
            }
        }

        public virtual string TitleTags {
            get {
                return Symbols.AreYouSure;
            }
        }

        /// <summary>
        /// A null value suppresses the message line above the confirm item in DrawItemAt.
        /// </summary>
        public virtual string MessageTags {
            get {
                return null;
            }
        }

        public virtual TransitionDirection OnConfirm(IReadOnlyContext context) {
            return TransitionDirection.RightToLeft;
        }

        public virtual TransitionDirection OnCancel(IReadOnlyContext localContext) {
            return TransitionDirection.LeftToRight;
        }

        public virtual string GetMessageText(Definitions definitions, Language language) {
            return definitions.GetSingleString(MessageTags, language);
        }

        /// <summary>
        /// The size is used both for centering in Position and as the bounds of every aligned
        /// string drawn in DrawItemAt.
        /// </summary>
        protected ModalMenu(int width = 150, int height = 50) {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Returns false with white only when TitleTags is null. Otherwise it returns the localized
        /// title in ColumbiaBlue.
        /// </summary>
        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color) {
            if(TitleTags == null) {
                title = null;
                color = NESColors.White;
                return false;
            }

            var language = drawContext.localSettings.language;
            title = drawContext.definitions.GetSingleString(TitleTags, language);
            color = NESColors.ColumbiaBlue;
            return true;
        }

        public virtual void Update(IReadOnlyContext context, Definitions definitions) {}

        /// <summary>
        /// Draws one choice inside a width x height box anchored 15 left and 5 up from the item
        /// position, using the negated Y. The confirm box is shifted 20 left and the cancel box 20
        /// right, so the two labels sit side by side. The returned Position is where the host
        /// places the caret for that item. It is derived from the vector DrawAlignedString returns,
        /// minus half the label width, then moved up by 15. itemPosition itself is left unchanged.
        /// </summary>
        public virtual Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink) {
            var pos = itemPosition;

            // The message shares item 0's draw call, so it is drawn once per frame and not once
            // per choice.
            if(itemIndex == 0 && MessageTags != null) {
                var p = itemPosition;
                var index = new Rectangle(p.X - 15, -p.Y - 5, width, height);

                var message = GetMessageText(drawContext.definitions, drawContext.localSettings.language);

                drawContext.DrawAlignedString(drawContext.defaultFont, message, index, CustomDrawContext.Alignment.Center, Color.White);
            }

            switch(itemIndex) {
                case 0: {
                        var confirm = drawContext.definitions.GetSingleStringUppercase(ConfirmTags, drawContext.localSettings.language);
                        var position = itemPosition;
                        var strSize = drawContext.defaultFont.MeasureString(confirm);
                        var index = new Rectangle(position.X - 15, -position.Y - 5, width, height);
                        index.X -= 20;
                        // Pushes the label below the message by half its own height plus 10. For a
                        // label 12 high, that is 16.
                        index.Y += (int)(strSize.Y) / 2 + 10;
                        var vector = drawContext.DrawAlignedString(drawContext.defaultFont, confirm, index, CustomDrawContext.Alignment.Center, Color.White);
                        var itemX = (int)vector.X - (int)strSize.X / 2;
                        // Uses the untouched item Y plus the drawn vector's Y and a fixed 71, so
                        // both labels produce caret rows on the same line.
                        var itemY = pos.Y + (int)vector.Y + 71;
                        pos = new Position(itemX, itemY, 0);
                    }
                    break;
                case 1: {
                        var cancel = drawContext.definitions.GetSingleStringUppercase(CancelTags, drawContext.localSettings.language);
                        var position = new Position(itemPosition.X - 15, -itemPosition.Y - 5, 0);
                        var strSize = drawContext.defaultFont.MeasureString(cancel);
                        var index = new Rectangle(position.X, position.Y, width, height);
                        index.X += 20;
                        index.Y += (int)(strSize.Y) / 2 + 10;
                        var vector = drawContext.DrawAlignedString(drawContext.defaultFont, cancel, index, CustomDrawContext.Alignment.Center, Color.White);
                        var itemX = (int)vector.X - (int)strSize.X / 2;
                        var itemY = pos.Y + (int)vector.Y + 71;
                        pos = new Position(itemX, itemY, 0);
                    }
                    break;
                // Any index other than 0 or 1 is rejected, because the dialog has only two items.
                default:
                    throw new ArgumentException();
            }
            pos.Y -= 15;
            return pos;
        }

        /// <summary>
        /// Only stores the chosen direction and reports the selection as handled. It plays no sound
        /// and does not close anything itself.
        /// </summary>
        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex) {
            switch(itemIndex) {
                case 0:
                    direction = OnConfirm(context);
                    return true;
                case 1:
                    direction = OnCancel(context);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Backing out always counts as cancelling, whichever item is highlighted.
        /// </summary>
        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex) {
            ExitToParentMenu(context, audioPlayer);
            return false;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex) {

        }

        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) {
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer) {
            return true;
        }

        public Rectangle? GetItemHitZone(Position start, int itemIndex) {
            return null;
        }

        public bool IsActive {
            get {
                return true;
            }
        }

        /// <summary>
        /// Routes through OnCancel, so a subclass's cancel transition also applies when backing
        /// out.
        /// </summary>
        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer) {
            direction = OnCancel(context);
            audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
        }
    }
}
