/*
 * Holds two float components, x then y, with no methods or checks.
 */
namespace Common.Math
{
    public struct Float2
    {
        public float x;
        public float y;
    }
}
