// Stand-in for the Pixel3D engine's MotionResult.

namespace Pixel3D.Physics
{
    public enum MotionResult
    {
    }
}
