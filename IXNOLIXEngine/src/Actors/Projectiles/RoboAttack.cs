/*
 * Runs a one-shot projectile effect with the same life cycle as McMan. Create enters Idle, which
 * sets a white flash counter to 6 and starts the animation, and the actor destroys itself once the
 * animation is done. On the throw-release trigger it spawns two RoboGrenades, at the current
 * frame's left and right attachment points. Both grenades share this actor's owner and damage
 * source. As an ISpecialProjectile it exposes the owning character through Owner.
 */
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;
using System;
using System.Collections.Generic;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class RoboAttack : Actor, ISpecialProjectile
    {
        public byte whiteFlashFrames;

        public Character owner;

        public StateProvider.State damageSource;

        public class IdleState : StateProvider.State { }

        public RoboAttack(AnimationSet animationSet) : base(animationSet) { }

        public RoboAttack(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public static RoboAttack Create(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft)
        {
            var animationSet = updateContext.Definitions.roboAttack;
            var ra = new RoboAttack(animationSet)
            {
                position = position,
                facingLeft = facingLeft,
                owner = owner,
                damageSource = damageSource,
            };
            ra.SetState<IdleState>(updateContext, false);

            return ra;
        }

        /// <summary>
        /// Read-only access to the owner field, required by ISpecialProjectile.
        /// </summary>
        public Character Owner { get { return owner; } }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            // The counter stops at 0; a byte decremented past zero would wrap to 255.
            if (whiteFlashFrames > 0)
                whiteFlashFrames--;
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            currentAnimation.CurrentFrame.Draw(drawContext, GetRenderPosition(sp), facingLeft, GetSelfColor());
        }

        public virtual Color GetSelfColor() { if (whiteFlashFrames != 0) return new Color(255, 255, 255, 0); else return Color.White; }

        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            whiteFlashFrames = 6;
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {
            // The check uses >= rather than one exact frame, so the counter is refilled on every
            // tick from frame 28 on. The actor therefore keeps flashing until the animation ends
            // and it is destroyed.
            if (currentAnimation.frame >= 28)
                whiteFlashFrames = 6;
            
            if (currentAnimation.Done)
                updateContext.Destroy(this);
        }

        void State_Idle_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // Each spawn point is the actor position plus the frame's named attachment offset,
                // with Y raised by 5.
                Position pleft = this.position + CurrentFrame.outgoingAttachments[Symbols.Left].position; pleft.Y += 5;
                Position pright = this.position + CurrentFrame.outgoingAttachments[Symbols.Right].position; pright.Y += 5;
                // One grenade is spawned per point, left first, both with the same owner and
                // damage source.
                updateContext.Spawn(RoboGrenade.Create(updateContext, owner, damageSource, pleft));
                updateContext.Spawn(RoboGrenade.Create(updateContext, owner, damageSource, pright));
            }
        }
    }
}
