// Stand-in for the Pixel3D engine's ShadowCasterList.

namespace Pixel3D.Animations
{
    public class ShadowCasterList
    {
    }
}
