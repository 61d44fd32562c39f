// Stand-in for the Pixel3D engine's PackedVelocity: one axis of velocity with its sub-unit position.

using System;

namespace Pixel3D
{
    /// <summary>
    /// packedValue holds the velocity in 256ths of a unit per frame above its low 8 bits, and the
    /// position's fraction of a unit, also in 256ths, in those low 8 bits.
    /// </summary>
    public struct PackedVelocity
    {
        public int packedValue;

        public static readonly PackedVelocity Zero = new PackedVelocity(0);

        public PackedVelocity(int velocity256)
        {
            packedValue = velocity256 << 8;
        }

        public int Velocity256
        {
            get { return packedValue >> 8; }
            set { packedValue = (value << 8) | (packedValue & 0xff); }
        }

        /// <summary>Whole units per frame, truncated toward zero; setting it keeps the sub-unit position.</summary>
        public int WholeVelocity
        {
            get { return Velocity256 / 256; }
            set { Velocity256 = value * 256; }
        }

        /// <summary>Stops the motion and forgets the sub-unit position.</summary>
        public void Reset()
        {
            packedValue = 0;
        }

        public void Reset(int velocity256)
        {
            packedValue = velocity256 << 8;
        }

        /// <summary>Forgets the sub-unit position and keeps the velocity.</summary>
        public void PositionReset()
        {
            packedValue &= ~0xff;
        }

        public void Scale256(int scale256)
        {
            Velocity256 = (Velocity256 * scale256) >> 8;
        }

        /// <summary>Moves position by one frame of velocity, carrying the sub-unit part over.</summary>
        public int Update(int position)
        {
            int moved256 = (packedValue & 0xff) + Velocity256;
            packedValue = (packedValue & ~0xff) | (moved256 & 0xff);
            return position + (moved256 >> 8);
        }

        /// <summary>Moves position by one frame of velocity, then adds gravity to the velocity.</summary>
        public int Update(int position, int gravity256)
        {
            int result = Update(position);
            Velocity256 += gravity256;
            return result;
        }

        /// <summary>The upward velocity that peaks at height under gravity (gravity256 below zero).</summary>
        public static PackedVelocity ToReachHeight(int height, int gravity256)
        {
            return new PackedVelocity((int)Math.Sqrt(2.0 * 256 * height * -gravity256));
        }
    }
}
