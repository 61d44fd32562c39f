/*
 * Provides the firing flash for a Harrier owner and spawns its bullets. Create puts it in the idle
 * state on the last frame of the firing animation, and StartFiring and StopFiring switch between
 * idle and firing. While firing, it copies the owner's muzzle attachment position and facing each
 * tick. Each Attack trigger in the animation spawns a pair of bullets.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Sorting;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Effects
{
    public sealed class MuzzleFlash : Actor
    {
        public static readonly TagSet TagSet = new TagSet(Symbols.Firing);

        /// <summary>
        /// Assigned only in Create; the firing state reads the owner's current frame, position and
        /// facing.
        /// </summary>
        private Harrier owner;

        public MuzzleFlash(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public static MuzzleFlash Create(UpdateContext updateContext, Harrier owner)
        {
            var flash = new MuzzleFlash(updateContext.Definitions.effects);
            flash.owner = owner;
            flash.StopFiring(updateContext);

            return flash;
        }

        public void StartFiring(UpdateContext updateContext)
        {
            this.SetState<FiringState>(updateContext);
        }

        public void StopFiring(UpdateContext updateContext)
        {
            this.SetState<IdleState>(updateContext);
        }

        #region States

        public class IdleState : StateProvider.State {}
        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(TagSet, updateContext);
            // Jumping to the final frame leaves the idle animation at its end instead of replaying
            // it.
            this.currentAnimation.frame = this.currentAnimation.animation.FrameCount - 1; // end of anim
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
        }

        /// <summary>
        /// Each bullet receives this state, which carries base damage 10.
        /// </summary>
        private class FiringState : StateProvider.State, IDoDamage
        {
            // IDoDamage impl
            public byte BaseDamage => 10;
        }
        private void State_Firing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(TagSet, updateContext);
        }

        private void State_Firing_Update(UpdateContext updateContext)
        {
            var muzzlePosition = owner.CurrentFrame.outgoingAttachments.GetBaseFallback().position;

            this.position = owner.position + muzzlePosition;
            this.facingLeft = owner.facingLeft;
        }

        private void State_Firing_AnimationTriggers(System.Collections.Generic.List<string> triggers, UpdateContext updateContext)
        {
            // hack so we don't clash with the harrier's position
            var firingPosition = this.position;
            // The net shift is 50 up in Y and 60 back in Z from the flash position.
            firingPosition.Y += 60;
            firingPosition.Z -= 60;
            firingPosition.Y -= 10;

            if (triggers.Contains(Symbols.Attack))
            {
                // two bullets
                var pos1 = firingPosition;
                // Example: a flash at X 100 spawns bullets at X 91 and 109, both facing the same
                // way as the flash.
                pos1.X -= 9;
                updateContext.Spawn(new HarrierBullet(updateContext, this, this.GetState<FiringState>(), pos1, this.facingLeft));
                var pos2 = firingPosition;
                pos2.X += 9;
                updateContext.Spawn(new HarrierBullet(updateContext, this, this.GetState<FiringState>(), pos2, this.facingLeft));
            }
        }
        #endregion
    }
}
