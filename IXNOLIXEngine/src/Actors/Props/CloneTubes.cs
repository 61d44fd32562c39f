/*
 * A prop that carries up to four Characters in fixed slots. Each slot is pinned to one of the
 * frame's outgoing attachments "One" to "Four". Every tick, the base update runs first, then each
 * rider is re-pinned, then any rider no longer in Ambulator.RidingCloneTubeState is unlinked and
 * its slot cleared. When the idle animation finishes, the prop destroys itself. It replaces itself
 * with one spawned CloneTube per slot, placed at that slot's attachment point, and passes on its
 * parent and rider. Drawing merges the riders' bounds into its own sort entry and draws them
 * inside its own Draw.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using Pixel3D.Sorting;
using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.Props
{
    public class CloneTubes : Actor
    {
        /// <summary>
        /// Copied onto each CloneTube created by TransferToSingleTube.
        /// </summary>
        public Duplicannon parent = null;
        /// <summary>
        /// Slots 1 to 4 match attachment symbols One to Four in every per-tick and transfer call.
        /// </summary>
        public Character passenger1 = null;
        public Character passenger2 = null;
        public Character passenger3 = null;
        public Character passenger4 = null;
        private const int drawTagOtherMain = 0;
        private const int drawTagSelf = 0;

        public CloneTubes(AnimationSet animationSet) : base(animationSet)
        {
        }

        public CloneTubes(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void Update(UpdateContext updateContext)
        {
            // Unlike CloneTube, the base update and re-pinning happen before the release checks.
            // So a rider that has just left the riding state is pinned once more on the tick it is
            // dropped.
            base.Update(updateContext);

            UpdateAttachmentState(updateContext);

            // Each slot is checked on its own, so releasing one rider leaves the others attached.
            if (passenger1 != null && !(passenger1.CurrentState is Ambulator.RidingCloneTubeState))
            {
                passenger1.ExternalBreakIncomingConnection(updateContext);
                passenger1.ExternalBreakOutgoingConnection(updateContext);
                passenger1 = null;
            }
            if (passenger2 != null && !(passenger2.CurrentState is Ambulator.RidingCloneTubeState))
            {
                passenger2.ExternalBreakIncomingConnection(updateContext);
                passenger2.ExternalBreakOutgoingConnection(updateContext);
                passenger2 = null;
            }
            if (passenger3 != null && !(passenger3.CurrentState is Ambulator.RidingCloneTubeState))
            {
                passenger3.ExternalBreakIncomingConnection(updateContext);
                passenger3.ExternalBreakOutgoingConnection(updateContext);
                passenger3 = null;
            }
            if (passenger4 != null && !(passenger4.CurrentState is Ambulator.RidingCloneTubeState))
            {
                passenger4.ExternalBreakIncomingConnection(updateContext);
                passenger4.ExternalBreakOutgoingConnection(updateContext);
                passenger4 = null;
            }
        }

        private void UpdateAttachmentState(UpdateContext updateContext)
        {
            // A slot's rider is only moved when the current frame has that slot's attachment.
            UpdatePassengerAttachment(updateContext, passenger1, Symbols.One);
            UpdatePassengerAttachment(updateContext, passenger2, Symbols.Two);
            UpdatePassengerAttachment(updateContext, passenger3, Symbols.Three);
            UpdatePassengerAttachment(updateContext, passenger4, Symbols.Four);
        }

        public void UpdatePassengerAttachment(UpdateContext updateContext, Character passenger, string symbol)
        {
            if (passenger != null)
            {
                // A null attachment leaves the rider where it was for this tick.
                OutgoingAttachment attachment = currentAnimation.CurrentFrame.outgoingAttachments[symbol];
                if (attachment != null)
                {
                    passenger.SetAttachedPosition(this, attachment);
                    updateContext.deferredAttachments.Add(passenger, new DeferredAttachment()
                    {
                        owner = this,
                        outgoingAttachment = attachment
                    });
                }
            }
        }

        public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            if (parent != null)
            {
                // Keeps the tubes ordered against the parent Duplicannon in the sorted list.
                sortedDrawList.ForceDrawOrderDeferred(this, drawTagOtherMain, parent, drawTagOtherMain);
            }

            Pixel3D.Bounds combinedBounds = currentAnimation.animation.GetBoundsInWorld(position, facingLeft);
            // The bounds grow through each slot in turn. Empty or launched slots leave them
            // unchanged, so the one sort entry covers every rider drawn below.
            combinedBounds = RegisterToDrawPassenger(sortedDrawList, sp, combinedBounds, passenger1);
            combinedBounds = RegisterToDrawPassenger(sortedDrawList, sp, combinedBounds, passenger2);
            combinedBounds = RegisterToDrawPassenger(sortedDrawList, sp, combinedBounds, passenger3);
            combinedBounds = RegisterToDrawPassenger(sortedDrawList, sp, combinedBounds, passenger4);
            sortedDrawList.Add(this, drawTagSelf, GetRenderPosition(sp), facingLeft, animationSet, combinedBounds);
        }

        private static Pixel3D.Bounds RegisterToDrawPassenger(Pixel3D.Sorting.SortedDrawList sortedDrawList, ISortSmoothProvider sp, Pixel3D.Bounds myBounds, Character passenger)
        {
            if (passenger != null && passenger.CurrentState is Ambulator.RidingCloneTubeState)
            {
                Pixel3D.Position passengerRenderPosition = passenger.GetRenderPosition(sp);
                Pixel3D.Bounds passengerBounds = passenger.currentAnimation.animation.GetBoundsInWorld(passengerRenderPosition, passenger.facingLeft);
                myBounds = myBounds.Combine(passengerBounds);
            }

            return myBounds;
        }

        public override void Draw(Pixel3D.Animations.DrawContext drawContext, int tag, Pixel3D.Animations.IDrawSmoothProvider sp)
        {
            Pixel3D.Position renderPosition = GetRenderPosition(sp);

            switch (tag)
            {
                case drawTagSelf:

                    // The tube's back layers are drawn once, then each slot's rider in slot order.
                    currentAnimation.CurrentFrame.DrawBeforeAttachment(drawContext, renderPosition, facingLeft, Color.White);
                    DrawPassenger(drawContext, sp, renderPosition, passenger1);
                    DrawPassenger(drawContext, sp, renderPosition, passenger2);
                    DrawPassenger(drawContext, sp, renderPosition, passenger3);
                    DrawPassenger(drawContext, sp, renderPosition, passenger4);

                    break;
            }
        }

        private void DrawPassenger(Pixel3D.Animations.DrawContext drawContext, Pixel3D.Animations.IDrawSmoothProvider sp, Pixel3D.Position renderPosition, Character passenger)
        {
            if (passenger != null && passenger.animationSet.Heightmap == null)
            {
                passenger.Draw(drawContext, drawTagSelf, sp);
            }

            // This runs once per slot, whether or not that slot holds a rider.
            if (passenger == null || passenger.animationSet.Heightmap == null || !currentAnimation.CurrentFrame.canDrawLayersAboveSortedAttachees)
            {
                currentAnimation.CurrentFrame.DrawAfterAttachment(drawContext, renderPosition, facingLeft, Color.White);
            }
        }

        #region States

        public class IdleState : StateProvider.State
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Plays the default animation; its end triggers the split into single tubes.
            SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            // The split happens on the first tick the idle animation reports Done.
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);

                // Each slot is transferred using the frame still current on this tick, with a
                // delay of 60 ticks before the new tube breaks.
                TransferToSingleTube(updateContext, passenger1, Symbols.One, 60);
                TransferToSingleTube(updateContext, passenger2, Symbols.Two, 60);
                TransferToSingleTube(updateContext, passenger3, Symbols.Three, 60);
                TransferToSingleTube(updateContext, passenger4, Symbols.Four, 60);

                // The slots are cleared so this prop holds no references to riders that now belong
                // to the new tubes.
                passenger1 = null;
                passenger2 = null;
                passenger3 = null;
                passenger4 = null;
            }
        }

        private void TransferToSingleTube(UpdateContext updateContext, Character passenger, string symbol, int delay)
        {
            // Reads the attachment from this prop's current frame to place the new tube at the
            // slot's point.
            OutgoingAttachment attachment = CurrentFrame.outgoingAttachments[symbol];

            CloneTube cloneTube = new CloneTube(updateContext.Definitions.cloneTube)
            {
                passenger = passenger,
            };
            cloneTube.parent = this.parent;
            // For example, position (100, 0, 50) plus attachment (10, 20, 0) gives (110, 20, 50),
            // and the shifts below make it (111, 20, 45).
            cloneTube.position = position + attachment.position;
            cloneTube.position.X += 1;
            cloneTube.position.Z -= 5;
            cloneTube.delay = delay;

            // Pins the rider once using the new tube's frame and this slot's symbol. From then on,
            // CloneTube re-pins with "One".
            cloneTube.UpdatePassengerAttachment(updateContext, cloneTube.passenger, symbol);

            // Entering IdleState sets the tube's animation and turns its rider to face the closest
            // living opponent before it is spawned.
            cloneTube.SetState<CloneTube.IdleState>(updateContext);
            updateContext.Spawn(cloneTube);
        }

        #endregion
    }
}
