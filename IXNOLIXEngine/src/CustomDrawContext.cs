/*
 * Extends the base draw context with game definitions, local settings, an achievement store and a
 * list of tutorial highlight rectangles, and adds text helpers on top of it. The default font
 * follows the language setting. Aligned text is placed by working out an offset inside a bounds
 * rectangle. Stat values go through that same aligned-text path as zero-padded numbers,
 * right-aligned in a fixed 36 by 15 box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Unlocks;

namespace IXNOLIX.Engine
{
    public class CustomDrawContext : DrawContext
    {
        public readonly Definitions definitions;
        public readonly LocalSettings localSettings;

        public readonly AchievementStore achievementStore;

        /// <summary>
        /// The reference is read-only but the list contents are mutable; nothing in this class adds
        /// to it or clears it.
        /// </summary>
        public readonly List<Rectangle> tutorialHighlights = new List<Rectangle>();

        public CustomDrawContext(Definitions definitions, LocalSettings localSettings, AchievementStore achievementStore, SpriteBatch spriteBatch, Effect spriteEffect, Effect shadowMaskEffect, FadeEffect fadeEffect, Effect doctorEffect, SpriteFont standardFont, SpriteFont thinFontJP, Texture2D whitePixel) : base(spriteBatch, spriteEffect, shadowMaskEffect, fadeEffect, doctorEffect, standardFont, thinFontJP, whitePixel)
        {
            this.definitions = definitions;
            this.localSettings = localSettings;
            this.achievementStore = achievementStore;
        }

        /// <summary>
        /// Uses the thin Japanese font only when settings exist and the language is JaJp; with null
        /// settings it falls back to the standard font.
        /// </summary>
        public SpriteFont defaultFont
        {
            get { return this.localSettings == null || this.localSettings.language != Language.JaJp ? this.standardFont : this.thinFontJP; }
        }

        /// <summary>
        /// Draws straight through the sprite batch with no rotation, no sprite effects and layer
        /// depth 0; a null origin becomes the zero vector.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, Language language, StringBuilder buffer, Vector2 position, Color color, Vector2? origin = null, float scale = 1f)
        {
            this.sb.DrawString(spriteFont, buffer, position, color, 0.0f, origin ?? Vector2.Zero, scale, SpriteEffects.None, 0.0f);
        }

        public void DrawString(SpriteFont spriteFont, Language language, string text, Vector2 position, Color color, Vector2? origin = null, float scale = 1f)
        {
            this.sb.DrawString(spriteFont, text, position, color, 0.0f, origin ?? Vector2.Zero, scale, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Measures the text, computes its aligned offset, then hands the bounds centre and that
        /// offset to the base DrawString. Null text is treated as empty so MeasureString always
        /// gets a string. The return value is the bounds centre, not where the text begins.
        /// </summary>
        public Vector2 DrawAlignedString(SpriteFont font, string text, Rectangle bounds, Alignment align, Color color, bool drawDebug = false, float scale = 1f)
        {
            if (text == null)
                text = string.Empty;

            Vector2 size = font.MeasureString(text);
            Vector2 position = this.CalculateAlignedPosition(size, bounds, align);
            if (drawDebug)
                this.DrawDisplayRectangleInset(new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height), Color.White);
            Vector2 org = new Vector2(bounds.Center.X, bounds.Center.Y);

            base.DrawString(font, text, org, color, position, scale);
            return org;
        }

        /// <summary>
        /// Starts from half the text size, which is the Center case, and shifts each axis by half
        /// the spare room for each flag set. Example: 36-wide bounds and 20-wide text give X 10 for
        /// Center, 10 + 18 - 10 = 18 for Left and 10 - 8 = 2 for Right; setting both Left and Right
        /// cancels back to 10. The result is truncated to whole pixels.
        /// </summary>
        public Vector2 CalculateAlignedPosition(Vector2 size, Rectangle bounds, Alignment align)
        {
            Vector2 result = size * 0.5f;
            if (align.HasFlag(Alignment.Left))
            {
                result.X += bounds.Width / 2f - size.X / 2;
            }
            if (align.HasFlag(Alignment.Right))
            {
                result.X -= bounds.Width / 2f - size.X / 2;
            }
            if (align.HasFlag(Alignment.Top))
            {
                result.Y += bounds.Height / 2f - size.Y / 2;
            }
            if (align.HasFlag(Alignment.Bottom))
            {
                result.Y -= bounds.Height / 2f - size.Y / 2;
            }
            result = new Vector2((int) result.X, (int) result.Y);
            return result;
        }

        /// <summary>
        /// Center is zero, so it is the default and HasFlag(Center) is true for any value; a
        /// horizontal and a vertical flag can be combined.
        /// </summary>
        [Flags]
        public enum Alignment : byte
        {
            Center = 0b_0000_0000,
            Left = 0b_0000_0001,
            Right = 0b_0000_0010,
            Top = 0b_0000_0100,
            Bottom = 0b_0000_1000,
        }

        /// <summary>
        /// Draws the padded stat right-aligned in a 36 by 15 box at the given position, in white
        /// with the default font; debug outlines the box.
        /// </summary>
        public void DrawStat(byte stat, Position position, bool debug = false)
        {
            Rectangle bounds = new Rectangle(position.X, position.Y, 36, 15);
            string text = CustomDrawContext.StatAsString(stat);
            this.DrawAlignedString(this.defaultFont, text, bounds, Alignment.Right, NESColors.White, debug);
        }

        public void DrawMeteredStat(byte stat, byte maxStat, Position position, bool debug = false)
        {
            Rectangle bounds = new Rectangle(position.X, position.Y, 36, 15);
            string text = CustomDrawContext.StatAsString(stat) + "/" + CustomDrawContext.StatAsString(maxStat);
            this.DrawAlignedString(this.defaultFont, text, bounds, Alignment.Right, NESColors.White, debug);
        }

        public void DrawMeteredStat(short stat, short maxStat, Position position, bool debug = false)
        {
            Rectangle bounds = new Rectangle(position.X, position.Y, 36, 15);
            string text = CustomDrawContext.StatAsString(stat) + "/" + CustomDrawContext.StatAsString(maxStat);
            this.DrawAlignedString(this.defaultFont, text, bounds, Alignment.Right, NESColors.White, debug);
        }

        /// <summary>
        /// Formats with the invariant culture and pads to two characters: 7 becomes "07", while 123
        /// stays "123".
        /// </summary>
        static string StatAsString(byte stat)
        {
            return stat.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
        }

        /// <summary>
        /// Same padding for short values; a negative such as -5 already has two characters and is
        /// not padded.
        /// </summary>
        static string StatAsString(short stat)
        {
            return stat.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
        }
    }
}
