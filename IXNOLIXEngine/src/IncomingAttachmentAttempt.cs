using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// When trying to hook up incoming attachments (important points in a character sprite),
    /// we sometimes need to loop over multiple animations and multiple frames to find the
    /// attachment.
    ///
    /// This class represents an attempt to find an incomingAttachment point in a specified animation.
    /// 
    /// </summary>
    public class IncomingAttachmentAttempt
    {
        public readonly OutgoingAttachmentView outgoingAttachmentView;

        public readonly Animation animation;

        public readonly Position incomingAttachment;

        /// <summary>
        /// Records whether the incoming attachment point was within reach for this animation. The
        /// position is stored either way.
        /// </summary>
        public readonly bool inRange;

        public IncomingAttachmentAttempt(
            OutgoingAttachmentView outgoingAttachmentView,
            Animation animation,
            Position incomingAttachment,
            bool inRange)
        {
            this.outgoingAttachmentView = outgoingAttachmentView;

            this.animation = animation;

            this.incomingAttachment = incomingAttachment;

            this.inRange = inRange;
        }
    }
}
