using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// To hook up outgoing attachments (sprite overlays on a character), we find a point
    /// in the most recent frame of the attacker's animation. This effectively references the frame
    /// in an animation where the overlay should appear on the character.
    /// </summary>
    public class OutgoingAttachmentAttempt
    {
        /// <summary>
        /// Fixed once constructed. The animation and the attachment view are stored together as one
        /// lookup result.
        /// </summary>
        public readonly Animation animation;
        public readonly OutgoingAttachmentView outgoingAttachmentView;

        public OutgoingAttachmentAttempt(Animation animation, OutgoingAttachmentView outgoingAttachmentView)
        {
            this.animation = animation;
            this.outgoingAttachmentView = outgoingAttachmentView;
        }
    }
}
