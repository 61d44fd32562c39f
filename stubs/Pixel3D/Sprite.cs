// Stand-in for the Pixel3D engine's Sprite: a region of a texture with its origin.

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pixel3D.Animations
{
    public struct Sprite
    {
        public Texture2D texture;
        public Rectangle sourceRectangle;
        public Point origin;

        public Sprite(Texture2D texture)
        {
            this.texture = texture;
            sourceRectangle = texture.Bounds;
            origin = Point.Zero;
        }

        public Vector2 DrawOrigin
        {
            get { return new Vector2(origin.X, origin.Y); }
        }
    }
}
