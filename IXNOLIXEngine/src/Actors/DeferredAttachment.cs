using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// An actor placed on its owner's outgoing attachment this frame (UpdateContext.deferredAttachments);
    /// it is placed again once the owner has moved.
    /// </summary>
    public struct DeferredAttachment
    {
        public Actor owner;
        public OutgoingAttachment outgoingAttachment;
    }
}
