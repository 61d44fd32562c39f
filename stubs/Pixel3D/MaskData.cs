// Stand-in for the Pixel3D engine's MaskData.

namespace Pixel3D
{
    public class MaskData
    {
    }
}
