/*
 * Abstract two-choice menu host that draws an affirmative and a negative label side by side, with
 * the label text supplied by subclasses as tag sets. Layout and navigation settings are fixed: two
 * items per page, no wrap-around, and left/right moves between the choices. Select and cancel both
 * do nothing and return false unless a subclass overrides them.
 */
using Pixel3D;
using Microsoft.Xna.Framework;
using Common;
using Pixel3D.Animations;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using Microsoft.Xna.Framework.Graphics;

namespace IXNOLIX.Engine.UI
{
    public abstract class ConfirmMenu : IDrawableGameMenuHost
    {
        readonly Position position;
        protected abstract TagSet AffirmativeTags { get; }
        protected abstract TagSet NegativeTags { get; }

        public virtual Position Position { get { return position; } }
        /// <summary>
        /// The two items are drawn 15 and 85 units in from the left edge, so both fit inside this
        /// width.
        /// </summary>
        public virtual int Width { get { return 145; } }
        public virtual int Height { get { return 40; } }
        public bool DeferLayout { get { return false; } }
        public bool HasBackground { get { return false; } }
        public TransitionDirection? Transition { get { return null; } }

        public bool ShouldDrawCaret(int itemIndex)
        {
            return true;
        }

        public int ItemsPerPage { get { return 2; } }
        public bool IsCircular { get { return false; } }
        public bool UseLeftRightSelection { get { return false; } }
        /// <summary>
        /// True here because left/right selection is off, which lets the two side-by-side choices
        /// be reached with left and right.
        /// </summary>
        public bool UseLeftRightNavigation { get { return !UseLeftRightSelection; } }
        public bool UseDefaultPagingInput { get { return true; } }

        protected ConfirmMenu(Position position)
        {
            this.position = position;
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {}


        /// <summary>
        /// Works on a copy of itemPosition, so the caller's position is left unchanged and both
        /// items share the same row. Indices other than 0 and 1 draw nothing but still return the
        /// lowered position.
        /// </summary>
        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            Position position = itemPosition;

            switch (itemIndex)
            {
                case 0:
                    position.X += 15;
                    // The label text is looked up from the subclass tags in the player's current
                    // language.
                    drawContext.DrawString(drawContext.defaultFont, drawContext.definitions.GetSingleString(AffirmativeTags, drawContext.localSettings.language), position.ToDisplay, Color.White);
                    break;
                case 1:
                    position.X += 85;
                    drawContext.DrawString(drawContext.defaultFont, drawContext.definitions.GetSingleString(NegativeTags, drawContext.localSettings.language), position.ToDisplay, Color.White);
                    break;
            }

            // The returned position is 15 units lower on Y than the item position.
            position.Y -= 15;
            return position;
        }

        /// <summary>
        /// Returns false here; subclasses override this to act on a choice.
        /// </summary>
        public virtual bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            return false;
        }

        public virtual bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            return false;
        }

        public int GetCount(Definitions definitions)
        {
            return 2;
        }

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            title = null;
            color = default(Color);
            return false;
        }

        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {}


        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }
    }
}
