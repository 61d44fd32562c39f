// Stand-in for the Pixel3D engine's AnimationFrame.

namespace Pixel3D.Animations
{
    public class AnimationFrame
    {
    }
}
