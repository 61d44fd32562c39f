// Stand-in for the Pixel3D engine's MotionResult: what one physics step ran into.

namespace Pixel3D.Physics
{
    public enum MotionResult
    {
        None,
        HitWall,
        HitCeiling,
        HitGround,
        HitBottomOfPit,
    }
}
