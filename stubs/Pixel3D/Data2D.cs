// Stand-in for the Pixel3D engine's Data2D: a 2D array whose first element sits at (OffsetX, OffsetY).

using Microsoft.Xna.Framework;

namespace Pixel3D
{
    /// <summary>
    /// Stores a grid row by row in Data, with (x, y) at index (x - OffsetX) + (y - OffsetY) *
    /// Width. The indexer expects coordinates inside Bounds, while GetOrDefault checks Contains
    /// first and returns the default outside.
    /// </summary>
    public class Data2D<T>
    {
        public T[] Data;
        public int OffsetX;
        public int OffsetY;
        public int Width;
        public int Height;

        public Data2D()
        {
            Data = new T[0];
        }

        public Data2D(Rectangle bounds)
        {
            Data = new T[bounds.Width * bounds.Height];
            OffsetX = bounds.X;
            OffsetY = bounds.Y;
            Width = bounds.Width;
            Height = bounds.Height;
        }

        public int StartX
        {
            get { return OffsetX; }
        }

        public int EndX
        {
            get { return OffsetX + Width; }
        }

        public int StartY
        {
            get { return OffsetY; }
        }

        public int EndY
        {
            get { return OffsetY + Height; }
        }

        public Rectangle Bounds
        {
            get { return new Rectangle(OffsetX, OffsetY, Width, Height); }
        }

        public bool Contains(int x, int y)
        {
            return x >= StartX && x < EndX && y >= StartY && y < EndY;
        }

        public T this[int x, int y]
        {
            get { return Data[(x - OffsetX) + (y - OffsetY) * Width]; }
            set { Data[(x - OffsetX) + (y - OffsetY) * Width] = value; }
        }

        public T GetOrDefault(int x, int y, T defaultValue = default(T))
        {
            return Contains(x, y) ? this[x, y] : defaultValue;
        }
    }
}
