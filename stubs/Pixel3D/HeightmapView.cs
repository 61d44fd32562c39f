// Stand-in for the Pixel3D engine's HeightmapView: a heightmap placed in the world, maybe flipped on X.

using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public struct HeightmapView
    {
        public Heightmap heightmap;
        public Position position;
        public bool flipX;

        public HeightmapView(Heightmap heightmap, Position position, bool flipX)
        {
            this.heightmap = heightmap;
            this.position = position;
            this.flipX = flipX;
        }

        /// <summary>The world XZ box the heightmap data covers.</summary>
        public Rectangle Bounds
        {
            get
            {
                Rectangle local = heightmap.Bounds;
                int startX = flipX ? -(local.Right - 1) : local.X;
                return new Rectangle(startX + position.X, local.Y + position.Z, local.Width, local.Height);
            }
        }

        /// <summary>The top of the heightmap in world Y, or zero where it has no height.</summary>
        public int GetHeightAt(int x, int z)
        {
            int localX = x - position.X;
            int height = heightmap.GetHeightAt(flipX ? -localX : localX, z - position.Z);
            return height == 0 ? 0 : height + position.Y;
        }
    }
}
