// Stand-in for the Pixel3D engine's Animation.

namespace Pixel3D.Animations
{
    public class Animation
    {
    }
}
