// Stand-in for the Pixel3D engine's helpers on XNA points and rectangles.

using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public static class PointRectangleExtensions
    {
        public static Point Add(this Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        public static Point Subtract(this Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 AsVector2(this Point point)
        {
            return new Vector2(point.X, point.Y);
        }

        /// <summary>A position at Z zero.</summary>
        public static Position AsPosition(this Point point)
        {
            return new Position(point.X, point.Y, 0);
        }

        public static Rectangle Add(this Rectangle rectangle, Point offset)
        {
            return new Rectangle(rectangle.X + offset.X, rectangle.Y + offset.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>In world space Y points up: the bottom is the lowest Y (inclusive).</summary>
        public static int WorldBottom(this Rectangle rectangle)
        {
            return rectangle.Y;
        }

        /// <summary>In world space Y points up: the top is past the highest Y (exclusive).</summary>
        public static int WorldTop(this Rectangle rectangle)
        {
            return rectangle.Y + rectangle.Height;
        }

        /// <summary>A world rectangle (Y up) as the display rectangle it covers (Y down); for drawing, not for indexing.</summary>
        public static Rectangle FlipYNonIndexable(this Rectangle rectangle)
        {
            return new Rectangle(rectangle.X, -(rectangle.Y + rectangle.Height), rectangle.Width, rectangle.Height);
        }
    }
}
