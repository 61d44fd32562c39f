// Stand-in for the Pixel3D engine's DrawOrdering: which of two placed animation sets draws behind the other.

using Pixel3D.Animations;

namespace Pixel3D.Sorting
{
    public static class DrawOrdering
    {
        /// <summary>
        /// Hears of each comparison: the height slice (relative to each position) where the two were
        /// compared, the depth difference (b's Z less a's), the height difference used to break a tie
        /// (a's Y less b's), and the height of the higher one above the lower.
        /// </summary>
        public delegate void ReportComparisonDelegate(AnimationSet aAnimationSet, AnimationSet bAnimationSet, Position aPosition, Position bPosition, bool aFlipX, bool bFlipX, int aYSlice, int bYSlice, int zAccumulate, int zTieBreak, int zAbove);

        /// <summary>
        /// Negative when a draws behind b: further back (higher Z) draws first, then the lower one.
        /// Without art there are no depth slices, so the positions decide.
        /// </summary>
        public static int Compare(AnimationSet aAnimationSet, AnimationSet bAnimationSet, Position aPosition, Position bPosition, bool aFlipX, bool bFlipX, ReportComparisonDelegate report)
        {
            int zAccumulate = bPosition.Z - aPosition.Z;
            int zTieBreak = aPosition.Y - bPosition.Y;
            if (report != null)
            {
                int slice = System.Math.Max(aPosition.Y, bPosition.Y);
                report(aAnimationSet, bAnimationSet, aPosition, bPosition, aFlipX, bFlipX, slice - aPosition.Y, slice - bPosition.Y, zAccumulate, zTieBreak, System.Math.Abs(zTieBreak));
            }
            return zAccumulate != 0 ? zAccumulate : zTieBreak;
        }
    }
}
