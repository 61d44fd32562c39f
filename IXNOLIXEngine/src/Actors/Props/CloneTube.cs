/*
 * A tube that carries one Character and fires it at the nearest living opponent. Each tick the
 * rider is pinned to the frame's outgoing attachment "One" for as long as it stays in
 * Ambulator.RidingCloneTubeState. Once the rider leaves that state, the tube breaks the links and
 * drops it. The states run Idle, then Breaking, then Broken. Idle waits on DutyCycle(delay).
 * Breaking's animation puts the rider into pre-launch, and its ThrowRelease trigger sets a
 * ballistic jump and spawns the rider. Broken counts timer up, which makes Draw blink and then
 * destroys the tube. The rider has no sorted-list entry of its own: its bounds are merged into the
 * tube's, and the tube draws it inside its own Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class CloneTube : Actor
    {
        /// <summary>
        /// Interval passed to updateContext.DutyCycle while idle; CloneTubes.TransferToSingleTube
        /// sets it to 60.
        /// </summary>
        public int delay;
        /// <summary>
        /// Ticks spent in BrokenState; it drives the blinking in Draw and the destruction after
        /// 256.
        /// </summary>
        public int timer = 0;
        /// <summary>
        /// The rider, owned by this tube only while it is in RidingCloneTubeState; Update clears it
        /// otherwise.
        /// </summary>
        public Character passenger = null;
        /// <summary>
        /// Duplicannon whose draw order this tube is tied to in RegisterToDraw.
        /// </summary>
        public Duplicannon parent = null;
        /// <summary>
        /// Both draw tags are 0, so the forced-order call, the sorted-list entry and Draw's single
        /// case all refer to the same tag.
        /// </summary>
        private const int drawTagOtherMain = 0;
        private const int drawTagSelf = 0;

        public CloneTube(AnimationSet animationSet) : base(animationSet)
        {
        }

        public CloneTube(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void Update(UpdateContext updateContext)
        {
            // The rider has left the tube, for example by the JumpingState set in LaunchClone.
            // Both connections are cut so it no longer follows the attachment, and this tick skips
            // base.Update and re-pinning.
            if (passenger != null && !(passenger.CurrentState is Ambulator.RidingCloneTubeState))
            {
                passenger.ExternalBreakIncomingConnection(updateContext);
                passenger.ExternalBreakOutgoingConnection(updateContext);
                passenger = null;
                return;
            }

            // The base update runs first, so the attachment below is read from the frame it leaves
            // current.
            base.Update(updateContext);

            UpdateAttachmentState(updateContext);
        }

        private void UpdateAttachmentState(UpdateContext updateContext)
        {
            // A single tube always uses attachment "One"; CloneTubes uses the slot's own symbol
            // only for the first placement.
            UpdatePassengerAttachment(updateContext, passenger, Symbols.One);
        }

        public void UpdatePassengerAttachment(UpdateContext updateContext, Character passenger, string symbol)
        {
            if (passenger != null)
            {
                // If the current frame has no attachment under this symbol, the rider is not moved
                // this tick.
                OutgoingAttachment attachment = currentAnimation.CurrentFrame.outgoingAttachments[symbol];
                if (attachment != null)
                {
                    passenger.SetAttachedPosition(this, attachment);
                    // Queues the link keyed by the rider, alongside the immediate
                    // SetAttachedPosition.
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
                // Ties this tube's draw order to the parent's before the tube itself is added.
                sortedDrawList.ForceDrawOrderDeferred(this, drawTagOtherMain, parent, drawTagOtherMain);
            }

            // The tube's own bounds use position, while the rider's use its smoothed render
            // position.
            Pixel3D.Bounds combinedBounds = currentAnimation.animation.GetBoundsInWorld(position, facingLeft);
            combinedBounds = RegisterToDrawPassenger(sortedDrawList, sp, combinedBounds, passenger);
            sortedDrawList.Add(this, drawTagSelf, GetRenderPosition(sp), facingLeft, animationSet, combinedBounds);
        }

        private static Pixel3D.Bounds RegisterToDrawPassenger(Pixel3D.Sorting.SortedDrawList sortedDrawList, ISortSmoothProvider sp, Pixel3D.Bounds myBounds, Character passenger)
        {
            // Only a rider still riding adds its bounds, so a launched rider no longer widens the
            // tube's sort bounds.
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
            // Blinking starts once timer exceeds 128, which only happens in BrokenState. For
            // example, at timer 140, 140 % 16 = 12 ≥ 8, so the frame is skipped; at 130 it is
            // drawn.
            if (timer > 128) // Imminent removal, start blinking
            {
                // Invert the blink every 8 ticks initially.
                // When > 176 ticks, invert the blink every 4 ticks.
                if (timer > 176)
                {
                    // For example, at timer 180, 180 % 8 = 4, so the frame is hidden; at 177 it is
                    // shown.
                    if ((timer % 8) >= 4)
                        return;
                }
                else if (timer % 16 >= 8)
                    return;
            }
            Pixel3D.Position renderPosition = GetRenderPosition(sp);

            switch (tag)
            {
                case drawTagSelf:
                    // The tube's layers that go behind attachees are drawn first, then the rider
                    // on top.
                    currentAnimation.CurrentFrame.DrawBeforeAttachment(drawContext, renderPosition, facingLeft, Color.White);
                    DrawPassenger(drawContext, sp, renderPosition, passenger);
                    break;
            }
        }

        private void DrawPassenger(Pixel3D.Animations.DrawContext drawContext, Pixel3D.Animations.IDrawSmoothProvider sp, Pixel3D.Position renderPosition, Character passenger)
        {
            // Riders with a Heightmap are not drawn here.
            if (passenger != null && passenger.animationSet.Heightmap == null)
            {
                passenger.Draw(drawContext, drawTagSelf, sp);
            }

            // Layers in front are drawn in every case except when a Heightmap rider is present and
            // the frame allows drawing layers above sorted attachees.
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
            // Empty tags select the default animation.
            SetAnimation(TagSet.Empty, updateContext);

            // Immediately turn to face the opponent.
            // Otherwise the clone tubes that were further away will turn and face the opponent, while those that were closer will see the player initially, turn to face the player, and then turn to face the opponent once their passenger turns to face the opponent.
            // It takes the closer ones much longer to do so, so you end up with the spectacle of some of the clones flailing about facing the Player, then turning all at once to face the opponent.
            Character opponent = NavigationHelpers.GetClosestAliveOpponent(this, position, Team.players, updateContext);
            // With no living opponent, the rider keeps its current facing.
            if (opponent != null)
            {
                passenger.Face(opponent);
            }
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            // CloneTubes gives every split tube the same delay of 60.
            if (updateContext.DutyCycle(delay))
            {
                SetState<BreakingState>(updateContext);
            }
        }

        public class BrokenState : StateProvider.State
        {
        }

        private void State_Broken_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
        }

        private void State_Broken_Update(UpdateContext updateContext)
        {
            // The timer starts at 0, so destruction happens on the 257th Broken tick, after about
            // 128 ticks of blinking.
            timer++;
            if (timer > 256)
            {
                updateContext.Destroy(this);
            }
        }

        public class BreakingState : StateProvider.State
        {
        }

        private void State_Breaking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Breaking runs until the animation is Done; then Update moves to BrokenState.
            SetAnimation(new TagSet(Symbols.Breaking), updateContext);
            // Moves the rider out of idle riding while it still counts as RidingCloneTubeState.
            // Otherwise, Update would drop it before ThrowRelease fires.
            passenger.SetState<Ambulator.RidingCloneTubePreLaunchState>(updateContext);
        }

        private void State_Breaking_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<BrokenState>(updateContext);
            }
        }

        private void State_Breaking_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // The launch is timed by the animation's ThrowRelease frame, not by a tick count.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                LaunchClone(updateContext);
            }
        }

        private void LaunchClone(UpdateContext updateContext)
        {
            // With no living opponent the rider is not launched or spawned. It stays attached in
            // pre-launch.
            Character opponent = NavigationHelpers.GetClosestAliveOpponent(passenger, updateContext);
            if (opponent == null)
            {
                return;
            }

            // The aim starts from the tube's position rather than the rider's.
            ThreeDVelocity velocityToHit = Ballistics.GetVelocityToHit(position, opponent.position, 100, -46);
            passenger.SetState<Ambulator.JumpingState>(updateContext);
            passenger.velocityX = velocityToHit.X;
            passenger.velocityY = velocityToHit.Y;
            passenger.velocityZ = velocityToHit.Z;
            // Spawned after its velocity is set. On the next tick, Update sees it has left the
            // riding state and releases it.
            updateContext.Spawn(passenger);
        }

        #endregion

    }
}
