/*
 * Places an outgoing attachment in world space for an owner's position and facing. It mirrors the
 * attachment's offset and attach range when the owner faces left. It also works out the facing an
 * attached actor should take.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// An outgoing attachment placed in the world for its owner's position and facing.
    /// </summary>
    public struct OutgoingAttachmentView
    {
        public readonly OutgoingAttachment attachment;
        public readonly bool ownerFacingLeft;
        public Position position;
        public AABB attachRange;

        public OutgoingAttachmentView(OutgoingAttachment attachment, Position ownerPosition, bool ownerFacingLeft)
        {
            this.attachment = attachment;
            this.ownerFacingLeft = ownerFacingLeft;
            this.position = ownerPosition;
            // With a null attachment, the view stays at the owner's position with a default range,
            // and IsValid is false.
            this.attachRange = default(AABB);
            if (attachment != null)
            {
                // For example, an attachment offset X=10 on an owner at X=100 facing left gives
                // X=90, and X=110 facing right.
                this.position = ownerPosition + attachment.position.MaybeFlipX(ownerFacingLeft);
                this.attachRange = attachment.attachRange;
                // The range is flipped before the owner's position is added, so it mirrors about
                // the owner rather than the world origin.
                if (ownerFacingLeft)
                    this.attachRange.FlipXInPlace();
                this.attachRange += ownerPosition;
            }
        }

        public bool IsValid
        {
            get { return attachment != null; }
        }

        /// <summary>
        /// The facing the attachment gives the attached actor, which now faces currentFacingLeft.
        /// </summary>
        public bool TargetFacingLeft(bool currentFacingLeft)
        {
            // Requires IsValid, since attachment is read here.
            switch (attachment.facing)
            {
                case OutgoingAttachment.Facing.Self:
                    return ownerFacingLeft;
                case OutgoingAttachment.Facing.OppositeSelf:
                    return !ownerFacingLeft;
                // Any other facing leaves the attached actor facing as it already does.
                default:
                    return currentFacingLeft;
            }
        }
    }
}
