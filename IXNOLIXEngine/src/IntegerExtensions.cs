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

        /// <summary>
        /// The value rounded up to a whole multiple (value not negative).
        /// </summary>
        public static int PositiveRoundUp(this int value, int multiple)
        {
            return (value + multiple - 1) / multiple * multiple;
        }
    }

    public static class FloatExtensions
    {
        /// <summary>
        /// Where the value lies between min and max, as 0 to 1 (not clamped).
        /// </summary>
        public static float MapFrom(this float value, float min, float max)
        {
            return (value - min) / (max - min);
        }

        /// <summary>
        /// A 0 to 1 amount as the point that far between min and max.
        /// </summary>
        public static float MapTo(this float amount, float min, float max)
        {
            return min + amount * (max - min);
        }
    }
}
