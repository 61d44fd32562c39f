using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine
{
    /// <summary>
    //  Indicates inputs to the physics engine for actors to be thrown, so we can avoid silly little calculations each tick.
    /// </summary>
    public struct ThrowInfo
    {
        /// <summary>
        /// An int.MaxValue vertical velocity marks a pitch, so Throw given int.MaxValue would also
        /// read as a pitch.
        /// </summary>
        public bool IsPitch { get { return velocityY256 == int.MaxValue; } }

        public int velocityX256;
        public int velocityY256;

        public static ThrowInfo Throw(int velocityX256, int velocityY256)
        {
            return new ThrowInfo
            {
                velocityX256 = velocityX256,
                velocityY256 = velocityY256,
            };
        }
        /// <summary>
        /// A pitch carries only horizontal velocity; its vertical slot holds the sentinel.
        /// </summary>
        public static ThrowInfo Pitch(int velocityX256)
        {
            return new ThrowInfo
            {
                velocityX256 = velocityX256,
                velocityY256 = int.MaxValue
            };
        }
    }
}
