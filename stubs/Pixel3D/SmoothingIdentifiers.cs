// Stand-in for the Pixel3D engine's SmoothingIdentifiers: what tells an object apart across a prediction.

using System;

namespace Pixel3D.Sorting
{
    public struct SmoothingIdentifiers
    {
        public Type type;
        public int id;
    }
}
