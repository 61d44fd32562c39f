// Stand-in for the Pixel3D engine's XorShift: a xorshift32 random number generator whose state is copyable.

namespace Pixel3D
{
    public class XorShift
    {
        public uint state;

        public XorShift() : this(2463534242u)
        {
        }

        /// <summary>A state of zero would repeat forever, so it is replaced by one.</summary>
        public XorShift(uint seed)
        {
            state = seed == 0 ? 1u : seed;
        }

        /// <summary>Continues from the same state as other, without touching it.</summary>
        public XorShift(XorShift other)
        {
            state = other.state;
        }

        public uint NextUInt()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }

        /// <summary>A number from 0 to int.MaxValue.</summary>
        public int Next()
        {
            return (int)(NextUInt() >> 1);
        }

        /// <summary>A number from 0 to maxValue - 1, or 0 when maxValue is not above zero.</summary>
        public int Next(int maxValue)
        {
            return maxValue <= 0 ? 0 : (int)(NextUInt() % (uint)maxValue);
        }

        /// <summary>A number from minValue to maxValue - 1, or minValue when the range is empty.</summary>
        public int Next(int minValue, int maxValue)
        {
            return maxValue <= minValue ? minValue : minValue + (int)(NextUInt() % (uint)(maxValue - minValue));
        }

        /// <summary>Like Next(minValue, maxValue), and also safe when maxValue is not above minValue.</summary>
        public int NextFailSafe(int minValue, int maxValue)
        {
            return Next(minValue, maxValue);
        }

        public bool NextBoolean()
        {
            return (NextUInt() & 1) != 0;
        }

        /// <summary>True with the given chance in percent.</summary>
        public bool NextBoolean(int percent)
        {
            return Next(100) < percent;
        }

        /// <summary>True with a chance of chance in 255.</summary>
        public bool NextBool255(int chance)
        {
            return Next(255) < chance;
        }
    }
}
