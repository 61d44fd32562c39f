// Stand-in for the Pixel3D engine's debug drawing helpers on SpriteBatch and Data2D.

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;

namespace Pixel3D
{
    public static class SpriteBatchExtensions
    {
        static Texture2D whitePixel;

        static Texture2D WhitePixel(GraphicsDevice device)
        {
            if (whitePixel == null || whitePixel.IsDisposed || whitePixel.GraphicsDevice != device)
            {
                whitePixel = new Texture2D(device, 1, 1);
                whitePixel.SetData(new[] { Color.White });
            }
            return whitePixel;
        }

        static void DrawDisplayLine(SpriteBatch sb, Vector2 from, Vector2 to, Color color, float thickness)
        {
            Vector2 delta = to - from;
            sb.Draw(WhitePixel(sb.GraphicsDevice), from, null, color, (float)Math.Atan2(delta.Y, delta.X), new Vector2(0f, 0.5f), new Vector2(delta.Length(), thickness), SpriteEffects.None, 0f);
        }

        /// <summary>A line in display space (the batch's) from one world position to another, with a head headSize long at the far end.</summary>
        public static void DrawDebugArrow(this SpriteBatch sb, Position from, Position to, Color color, float headSize)
        {
            Vector2 start = from.ToDisplay;
            Vector2 end = to.ToDisplay;
            DrawDisplayLine(sb, start, end, color, 1f);
            if (start == end)
            {
                return;
            }
            Vector2 back = Vector2.Normalize(start - end) * headSize;
            DrawDisplayLine(sb, end, end + Vector2.Transform(back, Matrix.CreateRotationZ(0.5f)), color, 1f);
            DrawDisplayLine(sb, end, end + Vector2.Transform(back, Matrix.CreateRotationZ(-0.5f)), color, 1f);
        }

        public static void DrawWorld(this SpriteBatch sb, Sprite sprite, Position position, Color color, bool flipX)
        {
            if (sprite.texture == null)
            {
                return;
            }
            sb.Draw(sprite.texture, position.ToDisplay, sprite.sourceRectangle, color, 0f, sprite.DrawOrigin, 1f, flipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
        }

        /// <summary>A one-pixel outline just inside a world-zero rectangle, drawn in a batch without a view matrix: the camera (the game's) gives its ViewMatrix.</summary>
        public static void DrawDebugWorldRectangleInset(this SpriteBatch sb, dynamic camera, Rectangle worldRectangle, Color color)
        {
            Rectangle display = worldRectangle.FlipYNonIndexable();
            Matrix view = camera.ViewMatrix;
            Vector2 topLeft = Vector2.Transform(new Vector2(display.Left, display.Top), view);
            Vector2 bottomRight = Vector2.Transform(new Vector2(display.Right, display.Bottom), view);
            Rectangle screen = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(bottomRight.X - topLeft.X), (int)(bottomRight.Y - topLeft.Y));
            Texture2D pixel = WhitePixel(sb.GraphicsDevice);
            sb.Draw(pixel, new Rectangle(screen.X, screen.Y, screen.Width, 1), color);
            sb.Draw(pixel, new Rectangle(screen.X, screen.Bottom - 1, screen.Width, 1), color);
            sb.Draw(pixel, new Rectangle(screen.X, screen.Y, 1, screen.Height), color);
            sb.Draw(pixel, new Rectangle(screen.Right - 1, screen.Y, 1, screen.Height), color);
        }

        /// <summary>A filled world-zero rectangle, in a batch that already draws through the camera.</summary>
        public static void DrawDebugWorldRectangleSolid(this SpriteBatch sb, object camera, Rectangle worldRectangle, Color color)
        {
            sb.Draw(WhitePixel(sb.GraphicsDevice), worldRectangle.FlipYNonIndexable(), color);
        }

        /// <summary>A sprite of world data (Y up), to be drawn with DrawWorld at Position.Zero.</summary>
        public static Sprite MakeSpriteFromWorld(this Data2D<Color> data, GraphicsDevice device)
        {
            Color[] pixels = new Color[data.Width * data.Height];
            for (int y = data.StartY; y < data.EndY; y++)
            {
                for (int x = data.StartX; x < data.EndX; x++)
                {
                    pixels[(data.EndY - 1 - y) * data.Width + (x - data.StartX)] = data[x, y];
                }
            }
            Texture2D texture = new Texture2D(device, data.Width, data.Height);
            texture.SetData(pixels);
            return new Sprite(texture) { origin = new Point(-data.StartX, data.EndY - 1) };
        }
    }
}
