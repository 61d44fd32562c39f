/*
 * Runs the victim side of grapple moves as per-state callbacks, plus energy upkeep and kill
 * rewards for a character. Many moves follow one path: a victim state keeps the character attached
 * through State_Grappled_Update until its animation is Done, a Fall state tests ragdoll hits until
 * the character reaches the ground, and a Land state ends the ragdoll and, once its animation
 * finishes on the ground or while still held, enters a downed state such as FaceUpState or
 * FaceDownState, sometimes flipping facingLeft or resetting downedStartedAt first. Other moves use
 * one or two states that end in a downed state or, for the Nexus throw, a ballistic state.
 * EnergyRecoveryTick picks a tier from difficulty or player agility, and RecoverEnergy turns that
 * tier into a duty cycle and an increment capped at the maximum. GetMoneyReward and
 * CalculateXpDrop both start from CalculateMoneyDrop, a per-type base amount that is scaled by act
 * for non-bosses.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.OG;

namespace IXNOLIX.Engine.Actors
{
    public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
    {
        /// <summary>
        /// Landing-only state: a free victim keeps falling each tick, and the finish into
        /// FaceDownState waits for the animation to be Done plus either ground contact or a holder,
        /// so a victim still airborne when the animation ends finishes on a later tick.
        /// </summary>
        protected void State_FlipFatterVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            // Being held counts as landed, so an attached victim can finish without touching the
            // floor; the other Land states below share this test.
            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    // downedStartedAt is set to -1 before the state change; other finishes in this
                    // file, such as the SuperBarf and Bulldog landings, leave it unchanged.
                    this.downedStartedAt = -1;
                    this.SetState<FaceDownState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Done is checked before the grappled update, so on the tick the animation ends the
        /// character leaves the grapple without one more attached update; the Bulldog victim and
        /// several later moves run the update first instead.
        /// </summary>
        protected void State_TwirlyNoodleVictim_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                this.SetState<TwirlyNoodleVictimFallState>(updateContext);
            }
            else
            {
                this.State_Grappled_Update(updateContext);
            }
        }

        /// <summary>
        /// Leaving does no cleanup; the Fall state that follows only swaps the animation.
        /// </summary>
        protected void State_TwirlyNoodleVictim_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
        }

        protected void State_TwirlyNoodleVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.TwirlyNoodleVictimFall, updateContext);
        }

        /// <summary>
        /// Falling phase of the throw: each tick tests ragdoll hits, moves under gravity, and on
        /// contact with the ground hands off to the Land state.
        /// </summary>
        protected void State_TwirlyNoodleVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            // The hit test runs before this tick's fall, so it uses the position reached on the
            // previous tick.
            MoveTryFallToGround(updateContext);

            // OnGround is read after the move, so touching down and entering the Land state happen
            // on the same tick.
            if (OnGround)
            {
                this.SetState<TwirlyNoodleVictimLandState>(updateContext);
            }
        }

        protected void State_TwirlyNoodleVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // It's ok to EndRagDoll() even if it's not currently ragdolled
            EndRagDoll();
            SetAnimation(Symbols.TwirlyNoodleVictimLand, updateContext);
        }

        /// <summary>
        /// Facing flips on completion, so the character enters FaceUpState turned the opposite way
        /// from how it faced during the landing animation.
        /// </summary>
        protected void State_TwirlyNoodleVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.downedStartedAt = -1;
                    this.SetState<FaceUpState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Single-state move with no Fall or Land stage: it falls while free and, when the
        /// animation is Done, flips facing and enters FaceDownState without resetting
        /// downedStartedAt.
        /// </summary>
        private void State_SuperBarfVictim_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceDownState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Same shape as the TwirlyNoodle victim: completion is tested first, so the final tick
        /// skips the grappled update.
        /// </summary>
        protected void State_SpineMoosherVictim_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                this.SetState<SpineMoosherVictimFallState>(updateContext);
            }
            else
            {
                this.State_Grappled_Update(updateContext);
            }
        }

        protected void State_SpineMoosherVictim_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // Intentionally empty
        }

        /// <summary>
        /// Entered when the SpineMoosher victim animation completes; it only switches to the fall
        /// animation.
        /// </summary>
        protected void State_SpineMoosherVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.SpineMoosherVictimFall, updateContext);
        }

        /// <summary>
        /// Like the TwirlyNoodle fall: ragdoll hit test, then the fall, then a ground check that
        /// enters the Land state.
        /// </summary>
        protected void State_SpineMoosherVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            MoveTryFallToGround(updateContext);

            if (this.OnGround)
            {
                this.SetState<SpineMoosherVictimLandState>(updateContext);
            }
        }

        protected void State_SpineMoosherVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // It's ok to EndRagDoll() even if it's not currently ragdolled
            EndRagDoll();
            SetAnimation(Symbols.SpineMoosherVictimLand, updateContext);
        }

        /// <summary>
        /// Flips facing and resets downedStartedAt before FaceUpState, matching the TwirlyNoodle
        /// landing.
        /// </summary>
        protected void State_SpineMoosherVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.downedStartedAt = -1;
                    this.SetState<FaceUpState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Here the grappled update runs every tick, including the one on which Done is seen,
        /// before switching to the Fall state.
        /// </summary>
        protected void State_BulldogVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<BulldogVictimFallState>(updateContext);
            }
        }

        protected void State_BulldogVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.BulldogVictimFall, updateContext);
        }

        /// <summary>
        /// Unlike the falls that call MoveTryFallToGround, this state makes no move of its own; it
        /// only tests ragdoll hits and waits until OnGround turns true.
        /// </summary>
        protected void State_BulldogVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            if (this.OnGround)
            {
                this.SetState<BulldogVictimLandState>(updateContext);
            }
        }

        /// <summary>
        /// Ends any ragdoll and starts the landing animation; this Land state is reached from a
        /// fall that did not move the character itself.
        /// </summary>
        protected void State_BulldogVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // It's ok to EndRagDoll() even if it's not currently ragdolled
            EndRagDoll();
            SetAnimation(Symbols.BulldogVictimLand, updateContext);
        }

        /// <summary>
        /// Ends in FaceDownState keeping the current facing and downedStartedAt.
        /// </summary>
        protected void State_BulldogVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.SetState<FaceDownState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Same order as the Bulldog victim: grappled update first, then the completion check.
        /// </summary>
        protected void State_HeadbombVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<HeadbombVictimFallState>(updateContext);
            }
        }

        protected void State_HeadbombVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.HeadbombVictimFall, updateContext);
        }

        /// <summary>
        /// No falling move here either; leaving depends only on OnGround.
        /// </summary>
        protected void State_HeadbombVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            if (this.OnGround)
            {
                this.SetState<HeadbombVictimLandState>(updateContext);
            }
        }

        protected void State_HeadbombVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // It's ok to EndRagDoll() even if it's not currently ragdolled
            EndRagDoll();
            SetAnimation(Symbols.HeadbombVictimLand, updateContext);
        }

        /// <summary>
        /// Flips facing before FaceDownState but leaves downedStartedAt as it is.
        /// </summary>
        protected void State_HeadbombVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceDownState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Grappled update, then completion check, as for the Bulldog victim.
        /// </summary>
        protected void State_DonkeyLauncherVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<DonkeyLauncherVictimFallState>(updateContext);
            }
        }

        protected void State_DonkeyLauncherVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.DonkeyLauncherVictimFall, updateContext);
        }

        /// <summary>
        /// Moves under gravity after the hit test, like the TwirlyNoodle fall.
        /// </summary>
        protected void State_DonkeyLauncherVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            MoveTryFallToGround(updateContext);

            if (this.OnGround)
            {
                this.SetState<DonkeyLauncherVictimLandState>(updateContext);
            }
        }

        protected void State_DonkeyLauncherVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // It's ok to EndRagDoll() even if it's not currently ragdolled
            EndRagDoll();
            SetAnimation(Symbols.DonkeyLauncherVictimLand, updateContext);
        }

        /// <summary>
        /// Flips facing before FaceUpState without touching downedStartedAt.
        /// </summary>
        protected void State_DonkeyLauncherVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceUpState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Single-state move ending in FaceDownState without a facing flip.
        /// </summary>
        private void State_HelldriverVictim_Update(UpdateContext updateContext)
        {
            if(grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            } else
            {
                // While held no move is made, so OnGround is refreshed here instead; this is the
                // only state in this file that recalculates ground contact for a held victim.
                RecalculateOnGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.SetState<FaceDownState>(updateContext);
                }
            }
        }

        /// <summary>
        /// The animation and the facing rule come from the GrappledState data rather than fixed
        /// symbols, so CurrentState must already be a GrappledState when this runs or the cast
        /// throws InvalidCastException.
        /// </summary>
        private void State_BrainbusterVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            GrappledState state = (GrappledState)CurrentState;
            SetAnimation(state.Symbol, updateContext);
            // With FlipX set the victim copies the holder's facing, which needs grabbedBy to be
            // non-null at this point.
            if (state.FlipX)
            {
                facingLeft = grabbedBy.facingLeft;
            }
        }

        /// <summary>
        /// Ground contact is required before anything else is checked: unlike the other finishes
        /// here, being held does not count as landed.
        /// </summary>
        private void State_BrainbusterVictim_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (!OnGround)
            {
                return;
            }

            if (this.currentAnimation.Done)
            {
                GrappledState grappledState = (GrappledState)CurrentState;

                // ReverseAfterCompleting comes from the state data and turns the victim around
                // only at the end of the move.
                if (grappledState.ReverseAfterCompleting)
                {
                    facingLeft = !facingLeft;
                }

                if (OnGround)
                {
                    this.SetState<FaceUpState>(updateContext);
                }

                // This runs after the state change, so it pins whatever animation is current at
                // that point to its last frame, index FrameCount - 1.
                currentAnimation.SetCurrentFrame(currentAnimation.animation.FrameCount - 1);

                DeferredAttachment b;
                // If the update context holds a deferred attachment for this character, it is
                // applied now using the owner and outgoing attachment stored in that entry.
                if (updateContext.deferredAttachments.TryGetValue(this, out b))
                {
                    SetAttachedPosition(b.owner, b.outgoingAttachment);
                }
            }
        }

        /// <summary>
        /// On leaving, release is signalled only for a victim that still has a holder and is on the
        /// ground; a free or airborne victim leaves without AboutToBeReleased being called.
        /// </summary>
        private void State_BrainbusterVictim_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            if (grabbedBy == null)
            {
                return;
            }

            if (OnGround)
            {
                AboutToBeReleased();
            }
        }

        /// <summary>
        /// The start phase has no grappled update; it only waits for its animation and then chains
        /// into FlexPressVictimState.
        /// </summary>
        private void State_FlexPressStartVictim_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                this.SetState<FlexPressVictimState>(updateContext);
            }
        }

        /// <summary>
        /// Ends in FaceUpState with no facing flip; until then the victim follows the grappled
        /// update.
        /// </summary>
        private void State_FlexPressVictim_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                this.SetState<FaceUpState>(updateContext);
            }
            else
            {
                this.State_Grappled_Update(updateContext);
            }
        }

        /// <summary>
        /// No Fall or Land stage: the grappled update runs every tick, and completion goes straight
        /// to FaceDownState with downedStartedAt reset.
        /// </summary>
        private void State_JavelinTossVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.downedStartedAt = -1;
                this.SetState<FaceDownState>(updateContext);
            }
        }

        /// <summary>
        /// Facing is flipped before the shared grappled begin runs, so that begin sees the reversed
        /// facing.
        /// </summary>
        private void State_ScissorExploderVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.facingLeft = !this.facingLeft;
            State_Grappled_BeginState(updateContext, previousState);
        }

        /// <summary>
        /// Grappled update, then a completion check leading to the Fall state.
        /// </summary>
        private void State_ScissorExploderVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<ScissorExploderVictimFallState>(updateContext);
            }
        }

        private void State_ScissorExploderVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(Symbols.ScissorExploderVictimFall, updateContext);
        }

        /// <summary>
        /// Hit test, gravity move, then ground check, as in the other moving falls.
        /// </summary>
        private void State_ScissorExploderVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            MoveTryFallToGround(updateContext);

            if (OnGround)
            {
                this.SetState<ScissorExploderVictimLandState>(updateContext);
            }
        }

        /// <summary>
        /// EndRagDoll runs before the landing animation is set, as in the other Land states.
        /// </summary>
        private void State_ScissorExploderVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            EndRagDoll();
            this.SetAnimation(Symbols.ScissorExploderVictimLand, updateContext);
        }

        /// <summary>
        /// Ends in FaceUpState without flipping facing or resetting downedStartedAt.
        /// </summary>
        private void State_ScissorExploderVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.SetState<FaceUpState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Completion is tested first and returns, so the finishing tick skips the grappled update;
        /// on every other tick, whether grounded, held or neither, the grappled update runs.
        /// </summary>
        private void State_JudoThrowVictim_Update(UpdateContext updateContext)
        {
            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceUpState>(updateContext);
                    return;
                }
            }

            this.State_Grappled_Update(updateContext);
        }

        /// <summary>
        /// Same facing flip before the shared begin as the ScissorExploder victim.
        /// </summary>
        protected void State_AtomicThrowVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            facingLeft = !facingLeft;
            State_Grappled_BeginState(updateContext, previousState);
        }

        /// <summary>
        /// Grappled update first, then completion leads to the Fall state.
        /// </summary>
        protected void State_AtomicThrowVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<AtomicThrowVictimFallState>(updateContext);
            }
        }

        protected void State_AtomicThrowVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.AtomicThrowVictimFall, updateContext);
        }

        /// <summary>
        /// Hit test, gravity move, then ground check into the Land state.
        /// </summary>
        protected void State_AtomicThrowVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            MoveTryFallToGround(updateContext);

            if (OnGround)
            {
                this.SetState<AtomicThrowVictimLandState>(updateContext);
            }
        }

        protected void State_AtomicThrowVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            EndRagDoll();
            SetAnimation(Symbols.AtomicThrowVictimLand, updateContext);
        }

        /// <summary>
        /// Flip plus downedStartedAt reset, then FaceUpState.
        /// </summary>
        protected void State_AtomicThrowVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.downedStartedAt = -1;
                    this.SetState<FaceUpState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Facing is reversed before the shared grappled begin.
        /// </summary>
        protected void State_AboreStunnerVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            facingLeft = !facingLeft;
            State_Grappled_BeginState(updateContext, previousState);
        }

        protected void State_AboreStunnerVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<AboreStunnerVictimFallState>(updateContext);
            }
        }

        protected void State_AboreStunnerVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.AboreStunnerVictimFall, updateContext);
        }

        /// <summary>
        /// Hit test, gravity move, then ground check into the Land state.
        /// </summary>
        protected void State_AboreStunnerVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            MoveTryFallToGround(updateContext);

            if (OnGround)
            {
                this.SetState<AboreStunnerVictimLandState>(updateContext);
            }
        }

        protected void State_AboreStunnerVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // It's ok to EndRagDoll() even if it's not currently ragdolled
            EndRagDoll();
            SetAnimation(Symbols.AboreStunnerVictimLand, updateContext);
        }

        /// <summary>
        /// The only finish in this file that enters PassiveFaceDownState; downedStartedAt is reset
        /// first.
        /// </summary>
        protected void State_AboreStunnerVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.downedStartedAt = -1;
                    this.SetState<PassiveFaceDownState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Facing is reversed before the shared grappled begin.
        /// </summary>
        protected void State_GigatonMegaBreakerDropVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            facingLeft = !facingLeft;
            State_Grappled_BeginState(updateContext, previousState);
        }

        protected void State_GigatonMegaBreakerDropVictim_Update(UpdateContext updateContext)
        {
            this.State_Grappled_Update(updateContext);

            if (this.currentAnimation.Done)
            {
                this.SetState<GigatonMegaBreakerDropVictimFallState>(updateContext);
            }
        }

        protected void State_GigatonMegaBreakerDropVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.GigatonMegaBreakerDropVictimFall, updateContext);
        }

        /// <summary>
        /// Like the Bulldog fall, no falling move is made; the state waits on OnGround.
        /// </summary>
        protected void State_GigatonMegaBreakerDropVictimFall_Update(UpdateContext updateContext)
        {
            // costly but prevents pass through missed attacks
            TryHitAsRagDoll(updateContext);

            if (OnGround)
            {
                this.SetState<GigatonMegaBreakerDropVictimLandState>(updateContext);
            }
        }

        protected void State_GigatonMegaBreakerDropVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            EndRagDoll();
            SetAnimation(Symbols.GigatonMegaBreakerDropVictimLand, updateContext);
        }

        /// <summary>
        /// Flips facing, then enters FaceUpState.
        /// </summary>
        protected void State_GigatonMegaBreakerDropVictimLand_Update(UpdateContext updateContext)
        {
            if (grabbedBy == null)
            {
                MoveTryFallToGround(updateContext);
            }

            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceUpState>(updateContext);
                }
            }
        }

        /// <summary>
        /// Starts a six-frame white flash; the update below does nothing until whiteFlashFrames is
        /// back to zero.
        /// </summary>
        private void State_NexusThrowVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            whiteFlashFrames = 6;
        }

        private void State_NexusThrowVictim_Update(UpdateContext updateContext)
        {
            if (this.whiteFlashFrames == 0)
            {
                // Searches every actor for a NexusPortal in its EnterState whose victim is this
                // character; the loop does not stop on a match, so each matching portal repeats
                // the steps below.
                foreach (Engine.Actors.Actor actor in updateContext.GameState.actors)
                {
                    NexusPortal portal = actor as NexusPortal;
                    if (portal != null && portal.CurrentState is NexusPortal.EnterState && portal.victim == this)
                    {
                        // Position is taken from the portal, then shifted on Y by the negated
                        // physics height of the animation set.
                        position = portal.position;
                        position.Y -= animationSet.physicsHeight;

                        // A fresh six-frame flash starts and the velocities are set before
                        // SetState, so they are in place when the ballistic state begins.
                        whiteFlashFrames = 6;
                        velocityX.Reset();
                        velocityY = new PackedVelocity(-512);
                        velocityZ.Reset();
                        this.SetState<BallisticNoBounceState>(updateContext);

                        // The NexusThrowVictim animation is put back after the state change, so it
                        // replaces any animation the new state's begin may have set.
                        Animation newAnimation = animationSet[Symbols.NexusThrowVictim];
                        this.currentAnimation.SetWithoutRestart(newAnimation);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the JudoThrow victim, finishing in FaceDownState with facing flipped.
        /// </summary>
        private void State_BackerClutchVictim_Update(UpdateContext updateContext)
        {
            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceDownState>(updateContext);
                    return;
                }
            }

            this.State_Grappled_Update(updateContext);
        }

        /// <summary>
        /// Identical in shape to the BackerClutch victim; both end in FaceDownState after a flip.
        /// </summary>
        private void State_ArmBarReversalVictim_Update(UpdateContext updateContext)
        {
            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceDownState>(updateContext);
                    return;
                }
            }

            this.State_Grappled_Update(updateContext);
        }

        /// <summary>
        /// JudoThrow pattern ending in FaceUpState after a flip.
        /// </summary>
        private void State_FlashpointSuplexVictim_Update(UpdateContext updateContext)
        {
            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceUpState>(updateContext);
                    return;
                }
            }

            this.State_Grappled_Update(updateContext);
        }

        /// <summary>
        /// JudoThrow pattern ending in FaceDownState after a flip.
        /// </summary>
        private void State_GrappleSlamVictim_Update(UpdateContext updateContext)
        {
            if (OnGround || grabbedBy != null)
            {
                if (this.currentAnimation.Done)
                {
                    this.facingLeft = !this.facingLeft;
                    this.SetState<FaceDownState>(updateContext);
                    return;
                }
            }

            this.State_Grappled_Update(updateContext);
        }


        /// <summary>
        /// Energy never goes below zero: with 30 energy a hit of 25 leaves 5, while with 10 energy
        /// the same hit leaves 0 instead of -15.
        /// </summary>
        public void AbsorbDamage(short damage)
        {
            if(energy >= damage)
            {
                energy -= damage;
            } else
            {
                energy = 0;
            }
        }

        /// <summary>
        /// Energy recovery tick for any Character instance.
        /// Called once per movement tick.
        /// </summary>
        public static void EnergyRecoveryTick(UpdateContext updateContext, Character owner)
        {
            // A character in any state that implements IBlockHits gets no recovery on that tick,
            // for players and enemies alike.
            if (owner.CurrentState is IBlockHits)
                return;

            // Players take their tier from agility and their maximum from their PlayerController;
            // every other character goes through the enemy path.
            if (owner.IsPlayer)
            {
                PlayerEnergyRecoveryTick(updateContext, owner);
                return;
            }
            EnemyEnergyRecoveryTick(updateContext, owner);
        }

        /// <summary>
        /// The enemy tier depends only on the game's DifficultyHour, not on the character.
        /// </summary>
        private static void EnemyEnergyRecoveryTick(UpdateContext updateContext, Character owner)
        {
            // The maximum comes from RPG for this character and game state; at or above it nothing
            // is computed or recovered.
            short maxEnergy = RPG.GetEnemyMaxEnergy(updateContext.GameState, owner);

            if (owner.energy >= maxEnergy)
                return;

            int tier;
            // Hours map to tiers as 6 to 5, 5 to 4, 3 or 4 to 3, and 2 to 2; any other value, such
            // as 0, 1 or above 6, gives tier 1.
            switch (updateContext.GameState.DifficultyHour)
            {
                case 6:
                    tier = 5;
                    break;
                case 5:
                    tier = 4;
                    break;
                case 4:
                case 3:
                    tier = 3;
                    break;
                case 2:
                    tier = 2;
                    break;
                default:
                    tier = 1;
                    break;
            }

            RecoverEnergy(updateContext, owner, maxEnergy, tier);
        }

        private static void PlayerEnergyRecoveryTick(UpdateContext updateContext, Character owner)
        {
            // The cast relies on an IsPlayer character being driven by a PlayerController; any
            // other controller type throws InvalidCastException here.
            PlayerController pc = (PlayerController)owner.controller;
            if (owner.energy >= pc.maxEnergy)
                return;

            byte levelAgility = pc.agility;
            int tier;
            // Agility is compared against the stat cap of levels 40, 30, 20 and 10 in that order,
            // taking the first threshold it meets; for example, agility at least the level 20 cap
            // but below the level 30 cap gives tier 3.
            if (levelAgility >= RPG.LevelCaps.LevelToMaxStat[40]) tier = 5;
            else if (levelAgility >= RPG.LevelCaps.LevelToMaxStat[30]) tier = 4;
            else if (levelAgility >= RPG.LevelCaps.LevelToMaxStat[20]) tier = 3;
            else if (levelAgility >= RPG.LevelCaps.LevelToMaxStat[10]) tier = 2;
            else tier = 1;

            RecoverEnergy(updateContext, owner, pc.maxEnergy, tier);
        }

        /// <summary>
        /// Common energy recovery step.
        /// </summary>
        private static void RecoverEnergy(UpdateContext updateContext, Character owner, short maxEnergy, int tier)
        {
            byte cycle;
            byte amount;
            // Higher tiers pair a shorter cycle with a bigger amount: tier 5 uses 10 and 20, tier
            // 4 uses 11 and 15, tier 3 uses 15 and 10, tier 2 uses 20 and 5, and tier 1 or below
            // uses 30 and 1.
            if (tier >= 5)
            {
                cycle = 10;
                amount = 20;
            }
            else if (tier >= 4)
            {
                cycle = 11;
                amount = 15;
            }
            else if (tier >= 3)
            {
                cycle = 15;
                amount = 10;
            }
            else if (tier >= 2)
            {
                cycle = 20;
                amount = 5;
            }
            else
            {
                cycle = 30;
                amount = 1;
            }

            // Recovery is granted only on ticks where DutyCycle passes for the chosen cycle and
            // the current state does not implement ICantRecoverSpecial.
            if (updateContext.DutyCycle(cycle)
                && !(owner.CurrentState is ICantRecoverSpecial))
            {
                // The sum is capped at the maximum: with energy 95, maximum 100 and tier 3, 95 +
                // 10 = 105 is cut to 100.
                owner.energy = (short)Math.Min(maxEnergy, owner.energy + amount);
            }
        }

        /// <summary>
        /// Returns the maximum amount of power (called stamina
        /// in player context) that the character can have.
        /// </summary>
        public short GetMaxPower(IXNOLIXGameState readOnlyGameState)
        {
            // Enemies get their maximum from RPG for the game state; players read maxStamina from
            // their PlayerController, with the same cast assumption as the player energy path.
            if (!IsPlayer)
            {
                return RPG.GetEnemyMaxPower(readOnlyGameState, this);
            }

            return (((PlayerController)this.controller).maxStamina);
        }

        public virtual int GetMoneyReward(UpdateContext updateContext)
        {
            Character c = this;
            // && binds before ||, so the test is (clone and the random roll passes) or not on the
            // Evil team; the random number is drawn only for clones, and any non-Evil character
            // pays nothing.
            if (this.IsClone && updateContext.random.NextBool255(242) || c.team != Team.Evil)
                return 0;
            // Characters whose animation set the definitions mark as a hero also pay nothing.
            if (updateContext.Definitions.IsHero(c.animationSet))
                return 0;

            int money = CalculateMoneyDrop(updateContext);

            // For an Agent that has cloned or is a clone, the drop is halved with integer
            // division, so a base of 400 becomes 200.
            Agent agentThisRisesFrom = this as Agent;
            if(agentThisRisesFrom != null)
            {
                //half the reward for agents that have cloned or are clones
                if (agentThisRisesFrom.hasCloned || agentThisRisesFrom.isAClone)
                {
                    money /= 2;
                }
            }
            

            //no money for multiple times killing the same boss
            if (IsBoss && IsPreviouslyDefeatedBoss(updateContext))
            {
                //the bees only stop paying once both have been defeated in the forest
                bool isNotBee = !(this is PinkBee) && !(this is PurpleBee);
                // The bee exception is gated on the forest flags, while IsPreviouslyDefeatedBoss
                // checks the bees against the warehouse and alley flags, so a bee can count as
                // previously defeated yet still pay until both forest flags are set.
                bool isBending = updateContext.GameState.storyProgress.pinkBeeDefeatedInForest && updateContext.GameState.storyProgress.purpleBeeDefeatedInForest;
                if (isNotBee || isBending)
                {
                    money = 0;
                }
            }

            return money;
        }

        /// <summary>
        /// Xp is derived from the money drop, divided by a per-act amount and rounded.
        /// </summary>
        private int CalculateXpDrop(IReadOnlyContext updateContext)
        {
            //get the money drop as a base
            int money = CalculateMoneyDrop(updateContext);

            //get the next division amount
            int roundingDivision;
            // Acts 2 and 3 use their own money-per-xp divisor; any other act, act 1 included, uses
            // the act 1 divisor. The money here already carries the act multiplier for non-bosses,
            // and the division below is integer, so remainders are dropped.
            switch(updateContext.GameState.storyProgress.Act)
            {
                case 2:
                    roundingDivision = RPG.moneyPerXpAct2;
                    break;
                case 3:
                    roundingDivision = RPG.moneyPerXpAct3;
                    break;
                default:
                    roundingDivision = RPG.moneyPerXpAct1;
                    break;
            }

            //divide the money by the division to get your xp
            int xpBeforeRounding = money / roundingDivision;

            // The quotient goes through PositiveRoundUp with RPG.mroundXp, then integer division
            // by 10 truncates the result.
            int baseXP = xpBeforeRounding.PositiveRoundUp(RPG.mroundXp) / 10;

            //return the xp before any bonuses
            return baseXP;
        }

        /// <summary>
        /// The switch sets a base amount per CharacterType. Cases that assign moneyDrop fall
        /// through to the act scaling below; cases that return skip it, so those amounts are the
        /// same in every act.
        /// </summary>
        private int CalculateMoneyDrop(IReadOnlyContext updateContext)
        {
            int moneyDrop = 0;
            switch (Type)
            {
                case CharacterType.Thug:
                    moneyDrop = 30;
                    break;
                case CharacterType.Bomber:
                    moneyDrop = 60;
                    break;
                case CharacterType.Luchador:
                    moneyDrop = 65;
                    break;
                case CharacterType.Roid:
                    moneyDrop = 80;
                    break;
                case CharacterType.Nerd:
                    moneyDrop = 85;
                    break;
                case CharacterType.Warlock:
                    moneyDrop = 90;
                    break;
                case CharacterType.Vixen:
                    moneyDrop = 110;
                    break;
                case CharacterType.RichKid:
                    moneyDrop = 120;
                    break;

                case CharacterType.Danny:
                case CharacterType.Dallaria:
                case CharacterType.John:
                case CharacterType.Lawrence:
                case CharacterType.Kevin:
                case CharacterType.Mel:
                    moneyDrop = 250;
                    break;
                case CharacterType.Agent:
                    moneyDrop = 400;
                    break;

                case CharacterType.Abobo:
                    moneyDrop = 200;
                    break;
                case CharacterType.PinkBee:
                case CharacterType.PurpleBee:
                    moneyDrop = 225;
                    break;
                case CharacterType.Calvin:
                    moneyDrop = 280;
                    break;
                case CharacterType.Coach:
                    moneyDrop = 350;
                    break;
                case CharacterType.Ether:
                    moneyDrop = 400;
                    break;
                case CharacterType.Slick:
                    moneyDrop = 600;
                    break;

                case CharacterType.Alexis:
                    moneyDrop = 610;
                    break;
                case CharacterType.Derrick:
                    moneyDrop = 625;
                    break;
                case CharacterType.Adam:
                    moneyDrop = 700;
                    break;
                case CharacterType.Wes:
                    moneyDrop = 725;
                    break;

                case CharacterType.DoctorD:
                case CharacterType.Me:
                case CharacterType.Proto:
                    moneyDrop = 0;
                    break;

                //no money for cops, dummies, zombies and sentinels
                case CharacterType.FistCop:
                case CharacterType.BatonCop:
                case CharacterType.GasCop:
                case CharacterType.ShieldCop:
                case CharacterType.Dummy:
                case CharacterType.Zombie:
                case CharacterType.Sentinel:
                    moneyDrop = 0;
                    break;

                //fixed amounts that are not scaled by act
                case CharacterType.Squid:
                    return 100;
                case CharacterType.Cowboy:
                    return 120;
                case CharacterType.Plague:
                    return 125;
                case CharacterType.Andy:
                case CharacterType.Randy:
                    return 1800;
                case CharacterType.Ivan:
                    return 875;
                case CharacterType.Otis:
                    return 400;
                case CharacterType.Simon:
                    return 0;
                case CharacterType.Tex:
                    return 950;

                // Any type not listed falls into the default, which is shared with Alex, and drops
                // nothing.
                default:
                case CharacterType.Alex:
                    moneyDrop = 0;
                    break;
            }

            // Non-boss amounts double in act 2 and triple in act 3: a Thug gives 30, 60 or 90 and
            // a Nerd 85, 170 or 255. Boss characters keep the base amount in every act, and zero
            // bases stay zero.
            if (!this.IsBoss)
            {
                switch (updateContext.GameState.storyProgress.Act)
                {
                    case 2:
                        moneyDrop *= 2;
                        break;
                    case 3:
                        moneyDrop *= 3;
                        break;
                    default:
                        break;
                }
            }


            return moneyDrop;
        }

        /// <summary>
        /// Each check uses an is test, so a subclass of a listed boss type also matches its flag.
        /// Some bosses are tied to a place flag: the bees to the warehouse and alley, Slick to the
        /// rooftop, and Derrick to backerDerrickDefeated. Any other type returns false.
        /// </summary>
        public bool IsPreviouslyDefeatedBoss(UpdateContext updateContext)
        {
            if (this is Abobo && updateContext.GameState.storyProgress.aboboDefeated)
                return true;
            if (this is Adam && updateContext.GameState.storyProgress.adamDefeated)
                return true;
            if (this is Andy && updateContext.GameState.storyProgress.andyDefeated)
                return true;
            if (this is Calvin && updateContext.GameState.storyProgress.calvinDefeated)
                return true;
            if (this is Coach && updateContext.GameState.storyProgress.coachDefeated)
                return true;
            if (this is DoctorD && updateContext.GameState.storyProgress.doctorDDefeated)
                return true;
            if (this is Ether && updateContext.GameState.storyProgress.etherDefeated)
                return true;
            if (this is Ivan && updateContext.GameState.storyProgress.ivanDefeated)
                return true;
            if (this is Me && updateContext.GameState.storyProgress.meDefeated)
                return true;
            if (this is Otis && updateContext.GameState.storyProgress.otisDefeated)
                return true;
            if (this is PinkBee && updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse)
                return true;
            if (this is Proto && updateContext.GameState.storyProgress.protoDefeated)
                return true;
            if (this is PurpleBee && updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
                return true;
            if (this is Randy && updateContext.GameState.storyProgress.randyDefeated)
                return true;
            if (this is Simon && updateContext.GameState.storyProgress.simonDefeated)
                return true;
            if (this is Slick && updateContext.GameState.storyProgress.slickDefeatedOnRooftop)
                return true;
            if (this is Tex && updateContext.GameState.storyProgress.texDefeated)
                return true;
            if (this is Alexis && updateContext.GameState.storyProgress.alexisDefeated)
                return true;
            if (this is Derrick && updateContext.GameState.storyProgress.backerDerrickDefeated)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the damage of a weapon used by this character, with
        /// respect to the bonuses provided by personality, weapon book, and damage
        /// factor. NOTE: Does not actually check if you have any of the weapon book
        /// bonuses.
        /// </summary>
        public short GetWeaponDamage(UpdateContext updateContext, Weapon weapon)
        {
            // Players start from the base damage plus the weapon book bonus, then add a
            // proficiency bonus; combat-controlled characters shift the base by their personality;
            // any other controller gets the base damage unchanged.
            short damage = weapon.BaseDamage;

            if (this.controller is PlayerController pc)
            {
                // adds personality trait
                byte proficiency = weapon.IsHeld ? pc.weapon : pc.throwing;

                // adds weapon book bonuses that matter for this specific weapon
                damage += pc.GetWeaponBookBonus(updateContext, weapon);

                // accounts for running with the weapon
                if (didRun) { proficiency += (byte)(proficiency / 5); }

                // Proficiency is the weapon stat for a held weapon or the throwing stat otherwise,
                // raised by an integer fifth after running, so 50 becomes 60; it is then divided
                // by RPG.damageFactor and added to the book-adjusted damage. The player branch
                // returns here, so the CombatController branch never applies to players.
                short playerDamageBonus = (short)(proficiency / RPG.damageFactor);
                return (short)(playerDamageBonus + damage);
            }

            if (this.controller is CombatController cc)
            {
                // A CombatController's personality shifts the base by DamageLow minus 2: a base of
                // 10 with DamageLow 5 gives 13, and a DamageLow below 2 lowers the damage.
                damage = (short)(cc.personality.DamageLow - 2 + damage);
            }

            // Characters with neither controller type get the weapon's base damage.
            return damage;
        }
    }
}
