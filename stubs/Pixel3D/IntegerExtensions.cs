// Stand-in for the Pixel3D engine's integer helpers (declared in namespace System, where its users look for them).

using System.Numerics;

namespace System
{
    public static class IntegerExtensions
    {
        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int CountBitsSet(this int value)
        {
            return BitOperations.PopCount((uint)value);
        }

        public static int CountBitsSet(this short value)
        {
            return BitOperations.PopCount((ushort)value);
        }

        /// <summary>Rounds a positive value up to a whole multiple.</summary>
        public static int PositiveRoundUp(this int value, int multiple)
        {
            return (value + multiple - 1) / multiple * multiple;
        }
    }
}
