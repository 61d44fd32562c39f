/*
 * Draws a framed window in world space for HUD use. A stretched pixel fills the background, then
 * eight pieces from the hud animation set form the border. Straight edges are single sprites
 * stretched to the window's size, and the corners are drawn last, over the edge ends. The border
 * only appears if all eight sprites resolve; the background draws either way. Y points up, so the
 * window runs from position.Y down to position.Y - height.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    public static class WindowDrawer
    {
        /// <summary>
        /// Used to draw a window.
        /// </summary>
        private static readonly Color DefaultBackground = Common.NESColors.MidnightGreen;
        /// <summary>
        /// Each tag picks the first frame's first layer of a hud animation, one for each corner and
        /// each edge.
        /// </summary>
        public static readonly TagSet
            TopLeft = new TagSet(new[] { "window", "tl" }),
            BottomLeft = new TagSet(new[] { "window", "bl" }),
            BottomRight = new TagSet(new[] { "window", "br" }),
            TopRight = new TagSet(new[] { "window", "tr" }),
            Top = new TagSet(new[] { "window", "t" }),
            Bottom = new TagSet(new[] { "window", "b" }),
            Left = new TagSet(new[] { "window", "l" }),
            Right = new TagSet(new[] { "window", "r" });
        /// <summary>
        /// A null backColor falls back to DefaultBackground. Width and height should be at least 10
        /// so the edge stretch factors stay positive. For example, at (10, 100) with width 40 and
        /// height 30, the background starts at (13, 98) stretched 35 by 25. The top edge starts at
        /// x 15, stretched by 30, and the left edge starts at y 95, stretched by 20. The right edge
        /// sits at x 47 and the bottom edge at y 74. The corners sit at (10,95), (45,95), (10,71)
        /// and (45,71).
        /// </summary>
        public static void Draw(CustomDrawContext drawContext, Position position, int width, int height, bool drawBackground = true, Color? backColor = null)
        {
            backColor = backColor ?? DefaultBackground;
            int x = position.X;
            int y = position.Y;
            int z = position.Z;
            if (drawBackground)
            {
                // The background is one pixel scaled by width - 5 and height - 5, inset from the
                // frame's top-left.
                drawContext.DrawPixel(
                new Position(x + 5 - 2, y - 2, z).ToDisplay,
                backColor.Value,
                0f,
                Vector2.Zero,
                new Vector2(width  - 5, height - 5),
                Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
                0);
            }
            //Draw the border.
            AnimationSet hud = drawContext.definitions.hud;
            // If any of the eight sprites can't be resolved, the nested checks skip the whole
            // border.
            if (hud[TopLeft].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderTopLeft))
            {
                if (hud[BottomLeft].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderBottomLeft))
                {
                    if (hud[BottomRight].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderBottomRight))
                    {
                        if (hud[TopRight].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderTopRight))
                        {
                            if (hud[Top].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderTop))
                            {
                                if (hud[Bottom].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderBottom))
                                {
                                    if (hud[Left].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderLeft))
                                    {
                                        if (hud[Right].Frames[0].layers[0].spriteRef.ResolveBestEffort(out Sprite borderRight))
                                        {
                                            // Edges are stretched by width - 10 and height - 10,
                                            // leaving room for the corners at each end.
                                            Vector2 sideBorderScale = new Vector2(1f, height - 10);
                                            Vector2 topBorderScale = new Vector2(width - 10, 1f);
                                            drawContext.SpriteBatch.Draw(
                                                borderLeft.texture,
                                                new Position(x, y - 5, z).ToDisplay,
                                                borderLeft.sourceRectangle,
                                                Color.White,
                                                0f,
                                                Vector2.Zero,
                                                sideBorderScale,
                                                Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
                                                0);
                                            drawContext.SpriteBatch.Draw(
                                                borderTop.texture,
                                                new Position(x + 5, y, z).ToDisplay,
                                                borderTop.sourceRectangle,
                                                Color.White,
                                                0f,
                                                Vector2.Zero,
                                                topBorderScale,
                                                Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
                                                0);
                                            drawContext.SpriteBatch.Draw(
                                                borderRight.texture,
                                                new Position(x + width - 5 + 2, y - 5, z).ToDisplay,
                                                borderRight.sourceRectangle,
                                                Color.White,
                                                0f,
                                                Vector2.Zero,
                                                sideBorderScale,
                                                Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
                                                0);
                                            // The bottom edge sits at y - height + 4, one unit
                                            // lower than the y - height + 5 that matches the top
                                            // edge's inset.
                                            drawContext.SpriteBatch.Draw(
                                                borderBottom.texture,
                                                new Position(x + 5, y - height + 5 - 1, z).ToDisplay,
                                                borderBottom.sourceRectangle,
                                                Color.White,
                                                0f,
                                                Vector2.Zero,
                                                topBorderScale,
                                                Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
                                                0);
                                            // Corners go through DrawWorld with world positions,
                                            // while the edges convert with ToDisplay and go
                                            // through the SpriteBatch.
                                            drawContext.DrawWorld(
                                                borderTopLeft,
                                                new Position(x, y - 5, z),
                                                Color.White,
                                                false);
                                            drawContext.DrawWorld(
                                                borderTopRight,
                                                new Position(x + width - 5, y - 5, z),
                                                Color.White,
                                                false);
                                            drawContext.DrawWorld(
                                                borderBottomLeft,
                                                new Position((x), 1 + y - height, z),
                                                Color.White,
                                                false);
                                            drawContext.DrawWorld(
                                                borderBottomRight,
                                                new Position((x + width - 5), 1 + y - height, z),
                                                Color.White,
                                                false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
