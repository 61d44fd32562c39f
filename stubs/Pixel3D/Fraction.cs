// Stand-in for the Pixel3D engine's Fraction: an exact rate such as 3/2 units per frame.

namespace Pixel3D
{
    public struct Fraction
    {
        public int numerator;
        public int denominator;

        public Fraction(int numerator, int denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        /// <summary>The smallest whole number not below a positive fraction: 3/2 gives 2.</summary>
        public int GetPositiveWholeCeiling()
        {
            return (numerator + denominator - 1) / denominator;
        }

        /// <summary>value divided by this fraction, truncated: at 3/2 per frame, 7 takes 4 frames.</summary>
        public int InverseMultiplyTruncate(int value)
        {
            return value * denominator / numerator;
        }
    }
}
