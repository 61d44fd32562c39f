// Stand-in for the Pixel3D engine's EdgeBits: a directed graph over count nodes, one bit per edge, packed in uints.

namespace Pixel3D.Sorting
{
    public static class EdgeBits
    {
        public static uint[] Create(int count)
        {
            return new uint[(count * count + 31) / 32];
        }

        public static void SetEdge(uint[] bits, int count, int from, int to)
        {
            int index = from * count + to;
            bits[index >> 5] |= 1u << (index & 31);
        }

        /// <summary>Non-zero when the edge from→to is set.</summary>
        public static uint GetEdgeBit(uint[] bits, int count, int from, int to)
        {
            int index = from * count + to;
            return bits[index >> 5] & (1u << (index & 31));
        }

        public static bool IsEdge(uint[] bits, int count, int from, int to)
        {
            return GetEdgeBit(bits, count, from, to) != 0;
        }
    }
}
