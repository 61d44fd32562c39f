/*
 * Half-open integer span value type with length, membership and overlap tests.
 */
namespace IXNOLIX.Engine
{
    /// <summary>
    /// A span of whole numbers: start inclusive, end exclusive.
    /// </summary>
    public struct Range
    {
        public int start, end;

        public Range(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public int Size
        {
            // Goes negative when end is below start.
            get { return end - start; }
        }

        public bool Contains(int value)
        {
            return value >= start && value < end;
        }

        public static bool Overlaps(Range a, Range b)
        {
            // Touching spans do not overlap: [0,5) and [5,8) fail because 5 < 5 is false.
            return a.start < b.end && b.start < a.end;
        }
    }
}
