// Stand-in for the Pixel3D engine's ImageBundleManager.

namespace Pixel3D.Animations
{
    public class ImageBundleManager
    {
    }
}
