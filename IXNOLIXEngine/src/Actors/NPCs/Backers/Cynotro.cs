/*
 * A citizen that, right after placement, runs in its facing direction at up to three movement
 * steps per update inside a special state. When a step is blocked on the ground by something other
 * than a light weapon, it hits the blocker if that is a hittable target, then flashes and plays a
 * hit. After that it flees through its CivilianController and returns to general behaviour.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Cynotro : Citizen
    {
        class SpecialState : State { }

        public Cynotro(AnimationSet animationSet) : base(animationSet)
        {
        }

        public Cynotro(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Replaces the controller set by the Citizen constructor with a fresh
            // CivilianController, and the special state replaces the idle state set there.
            var hugMechanic = new CivilianController();
            this.controller = hugMechanic;

            SetState<SpecialState>(updateContext);
        }

        void State_Special_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Special), updateContext);
        }

        void State_Special_Update(UpdateContext updateContext)
        {
            // Up to three movement steps per update, so this runs at triple step rate until blocked.
            for (int step = 0; step < 3; step++)
            {
                // CustomRunMotionTick applies runXReversed to the motion it is given, so each step
                // starts from the unreversed direction.
                Point motion = new Point(DirectionX, 0);
                if (!this.CustomRunMotionTick(updateContext, ref motion, true))
                    break;
            }
        }

        /// <summary>
        /// Returns true to let the caller keep stepping, and false once the run has ended in a hit.
        /// A step that fails to move still returns true when there is no horizontal motion, the
        /// actor is airborne, or a teleport is eligible.
        /// </summary>
        protected bool CustomRunMotionTick(UpdateContext updateContext, ref Point motion, bool usesInput)
        {
            if (this.runXReversed)
            {
                motion.X = -motion.X;
            }
            if (this.MoveHorizontalByInput(updateContext, motion, false))
            {
                return true;
            }
            if (motion.X != 0 && OnGround && updateContext.GameState.TryGetEligibleTeleportForAmbulator(this, updateContext) == null)
            {
                // X of the first column just past the leading edge. Example: at X 100 with
                // physicsStartX -8 and physicsEndX 8, facing left checks 91 and facing right
                // checks 108.
                int relativeFrontX = this.facingLeft ? this.position.X + this.animationSet.physicsStartX - 1 : this.position.X + this.animationSet.physicsEndX;
                Actor colliderInColumn = updateContext.physics.FindTypedColliderInColumn<Actor>(relativeFrontX, this.position.Z, this.position.Y, this.position.Y + this.animationSet.physicsHeight, this);
                IHittable hittable = colliderInColumn as IHittable;
                if (hittable != null && hittable.IsTargetFor(this, updateContext))
                {
                    TransformedMaskData alphaMask = this.GetAlphaMask();
                    // Deals 1 damage with bumping enabled, using its own alpha mask as both masks.
                    hittable.TryTakeImpact(updateContext, this.CurrentFrame.triggers, alphaMask, alphaMask, this, 1, true);
                }
                Weapon weapon = colliderInColumn as Weapon;
                // A weapon that is not heavy does not end the run, so the loop keeps trying to
                // move.
                if (weapon != null && !weapon.IsHeavy)
                {
                    return true;
                }
                SetState<RunningHitState>(updateContext);
                return false;
            }
            return true;
        }

        public class RunningHitState : State { }

        protected void State_RunningHit_BeginState(UpdateContext updateContext, State previousState)
        {
            redFlashFrames = 3;
            updateContext.PlayCueWorld(!string.IsNullOrWhiteSpace(animationSet.cue) ? animationSet.cue : CueName.DefaultImpactSound, this);
            SetAnimation(new TagSet(Symbols.Hit), updateContext);
        }

        void State_RunningHit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Flee is only requested when the controller is a CivilianController; the general
                // state is entered either way.
                CivilianController civilianController = controller as CivilianController;
                if (civilianController != null)
                {
                    civilianController.Flee(updateContext, this);
                }
                GoToGeneralState(updateContext);
            }
        }
    }
}
