// Stand-in for the Pixel3D engine's AssetManager.

namespace Pixel3D.Animations
{
    public class AssetManager
    {
    }
}
