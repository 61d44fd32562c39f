// Stand-in for the Pixel3D engine's AnimationSet.

namespace Pixel3D.Animations
{
    public class AnimationSet
    {
    }
}
