// Stand-in for the Pixel3D engine's OutgoingAttachment: a point where a frame holds something.

namespace Pixel3D.Animations
{
    public class OutgoingAttachment
    {
        public Position position;
        /// <summary>Relative to the owner: where an incoming attachment may be taken from.</summary>
        public AABB attachRange;
        public TagSet targetAnimationContext = TagSet.Empty;
        public TagSet targetAttachmentContext = TagSet.Empty;
        public Facing facing;

        public enum Facing
        {
            Self,
            OppositeSelf,
        }
    }
}
