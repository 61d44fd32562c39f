/*
 * Holds a dodge area, a hit area and a tick count, and draws them as an overlay: translucent green
 * for the dodge area, red for the hit area, and the tick count near the hit area's corner.
 */
using Pixel3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Controllers
{
    public struct DodgeFound
    {
        public Bounds dodge;
		public Bounds hit;
		public int ticks;

        public void Draw(SpriteBatch sb, SpriteFont font, Texture2D whitePixel)
        {
            sb.Draw(whitePixel, dodge.AsXNARectangle().FlipYNonIndexable(), Color.Green * 0.4f);
            sb.Draw(whitePixel, hit.AsXNARectangle().FlipYNonIndexable(), Color.Red * 0.8f);

            string text = ticks.ToString();
            // Y is negated to match the flipped rectangles. The black copy drawn one pixel up and
            // left first, then the white text over it, gives a shadow.
            Vector2 pos = new Vector2(hit.startX + 2, -hit.startY - 1);
            sb.DrawString(font, text, pos - Vector2.One, Color.Black);
            sb.DrawString(font, text, pos, Color.White);
        }
    }
}
