using Pixel3D;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Walking and running speeds, in pixels per frame, along X and Z.
    /// </summary>
    public struct CharacterMoveRate
    {
        public Fraction walkSpeedX;
        public Fraction walkSpeedZ;
        public Fraction runSpeedX;
        public Fraction runSpeedZ;

        public Fraction GetFastestX()
        {
            return IsFaster(runSpeedX, walkSpeedX) ? runSpeedX : walkSpeedX;
        }

        public Fraction GetFastestZ()
        {
            return IsFaster(runSpeedZ, walkSpeedZ) ? runSpeedZ : walkSpeedZ;
        }

        /// <summary>
        /// The run speed in X, in 1/256 pixel per frame, that a slide out of a run starts at.
        /// </summary>
        public int GetRunSlideVelocity256()
        {
            return runSpeedX.numerator * 256 / runSpeedX.denominator;
        }

        private static bool IsFaster(Fraction a, Fraction b)
        {
            return (long)a.numerator * b.denominator >= (long)b.numerator * a.denominator;
        }
    }
}
