/*
 * Single-item pop-up that shows a localized, word-wrapped tutorial message under a title, inside a
 * window centred on the camera view. Update counts frames. For the first 120 frames the OK label
 * is drawn in silver and selecting is refused, so a held button cannot close the pop-up at once.
 * Selecting after that sets exitCued, which switches Transition to PopAway to dismiss the menu.
 * TimeElapsed measures other delays against the same frame counter.
 */
using System;
using Pixel3D;
using IXNOLIX.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System.Dynamic;
using IXNOLIX.Engine.Actors;
using Pixel3D.Animations;
using Common;
using Microsoft.Xna.Framework.Input;

namespace IXNOLIX.Engine.UI
{
    public class PopUpMenu : IDrawableGameMenuHost
    {
        /// <summary>
        /// Number of Update calls, counted by frameCounter, before the pop-up can be closed.
        /// </summary>
        private const int PopUpMenuCooldownTicks = 2 * 60;

        public string tutorialSymbol;
        public readonly string titleSymbol;
        /// <summary>
        /// Set by SelectItemAt and read by Transition.
        /// </summary>
        public bool exitCued = false;
        public int frameCounter = 0;

        public virtual Position Position { get { return Position.Zero; } }
        public virtual int Width { get { return 0; } }
        public virtual int Height { get { return 0; } }
        public bool DeferLayout { get { return true; } }
        public bool HasBackground { get { return true; } }
        public TransitionDirection? Transition { get { return exitCued ? TransitionDirection.PopAway : TransitionDirection.None; } }

        public bool IsCircular { get { return false; } }
        public bool UseLeftRightSelection { get { return false; } }
        public bool UseLeftRightNavigation { get { return false; } }
        public bool UseDefaultPagingInput { get { return true; } }

        public bool ShouldDrawCaret(int itemIndex)
        {
            return true;
        }

        public int ItemsPerPage { get { return 1; } }
        public virtual int GetCount(Definitions definitions) { return 1; }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {
            frameCounter++;
        }

        public PopUpMenu(string tutorialSymbol, string titleSymbol = null)
        {
            this.tutorialSymbol = tutorialSymbol;
            // A null title symbol falls back to Symbols.Tutorial, so TryGetTitle always has a tag
            // to look up.
            this.titleSymbol = titleSymbol ?? Symbols.Tutorial;
        }

        public Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
        {
            Language language = drawContext.localSettings.language;

            string title;
            Color titleColor;
            bool hasTitle = TryGetTitle(drawContext, out title, out titleColor);

            string text = drawContext.definitions.GetSingleString(tutorialSymbol, language);

            // Wraps the text at 275 units into drawContext.output, which is then measured and
            // drawn.
            LineWrapping.Wrap(text, drawContext.output, 275, drawContext.defaultFont, drawContext.working);
            Vector2 textSize = drawContext.defaultFont.MeasureString(drawContext.output);
            Vector2 titleSize = drawContext.defaultFont.MeasureString(title);
            // Example: text 200 wide and 30 tall with a title 80 wide gives width max(199, 90) =
            // 199 and height 30 + 30 + 10 = 70.
            int width = Math.Max((int)textSize.X - 1, (int)titleSize.X + 10);
            int height = (int)(textSize.Y + 30) + 10;

            Rectangle worldZeroBounds = drawContext.Camera.WorldZeroBounds;
            // X is the centre of the world-zero bounds less 15, which is half of the 30 extra
            // units the window gets below; Y is the centre plus half the height.
            Position position = new Position(worldZeroBounds.X + worldZeroBounds.Width / 2 - 15, worldZeroBounds.Y + worldZeroBounds.Height / 2 + height / 2, 0);
            position.X -= width / 2;
            position.X += itemPosition.X - drawContext.defaultFont.LineSpacing;

            Pixel3D.Position originalPosition = position;

            // The window is 30 wider than the content, leaving 15 units of margin on each side,
            // which matches the text's X += 15 below.
            WindowDrawer.Draw(drawContext, originalPosition, width + 30, height, true);

            if (hasTitle)
            {
                // The Y coordinate is negated to move the position into the rectangle's drawing
                // space.
                Rectangle titleRectangle = new Rectangle(position.X + 5, -position.Y + 4, width + 10, drawContext.defaultFont.LineSpacing);
                drawContext.DrawAlignedString(drawContext.defaultFont, title, titleRectangle, CustomDrawContext.Alignment.Center, titleColor);
                position.Y -= 15;
            }

            Color textColor = Color.White;
            position.X += 15;
            drawContext.SpriteBatch.DrawString(drawContext.defaultFont, drawContext.output, position.ToDisplay, textColor);

            // Only item 0 gets the OK label, placed 3 units below the wrapped text.
            if (itemIndex == 0)
            {
                position.Y -= (int)textSize.Y + 3;
                string okText = drawContext.definitions.GetSingleStringUppercase(Symbols.OK, language);
                // Silver shows that SelectItemAt will still refuse the item.
                if (frameCounter < PopUpMenuCooldownTicks)
                    textColor = NESColors.Silver;
                drawContext.DrawString(drawContext.defaultFont, okText, position.ToDisplay, textColor);
            }

            // Lowered by ref, so the caller's next item starts 15 units lower.
            itemPosition.Y -= 15;

            return position;
        }

        /// <summary>
        /// -1 means the timer was never started, so it reports false. Example: a timer started at
        /// 30 with 60 ticks counts as elapsed from frameCounter 90 on.
        /// </summary>
        public bool TimeElapsed(int startedAtTick, int durationTicks)
        {
            if (startedAtTick == -1)
                return false;

            return frameCounter >= startedAtTick + durationTicks;
        }

        #region IGameMenuHost implementation

        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // Returning false during the cooldown keeps the menu open.
            if (frameCounter < PopUpMenuCooldownTicks)
                return false;
            // Close on select
            exitCued = true;
            return true;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            return false;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
        }

        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        #endregion

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            Language language = drawContext.localSettings.language;
            // Looks up the string tagged with both titleSymbol and Symbols.Title; this always
            // reports a title, so DrawItemAt always draws one.
            title = drawContext.definitions.GetSingleString(new TagSet(titleSymbol, Symbols.Title), language);
            color = NESColors.ColumbiaBlue;
            return true;
        }

        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }
    }
}
