// Stand-in for the Pixel3D engine's TransformedMaskData.

namespace Pixel3D
{
    public struct TransformedMaskData
    {
    }
}
