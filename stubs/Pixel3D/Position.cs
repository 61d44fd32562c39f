// Stand-in for the Pixel3D engine's Position: a whole-unit point in the world (X right, Y up, Z into the screen).

using System;
using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public struct Position : IEquatable<Position>
    {
        public int X;
        public int Y;
        public int Z;

        public static readonly Position Zero = new Position(0, 0, 0);

        public Position(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Position(int x, int y) : this(x, y, 0)
        {
        }

        public Position(Point xy, int z) : this(xy.X, xy.Y, z)
        {
        }

        /// <summary>The point on the world-zero plane: a Y or Z step moves it up by one.</summary>
        public Point ToWorldZero
        {
            get { return new Point(X, Y + Z); }
        }

        /// <summary>Display space has Y pointing down.</summary>
        public Vector2 ToDisplay
        {
            get { return new Vector2(X, -(Y + Z)); }
        }

        /// <summary>The point on the ground plane: (X, Z).</summary>
        public Point GetXZ()
        {
            return new Point(X, Z);
        }

        public Position FlipX
        {
            get { return new Position(-X, Y, Z); }
        }

        public Position MaybeFlipX(bool flip)
        {
            return flip ? FlipX : this;
        }

        public int LengthSquared
        {
            get { return X * X + Y * Y + Z * Z; }
        }

        public Position OffsetX(int x)
        {
            return new Position(X + x, Y, Z);
        }

        public Position OffsetY(int y)
        {
            return new Position(X, Y + y, Z);
        }

        public static int DistanceSquared(Position a, Position b)
        {
            return (a - b).LengthSquared;
        }

        /// <summary>True, with best lowered, when a and b are nearer than best.</summary>
        public static bool Closer(ref Position a, ref Position b, ref int best)
        {
            int distance = DistanceSquared(a, b);
            if (distance < best)
            {
                best = distance;
                return true;
            }
            return false;
        }

        /// <summary>True, with best raised, when a and b are further apart than best.</summary>
        public static bool Further(ref Position a, ref Position b, ref int best)
        {
            int distance = DistanceSquared(a, b);
            if (distance > best)
            {
                best = distance;
                return true;
            }
            return false;
        }

        public static Position operator +(Position a, Position b)
        {
            return new Position(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Position operator -(Position a, Position b)
        {
            return new Position(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Position operator -(Position a)
        {
            return new Position(-a.X, -a.Y, -a.Z);
        }

        public static Position operator *(Position a, int s)
        {
            return new Position(a.X * s, a.Y * s, a.Z * s);
        }

        public static Position operator /(Position a, int s)
        {
            return new Position(a.X / s, a.Y / s, a.Z / s);
        }

        public static bool operator ==(Position a, Position b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Position a, Position b)
        {
            return !(a == b);
        }

        public bool Equals(Position other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Position && this == (Position)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }
}
