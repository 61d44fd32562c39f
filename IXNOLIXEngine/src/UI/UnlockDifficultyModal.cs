/*
 * Modal that asks whether to unlock a difficulty and draws its message above side-by-side confirm
 * and cancel labels. While it is shown, Update forwards the parent menu's player input to
 * parent.InputForOne each frame. Confirming sets unlockDifficulty on the game setup menu when one
 * is given. Both confirm and cancel hide the parent and mark the modal dismissed. The next Update
 * after the parent's transition ends then resets parent.playerIndex to -1.
 */
using System;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using Microsoft.Xna.Framework;
using Common;
using Pixel3D.Animations;
using Microsoft.Xna.Framework.Graphics;

namespace IXNOLIX.Engine.UI
{
    public class UnlockDifficultyModal : ModalMenu
    {
        readonly DrawableGameMenu parent;
        readonly GameSetupMenu gameSetupMenu;
        /// <summary>
        /// Set when either choice is taken, and cleared in Update once the parent has finished
        /// transitioning.
        /// </summary>
        public bool dismissed = false;

        public override string MessageTags { get { return Symbols.UnlockDifficulty; } }

        public UnlockDifficultyModal(DrawableGameMenu parent, GameSetupMenu gameSetupMenu, int width, int height)
            : base(width, height)
        {
            this.parent = parent;
            this.gameSetupMenu = gameSetupMenu;
        }

        public override Pixel3D.Position DrawItemAt(int itemIndex, ref Pixel3D.Position itemPosition, Pixel3D.Position offset, CustomDrawContext drawContext, bool blink)
        {
            Pixel3D.Position position = itemPosition;
            // The message is drawn once, with item 0, wrapped at 200 units and placed 5 units left
            // of and 15 units lower than the item.
            if (itemIndex == 0 && MessageTags != null)
            {
                string text = drawContext.definitions.GetSingleString(Symbols.UnlockDifficulty, drawContext.localSettings.language);
                LineWrapping.Wrap(text, drawContext.output, 200, drawContext.defaultFont, drawContext.working);

                Pixel3D.Position inversePosition = itemPosition;
                inversePosition.X -= 5;
                inversePosition.Y -= 15;
                drawContext.SpriteBatch.DrawString(drawContext.defaultFont, drawContext.output, inversePosition.ToDisplay, Color.White);
            }

            switch (itemIndex)
            {
                case 0:
                    {
                        TagSet tags = ConfirmTags;
                        Language language = drawContext.localSettings.language;
                        string text = drawContext.definitions.GetSingleStringUppercase(tags, language);

                        Pixel3D.Position start = itemPosition;

                        var size = drawContext.defaultFont.MeasureString(text);

                        // The Y is negated into drawing space; shifting the bounds 20 left here
                        // and 20 right for item 1 places the two labels side by side around the
                        // same centre.
                        Rectangle bounds = new Rectangle(start.X - 15, -start.Y - 5, Width, Height);
                        bounds.X -= 20;
                        bounds.Y += ((int)size.Y / 2 + 13);
                        var p = drawContext.DrawAlignedString(drawContext.defaultFont, text, bounds, CustomDrawContext.Alignment.Center, Color.White);

                        // The returned X is the point DrawAlignedString reports, less half the
                        // label width; Y is the item Y plus the reported Y plus 71, then lowered
                        // by 26 below.
                        int x = (int)p.X - (int)size.X / 2;
                        int y = position.Y + (int)p.Y + 71;

                        position = new Position(x, y, 0);
                    }
                    break;
                case 1:
                    {
                        TagSet tags = CancelTags;
                        Language language = drawContext.localSettings.language;
                        string text = drawContext.definitions.GetSingleStringUppercase(tags, language);

                        Pixel3D.Position start = new Position(itemPosition.X - 15, -itemPosition.Y - 5, 0);


                        var size = drawContext.defaultFont.MeasureString(text);

                        Rectangle bounds = new Rectangle(start.X, start.Y, Width, Height);
                        bounds.X += 20;
                        bounds.Y += ((int)size.Y / 2 + 13);
                        var p = drawContext.DrawAlignedString(drawContext.defaultFont, text, bounds, CustomDrawContext.Alignment.Center, Color.White);

                        int x = (int)p.X - (int)size.X / 2;
                        int y = position.Y + (int)p.Y + 71;

                        position = new Position(x, y, 0);
                    }
                    break;
                default:
                    // Only two items exist; any other index throws.
                    throw new ArgumentException();
            }

            position.Y -= 26;
            return position;
        }

        public override void Update(IReadOnlyContext context, Definitions definitions)
        {
            base.Update(context, definitions);
            UpdateContext updateContext = context as UpdateContext;

            // Input is forwarded only while the parent has a player (index above -1) and the
            // context is an UpdateContext.
            if (updateContext != null && parent != null && parent.playerIndex > -1)
            {
                PlayerInput playerInput = context.AllPlayerInputs[parent.playerIndex];
                parent.InputForOne(updateContext, updateContext.Definitions, updateContext, updateContext, playerInput, parent.playerIndex);
            }

            // Waiting for the parent's transition to end keeps playerIndex set until the hide
            // finishes, after which input stops being forwarded.
            if (dismissed && parent != null && !parent.IsTransitioning)
            {
                parent.playerIndex = -1;
                dismissed = false;
            }
        }
        public override TransitionDirection OnConfirm(IReadOnlyContext context)
        {
            if(gameSetupMenu != null)
            {
                // Only confirm sets this flag; cancel leaves it unchanged.
                gameSetupMenu.unlockDifficulty = true;
            }
            parent.Hide();
            dismissed = true;
            return base.OnConfirm(context);
        }
        public override TransitionDirection OnCancel(IReadOnlyContext localContext)
        {
            parent.Hide();
            dismissed = true;
            return base.OnConfirm(localContext);
        }
    }
}
