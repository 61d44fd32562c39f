/*
 * Holds three float components, x, y then z, with no methods.
 */
namespace Common.Math
{
    public struct Float3
    {
        public float x;
        public float y;
        public float z;
    }
}
