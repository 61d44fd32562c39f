// Stand-in for the Pixel3D engine's OutgoingAttachment: a point where a frame holds something.

using System.IO;
using Pixel3D.Animations.Serialization;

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

        public OutgoingAttachment()
        {
        }

        /// <summary>
        /// The package layout: position (three Int32), attachRange (min and max, three Int32
        /// each), targetAnimationContext and targetAttachmentContext (TagSets), facing (Int32).
        /// </summary>
        public OutgoingAttachment(AnimationDeserializeContext context)
        {
            BinaryReader br = context.br;
            position = br.ReadPosition();
            attachRange.min = br.ReadPosition();
            attachRange.max = br.ReadPosition();
            targetAnimationContext = context.ReadTagSet();
            targetAttachmentContext = context.ReadTagSet();
            facing = (Facing)br.ReadInt32();
        }

        public void Serialize(AnimationSerializeContext context)
        {
            BinaryWriter bw = context.bw;
            bw.Write(position);
            bw.Write(attachRange.min);
            bw.Write(attachRange.max);
            context.WriteTagSet(targetAnimationContext);
            context.WriteTagSet(targetAttachmentContext);
            bw.Write((int)facing);
        }

        public enum Facing
        {
            Self,
            OppositeSelf,
        }
    }
}
