/*
 * A falling projectile run as a three-state machine: Attack moves to Land on touching ground, or
 * to Fall when its animation ends; Fall goes to Land, or is destroyed when its animation finishes;
 * Land is destroyed when its animation finishes. In every state it tries each tick to hit
 * something with the owner's projectile damage and the same hitByContinuousEffect list, and
 * applies gravity through MoveTryFallToGround. Update separately moves it by the animation's
 * per-tick position delta.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Projectiles
{
	public class GangUpProjectile : PhysicsActor, ISpecialProjectile, IDamageSource
	{
        public Character Owner { get; private set; }
        public StateProvider.State DamageSource { get; private set; }

        /// <summary>
        /// Shared by all three states, so the actors recorded here carry over when the state
        /// changes.
        /// </summary>
        public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public GangUpProjectile(AnimationSet animationSet) : base(animationSet) { }

        public static GangUpProjectile Create(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position p, int i)
        {
            AnimationSet animationSet;

            // Values 0 to 2 pick a specific set; any other index, including negatives, falls
            // through to the default set.
            switch (i)
            {
                case 0: animationSet = updateContext.GameState.definitions.gangUpProjectileIvan; break;
                case 1: animationSet = updateContext.GameState.definitions.gangUpProjectileTex; break;
                case 2: animationSet = updateContext.GameState.definitions.gangUpProjectileRocco; break;
                default: animationSet = updateContext.GameState.definitions.gangUpProjectileOtis; break;
            }

            // Starts at rest and off the ground, facing like the owner; owner must not be null,
            // since its facing is read here.
            GangUpProjectile gup = new GangUpProjectile(animationSet)
            {
                position = p,
                facingLeft = owner.facingLeft,
                Owner = owner,

                velocityX = new PackedVelocity(0),
                velocityY = new PackedVelocity(0),
                onGround = false,
                DamageSource = damageSource,
            };

            gup.SetState<AttackState>(updateContext);

            return gup;
        }

        protected class AttackState : State { }

        protected class FallState : State { }

        protected class LandState : State { }

        /// <summary>
        /// Any ground hit reported by the base physics switches to Land.
        /// </summary>
        protected override bool OnHitGround(UpdateContext updateContext)
        {
            this.SetState<LandState>(updateContext);
            return true;
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers,
                definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX,
                animationSet.physicsEndX,
                GetRenderPosition(sp),
                CurrentFrame.shadowOffset,
                facingLeft);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            Position positionDelta = currentAnimation.PositionDeltaThisTick();
            // X is multiplied by DirectionX so the delta follows the facing.
            positionDelta.X *= DirectionX;

            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, null);
            CharacterPhysics.TryMove(ref cpi, updateContext.physics, positionDelta, currentAnimation.CurrentFrame.SnapToGround, ref position, false);
        }

        /// <summary>
        /// Applies one tick of vertical motion and returns true only when it ends on the ground.
        /// While velocity is positive it rises: if Y plus height grew, the ceiling over its X span
        /// is queried, and a lower ceiling pins Y under it and zeroes velocity; rising always
        /// returns false. Otherwise, when above ground it moves by velocity and, on reaching or
        /// passing the ground, snaps to it and stops: Y 10 moving to -3 over ground 0 ends at 0 and
        /// returns true. At or below ground it just stops.
        /// </summary>
        public Boolean MoveTryFallToGround(UpdateContext updateContext, Int32 gravity256)
        {
            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, this);

            if (velocityY.Velocity256 > 0)
            {
                int oldBottomY = position.Y + cpi.height;
                position.Y = velocityY.Update(position.Y, gravity256);
                int newBottomY = position.Y + cpi.height;

                if (newBottomY > oldBottomY)
                {
                    int ceilingHeight = updateContext.physics.GetCeilingHeightInXRange(position.X + cpi.startX,
                        position.X + cpi.endX, position.Z, oldBottomY, newBottomY, this);

                    if (ceilingHeight < newBottomY)
                    {
                        position.Y = ceilingHeight - cpi.height;
                        velocityY.Reset();
                    }
                }
                return false;
            }

            int groundHeight = CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, position, false);

            if (position.Y > groundHeight)
            {
                position.Y = velocityY.Update(position.Y, gravity256);

                if (position.Y <= groundHeight)
                {
                    position.Y = groundHeight;
                    velocityY.Reset();

					return true;
                }
            }
            else
            {
                velocityY.Reset();
                return true;
            }
            return false;
        }

        void State_Attack_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Empty), updateContext);
        }

        private void State_Attack_Update(UpdateContext updateContext)
        {
            CombatFunctions.TryHitSomething(this, updateContext, Owner, Owner.GetProjectileDamage(this, updateContext), this.hitByContinuousEffect);

            // Landing takes priority, and the return skips this tick's animation-done check.
            if (MoveTryFallToGround(updateContext, -40))
            {
                this.SetState<LandState>(updateContext);
                return;
            }

            // If the attack animation finishes in the air, it keeps falling in Fall.
            if (currentAnimation.Done)
            {
                this.SetState<FallState>(updateContext);
            }
        }

        void State_Fall_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.GangUpFall), updateContext);
        }

        private void State_Fall_Update(UpdateContext updateContext)
        {
            CombatFunctions.TryHitSomething(this, updateContext, Owner, Owner.GetProjectileDamage(this, updateContext), this.hitByContinuousEffect);

            if (MoveTryFallToGround(updateContext, -40))
            {
                this.SetState<LandState>(updateContext);
                return;
            }

            // A Fall animation that finishes before landing destroys the projectile in the air.
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        void State_Land_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.GangUpLand), updateContext);
        }

        private void State_Land_Update(UpdateContext updateContext)
        {
            CombatFunctions.TryHitSomething(this, updateContext, Owner, Owner.GetProjectileDamage(this, updateContext), this.hitByContinuousEffect);

            // Gravity still runs so it stays on the ground; the landed result is not needed here.
            MoveTryFallToGround(updateContext, -40);

            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }
	}
}
