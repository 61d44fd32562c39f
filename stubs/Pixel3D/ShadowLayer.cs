// Stand-in for the Pixel3D engine's ShadowLayer.

namespace Pixel3D.Animations
{
    public class ShadowLayer
    {
    }
}
