// Stand-in for the Pixel3D engine's TransformedMaskData: a mask as placed in the world, maybe flipped on X.

using System;
using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public struct TransformedMaskData
    {
        public MaskData maskData;
        public bool flipX;
        public Point offset;

        public TransformedMaskData(MaskData maskData, bool flipX) : this(maskData, flipX, Point.Zero)
        {
        }

        public TransformedMaskData(MaskData maskData, bool flipX, Point offset)
        {
            this.maskData = maskData;
            this.flipX = flipX;
            this.offset = offset;
        }

        /// <summary>The world box the mask covers.</summary>
        public Rectangle Bounds
        {
            get
            {
                if (maskData == null || !maskData.Valid)
                {
                    return Rectangle.Empty;
                }
                int startX = flipX ? -maskData.EndX + 1 : maskData.StartX;
                return new Rectangle(startX + offset.X, maskData.StartY + offset.Y, maskData.Width, maskData.Height);
            }
        }

        public bool GetOrDefault(int x, int y, bool defaultValue)
        {
            if (maskData == null)
            {
                return defaultValue;
            }
            int localX = x - offset.X;
            return maskData.GetOrDefault(flipX ? -localX : localX, y - offset.Y, defaultValue);
        }

        /// <summary>True when some world pixel is set in both masks.</summary>
        public bool CollidesWith(TransformedMaskData other)
        {
            Rectangle overlap = Rectangle.Intersect(Bounds, other.Bounds);
            for (int y = overlap.Top; y < overlap.Bottom; y++)
            {
                for (int x = overlap.Left; x < overlap.Right; x++)
                {
                    if (GetOrDefault(x, y, false) && other.GetOrDefault(x, y, false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
