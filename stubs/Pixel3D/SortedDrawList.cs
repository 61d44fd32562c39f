// Stand-in for the Pixel3D engine's SortedDrawList.

namespace Pixel3D.Sorting
{
    public class SortedDrawList
    {
    }
}
