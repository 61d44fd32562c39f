// Stand-in for the Pixel3D engine's AABB: a box in the world whose ends are inclusive on every axis.

namespace Pixel3D
{
    public struct AABB
    {
        public Position min;
        public Position max;

        public AABB(int minX, int maxX, int minY, int maxY, int minZ, int maxZ)
        {
            min = new Position(minX, minY, minZ);
            max = new Position(maxX, maxY, maxZ);
        }

        public void FlipXInPlace()
        {
            int minX = min.X;
            min.X = -max.X;
            max.X = -minX;
        }

        public bool Contains(Position position)
        {
            return position.X >= min.X && position.X <= max.X && position.Y >= min.Y && position.Y <= max.Y && position.Z >= min.Z && position.Z <= max.Z;
        }

        public bool Intersects(AABB other)
        {
            return min.X <= other.max.X && other.min.X <= max.X && min.Y <= other.max.Y && other.min.Y <= max.Y && min.Z <= other.max.Z && other.min.Z <= max.Z;
        }

        public static AABB operator +(AABB box, Position offset)
        {
            return new AABB { min = box.min + offset, max = box.max + offset };
        }
    }
}
