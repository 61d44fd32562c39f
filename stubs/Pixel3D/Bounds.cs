// Stand-in for the Pixel3D engine's Bounds: a 2D box, start inclusive and end exclusive.

using System;
using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public struct Bounds
    {
        public int startX;
        public int endX;
        public int startY;
        public int endY;

        /// <summary>Starts at +max and ends at -max, so combining with it gives the other box.</summary>
        public static readonly Bounds InfiniteInverse = new Bounds(int.MaxValue, int.MinValue, int.MaxValue, int.MinValue);

        public Bounds(int startX, int endX, int startY, int endY)
        {
            this.startX = startX;
            this.endX = endX;
            this.startY = startY;
            this.endY = endY;
        }

        public Bounds(Rectangle rectangle) : this(rectangle.Left, rectangle.Right, rectangle.Top, rectangle.Bottom)
        {
        }

        public int Width
        {
            get { return endX - startX; }
        }

        public int Height
        {
            get { return endY - startY; }
        }

        public int Area
        {
            get { return Width * Height; }
        }

        public Point Center
        {
            get { return new Point((startX + endX) / 2, (startY + endY) / 2); }
        }

        public bool HasPositiveArea
        {
            get { return Width > 0 && Height > 0; }
        }

        public bool Contains(Bounds other)
        {
            return other.startX >= startX && other.endX <= endX && other.startY >= startY && other.endY <= endY;
        }

        public bool Contains(int x, int y)
        {
            return x >= startX && x < endX && y >= startY && y < endY;
        }

        public bool Intersects(Bounds other)
        {
            return startX < other.endX && other.startX < endX && startY < other.endY && other.startY < endY;
        }

        public Bounds Combine(Bounds other)
        {
            return new Bounds(Math.Min(startX, other.startX), Math.Max(endX, other.endX), Math.Min(startY, other.startY), Math.Max(endY, other.endY));
        }

        /// <summary>Grows this box to hold the point, and returns the result.</summary>
        public Bounds ExpandToContain(Point point)
        {
            this = Combine(new Bounds(point.X, point.X + 1, point.Y, point.Y + 1));
            return this;
        }

        public Bounds Grow(int amount)
        {
            return Grow(amount, amount);
        }

        public Bounds Grow(int x, int y)
        {
            return new Bounds(startX - x, endX + x, startY - y, endY + y);
        }

        public static Bounds Intersection(Bounds a, Bounds b)
        {
            return new Bounds(Math.Max(a.startX, b.startX), Math.Min(a.endX, b.endX), Math.Max(a.startY, b.startY), Math.Min(a.endY, b.endY));
        }

        public Bounds MaybeFlipX(bool flip)
        {
            return flip ? new Bounds(-endX, -startX, startY, endY) : this;
        }

        /// <summary>The index-th point counting row by row from the start corner.</summary>
        public Point PositionInBoundsByIndex(int index)
        {
            return new Point(startX + index % Width, startY + index / Width);
        }

        public Rectangle AsXNARectangle()
        {
            return new Rectangle(startX, startY, Width, Height);
        }

        public static Bounds operator +(Bounds bounds, Point offset)
        {
            return new Bounds(bounds.startX + offset.X, bounds.endX + offset.X, bounds.startY + offset.Y, bounds.endY + offset.Y);
        }

        public static Bounds operator -(Bounds bounds, Point offset)
        {
            return new Bounds(bounds.startX - offset.X, bounds.endX - offset.X, bounds.startY - offset.Y, bounds.endY - offset.Y);
        }
    }
}
