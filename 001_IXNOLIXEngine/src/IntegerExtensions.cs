namespace System
{
    public static class IntegerExtensions
    {
        /// <summary>
        /// Number of set bits.
        /// </summary>
        public static int CountBitsSet(this int value)
        {
            return Numerics.BitOperations.PopCount((uint)value);
        }

        public static int CountBitsSet(this short value)
        {
            return Numerics.BitOperations.PopCount((ushort)value);
        }

        public static int CountBitsSet(this byte value)
        {
            return Numerics.BitOperations.PopCount(value);
        }

        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>
        /// Rounds a non-negative value up to the next multiple: 11 to a multiple of 5 gives 15.
        /// </summary>
        public static int PositiveRoundUp(this int value, int multiple)
        {
            return (value + multiple - 1) / multiple * multiple;
        }
    }
}
