/*
 * Combinable bit flags for developer modes; All equals Int32.MaxValue, so every bit except the
 * sign bit is set.
 */
using Pixel3D;
using System;

namespace Common.GlobalInput
{
    [Flags]
    public enum DevModes
    {
        None        = 0,
        Gameplay    = 1,
        Network     = 2,
        AI          = 4,
        Display     = 8,
        SimpleEditor = 16,
        Story = 32,

        All         =  1 | 2 | 4 | 8 | 16 | 32 | Int32.MaxValue,
    }
}
