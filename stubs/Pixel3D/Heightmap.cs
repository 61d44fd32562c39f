// Stand-in for the Pixel3D engine's Heightmap: ground heights over the XZ plane.

using Microsoft.Xna.Framework;

namespace Pixel3D
{
    /// <summary>A height of zero means nothing is there. Outside its data it answers DefaultHeight.</summary>
    public class Heightmap
    {
        public Data2D<byte> heights;
        public byte DefaultHeight;

        public Heightmap(Data2D<byte> heights, byte defaultHeight)
        {
            this.heights = heights;
            this.DefaultHeight = defaultHeight;
        }

        public Rectangle Bounds
        {
            get { return heights.Bounds; }
        }

        public int StartX
        {
            get { return heights.StartX; }
        }

        public int EndX
        {
            get { return heights.EndX; }
        }

        public int StartZ
        {
            get { return heights.StartY; }
        }

        public int EndZ
        {
            get { return heights.EndY; }
        }

        public byte this[int x, int z]
        {
            get { return heights.GetOrDefault(x, z, DefaultHeight); }
        }

        public int GetHeightAt(int x, int z)
        {
            return heights.GetOrDefault(x, z, DefaultHeight);
        }
    }
}
