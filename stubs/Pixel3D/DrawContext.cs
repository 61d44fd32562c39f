// Stand-in for the Pixel3D engine's DrawContext: wraps the SpriteBatch that the game draws through. No art is shipped, so animation frames draw as blank placeholders.

using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pixel3D.Animations
{
    /// <summary>
    /// Keeps the SpriteBatch, effects, fonts and white pixel it is given, and sends every drawing
    /// call through sb. Begin stores the camera and the shadow caster list, then starts the batch
    /// with deferred sorting, alpha blending, point sampling, the sprite effect and the camera's
    /// ViewMatrix, which is read dynamically. Drawing calls belong between Begin and End.
    /// Rectangles, outlines, pixels and placeholders are all the white pixel texture drawn with a
    /// colour and stretched. DrawPlaceholder draws a single pixel at the position's display
    /// coordinates. DrawFilledScreen draws a rectangle from minus the viewport size to plus it. In
    /// this stub the scroll-box, fade and doctor-effect calls do nothing, except that
    /// BeginScrollBox can draw a green outline.
    /// </summary>
    public class DrawContext
    {
        public readonly SpriteBatch sb;
        public readonly Effect spriteEffect;
        public readonly Effect shadowMaskEffect;
        public readonly object fadeEffect;
        public readonly Effect doctorEffect;
        public readonly SpriteFont standardFont;
        public readonly SpriteFont thinFontJP;
        public readonly Texture2D whitePixel;

        /// <summary>Text buffers for line wrapping: the wrapped result and scratch space.</summary>
        public readonly StringBuilder output = new StringBuilder();
        public readonly StringBuilder working = new StringBuilder();

        /// <summary>The game's camera, as given to Begin; the engine does not know its type.</summary>
        public dynamic Camera { get; private set; }

        public ShadowCasterList shadowCasterList;

        public DrawContext(SpriteBatch spriteBatch, Effect spriteEffect, Effect shadowMaskEffect, object fadeEffect, Effect doctorEffect, SpriteFont standardFont, SpriteFont thinFontJP, Texture2D whitePixel)
        {
            sb = spriteBatch;
            this.spriteEffect = spriteEffect;
            this.shadowMaskEffect = shadowMaskEffect;
            this.fadeEffect = fadeEffect;
            this.doctorEffect = doctorEffect;
            this.standardFont = standardFont;
            this.thinFontJP = thinFontJP;
            this.whitePixel = whitePixel;
        }

        public SpriteBatch SpriteBatch
        {
            get { return sb; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return sb.GraphicsDevice; }
        }

        /// <summary>Draws through the camera's ViewMatrix (display coordinates to the viewport).</summary>
        public void Begin(object camera, ShadowCasterList shadowCasterList = null)
        {
            Camera = camera;
            this.shadowCasterList = shadowCasterList;
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, spriteEffect, (Matrix)Camera.ViewMatrix);
        }

        public void End()
        {
            sb.End();
        }

        /// <summary>What an animation frame draws in place of its art: one pixel at its origin.</summary>
        public void DrawPlaceholder(Position position, Color color)
        {
            DrawWorldPixel(position, color, Vector2.Zero, false, Vector2.One);
        }

        public void DrawWorld(Sprite sprite, Position position, Color color, bool flipX = false)
        {
            sb.DrawWorld(sprite, position, color, flipX);
        }

        public void DrawWorldPixel(Position position, Color color, Vector2 origin, bool flipX, Vector2 scale)
        {
            DrawPixel(position.ToDisplay, color, 0f, origin, scale, flipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
        }

        public void DrawPixel(Vector2 position, Color color)
        {
            sb.Draw(whitePixel, position, color);
        }

        public void DrawPixel(Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            sb.Draw(whitePixel, position, null, color, rotation, origin, scale, effects, layerDepth);
        }

        public void DrawFilledRectangle(Vector2 position, Vector2 size, Color color, float layerDepth = 0f)
        {
            sb.Draw(whitePixel, position, null, color, 0f, Vector2.Zero, size, SpriteEffects.None, layerDepth);
        }

        /// <summary>Fills the whole viewport, whatever the camera.</summary>
        public void DrawFilledScreen(Color color)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            sb.Draw(whitePixel, new Rectangle(-viewport.Width, -viewport.Height, viewport.Width * 2, viewport.Height * 2), color);
        }

        /// <summary>A one-pixel outline just inside the rectangle.</summary>
        public void DrawDisplayRectangleInset(Rectangle rectangle, Color color)
        {
            sb.Draw(whitePixel, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, 1), color);
            sb.Draw(whitePixel, new Rectangle(rectangle.X, rectangle.Bottom - 1, rectangle.Width, 1), color);
            sb.Draw(whitePixel, new Rectangle(rectangle.X, rectangle.Y, 1, rectangle.Height), color);
            sb.Draw(whitePixel, new Rectangle(rectangle.Right - 1, rectangle.Y, 1, rectangle.Height), color);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, Vector2 origin, float scale = 1f)
        {
            sb.DrawString(font, text, position, color, 0f, origin, scale, SpriteEffects.None, 0f);
        }

        public void DrawString(SpriteFont font, StringBuilder text, Vector2 position, Color color, Vector2 origin, float scale = 1f)
        {
            sb.DrawString(font, text, position, color, 0f, origin, scale, SpriteEffects.None, 0f);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float scale = 1f)
        {
            sb.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        public void DrawString(SpriteFont font, StringBuilder text, Vector2 position, Color color, float scale = 1f)
        {
            sb.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>Clips what is drawn until EndScrollBox to the display rectangle.</summary>
        public void BeginScrollBox(Rectangle displayRectangle, bool debugBounds)
        {
            if (debugBounds)
            {
                DrawDisplayRectangleInset(displayRectangle, Color.Green);
            }
        }

        public void EndScrollBox()
        {
        }

        /// <summary>Fades need the fade shader, which a placeholder drawing does not use.</summary>
        public void BeginFade(int fadeLevel)
        {
        }

        public void EndFade(int fadeLevel)
        {
        }

        public void BeginDoctorEffect()
        {
        }

        public void EndDoctorEffect()
        {
        }
    }
}
