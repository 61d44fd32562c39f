// Stand-in for the Pixel3D engine's SmoothingIdentifiers.

namespace Pixel3D.Sorting
{
    public class SmoothingIdentifiers
    {
    }
}
