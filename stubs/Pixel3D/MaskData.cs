// Stand-in for the Pixel3D engine's MaskData: a 1-bit mask, packed 32 pixels to a uint, placed at (OffsetX, OffsetY).

using System;
using Microsoft.Xna.Framework;

namespace Pixel3D
{
    /// <summary>
    /// Packs a 1-bit mask row by row, with (Width + 31) / 32 uints to a row, so a 40-wide mask uses
    /// two words per row. A pixel's bit is (x - OffsetX) &amp; 31 of word (x - OffsetX) &gt;&gt; 5
    /// in its row. The indexer expects coordinates inside Bounds, and GetOrDefault checks them
    /// first. A zero-size mask is not Valid. For it, LazyCopyExpandToContain copies to exactly the
    /// requested bounds, and otherwise to their union with the current bounds.
    /// </summary>
    public class MaskData
    {
        public uint[] packedData;
        public int OffsetX;
        public int OffsetY;
        public int Width;
        public int Height;

        public MaskData()
        {
            packedData = new uint[0];
        }

        public MaskData(Rectangle bounds)
        {
            OffsetX = bounds.X;
            OffsetY = bounds.Y;
            Width = bounds.Width;
            Height = bounds.Height;
            packedData = new uint[WordsPerRow * Height];
        }

        int WordsPerRow
        {
            get { return (Width + 31) / 32; }
        }

        /// <summary>False for the empty mask that stands for "no mask".</summary>
        public bool Valid
        {
            get { return Width > 0 && Height > 0; }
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

        public bool this[int x, int y]
        {
            get
            {
                int lx = x - OffsetX;
                return (packedData[(y - OffsetY) * WordsPerRow + (lx >> 5)] & (1u << (lx & 31))) != 0;
            }
            set
            {
                int lx = x - OffsetX;
                int index = (y - OffsetY) * WordsPerRow + (lx >> 5);
                if (value)
                {
                    packedData[index] |= 1u << (lx & 31);
                }
                else
                {
                    packedData[index] &= ~(1u << (lx & 31));
                }
            }
        }

        public bool GetOrDefault(int x, int y, bool defaultValue = false)
        {
            return Contains(x, y) ? this[x, y] : defaultValue;
        }

        /// <summary>A copy over the new bounds; bits outside the old bounds are clear.</summary>
        public MaskData CopyWithNewBounds(Rectangle bounds)
        {
            MaskData copy = new MaskData(bounds);
            for (int y = Math.Max(StartY, copy.StartY); y < Math.Min(EndY, copy.EndY); y++)
            {
                for (int x = Math.Max(StartX, copy.StartX); x < Math.Min(EndX, copy.EndX); x++)
                {
                    copy[x, y] = this[x, y];
                }
            }
            return copy;
        }

        /// <summary>This mask when it already covers bounds, otherwise a larger copy that does.</summary>
        public MaskData LazyCopyExpandToContain(Rectangle bounds)
        {
            if (Valid && Bounds.Contains(bounds))
            {
                return this;
            }
            return CopyWithNewBounds(Valid ? Rectangle.Union(Bounds, bounds) : bounds);
        }

        public void SetBitwiseOrFrom(MaskData other)
        {
            for (int y = Math.Max(StartY, other.StartY); y < Math.Min(EndY, other.EndY); y++)
            {
                for (int x = Math.Max(StartX, other.StartX); x < Math.Min(EndX, other.EndX); x++)
                {
                    if (other[x, y])
                    {
                        this[x, y] = true;
                    }
                }
            }
        }
    }
}
