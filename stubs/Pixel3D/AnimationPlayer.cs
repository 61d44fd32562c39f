// Stand-in for the Pixel3D engine's AnimationPlayer.

namespace Pixel3D.Animations
{
    public struct AnimationPlayer
    {
    }
}
