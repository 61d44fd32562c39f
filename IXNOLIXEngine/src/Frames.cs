using System;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Durations in update ticks; the game updates 60 times a second.
    /// </summary>
    public static class Frames
    {
        public static int Seconds(double seconds)
        {
            return (int)Math.Round(seconds * 60);
        }
    }
}
