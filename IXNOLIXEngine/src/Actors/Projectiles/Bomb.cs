/*
 * A projectile that flies under physics and damages whatever it reaches on animation frames tagged
 * with the attack trigger. It can switch to an exploding state, which plays the explode animation,
 * makes further hit attempts and destroys the actor once that animation is done. Damage comes from
 * the owning character when there is one. Otherwise it comes from the damage source state or a
 * default. The list hitByContinuousEffect is passed to every hit attempt and is emptied by
 * clear-effect triggers during the explosion. The prediction methods write into an AI danger
 * buffer by simulating the flight and, when that simulation reports a hit, the explosion
 * animation.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.AI;
using static IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Bomb : PhysicsActor, IDodgableActor, IDamageSource
    {
        public State DamageSource { get; protected set; }
        public Character Owner { get; protected set; }
        public virtual bool CanBeBlocked { get { return false; } }

        /// <summary>
        /// Shared list handed to every hit attempt, in both flight and explosion; only the
        /// exploding state's clear-effect triggers empty it.
        /// </summary>
        public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public Bomb(AnimationSet animationSet, Character owner, State damageSource)
            : base(animationSet)
        {
            this.Owner = owner;
            this.DamageSource = damageSource;
        }

        /// <summary>
        /// Facing is copied from the owner before the velocity is built, so DirectionX here reads
        /// the facing just set; horizontal speed is given as a value times 256.
        /// </summary>
        public Bomb(
            AnimationSet animationSet,
            Character owner,
            State damageSource,
            UpdateContext updateContext,
            int offsetX, int offsetY,
            int velocityX256, int velocityY256
        )
            : this(animationSet, owner, damageSource)
        {
            SetPositionAndFacingFor(owner, offsetX, offsetY);

            this.velocityX = new PackedVelocity(velocityX256 * DirectionX);
            this.velocityY = new PackedVelocity(velocityY256);

            SetState<BallisticState>(updateContext);
        }

        public void SetPositionAndFacingFor(Actor owner, int offsetX, int offsetY)
        {
            this.facingLeft = owner.facingLeft;
            // Only X is mirrored: owner at X 100 facing left with offsetX 20 gives X 80, and Z is
            // taken unchanged from the owner.
            this.position = owner.position + new Position(offsetX * (owner.facingLeft ? -1 : 1), offsetY, 0);
        }

        public override bool FaceDirectionOfTravel { get { return true; } }

        protected virtual short DefaultDamage { get { return 2; } }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // An exploding bomb casts no shadow.
            if (CurrentState is ExplodingState)
                return;

            base.RegisterShadow(shadowCasterList, definitions, sp);
        }

        public virtual bool ExplodesOnGround { get { return false; } }
        /// <summary>
        /// With ExplodesOnGround, landing marks the bomb grounded and starts the explosion,
        /// returning true without the base reaction; otherwise the base physics handling applies.
        /// </summary>
        protected override bool OnHitGround(UpdateContext updateContext)
        {
            if (ExplodesOnGround)
            {
                onGround = true;
                SetState<ExplodingState>(updateContext);
                return true;
            }
            return base.OnHitGround(updateContext);
        }

        public virtual bool AllowDownedHits { get { return true; } }

        protected void TryHitSomething(UpdateContext updateContext, short damage)
        {
            CombatFunctions.TryHitSomething(
                this, updateContext, Owner, damage, hitByContinuousEffect, allowDownedHits: AllowDownedHits
            );
        }

        protected class ExplodingState : State { }

        void State_Ballistic_Update(UpdateContext updateContext)
        {
            // In flight, damage is attempted only on frames whose triggers include Attack; an
            // ownerless bomb uses GetOwnerlessDamage.
            if (CurrentFrame.triggers != null && CurrentFrame.triggers.Contains(Symbols.Attack))
                TryHitSomething(updateContext, Owner != null ? Owner.GetProjectileDamage(this, updateContext) : GetOwnerlessDamage());

            base.State_Ballistic_Update(updateContext);
        }

        short GetOwnerlessDamage()
        {
            // A damage source that implements IDoDamage supplies its BaseDamage; anything else,
            // including null, gives DefaultDamage, which is 2 unless a subclass overrides it.
            var idd = DamageSource as IDoDamage;
            return idd != null ? idd.BaseDamage : DefaultDamage;
        }

        protected void State_Exploding_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Explode), updateContext);
        }

        protected void State_Exploding_Update(UpdateContext updateContext)
        {
            // Unlike flight, an ownerless explosion uses DefaultDamage directly and ignores the
            // damage source's base damage.
            if (CurrentFrame.triggers != null && CurrentFrame.triggers.Contains(Symbols.Attack))
                TryHitSomething(updateContext, Owner != null ? Owner.GetProjectileDamage(this, updateContext) : DefaultDamage);

            // The actor is removed once the explode animation completes.
            if (currentAnimation.Done)
                updateContext.Destroy(this);
        }

        protected void State_Exploding_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // Emptying the shared list resets what later Attack frames of the explosion pass to
            // CombatFunctions.
            if (CurrentFrame.triggers.Contains(Symbols.ClearEffect) || CurrentFrame.triggers.Contains(Symbols.ClearEffectNoImpact))
            {
                hitByContinuousEffect.Clear();
            }

            if (triggers.Contains(Symbols.Shake))
                updateContext.ScreenShake();

            if (triggers.Contains(Symbols.GroundSmash))
                updateContext.GroundThumpScreenShake();
        }

        public virtual unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            // Uses a default horizon of 45 frames.
            GetMovePrediction(updateContext, tickOffset, 45, dangerBuffer, aim);
        }

        public unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, int framesToPredict, byte* dangerBuffer, AimSetup* aim)
        {
            // Outside physics states, or when idle, the current animation is replayed in place
            // rather than simulating motion.
            if (!(CurrentState is PhysicsState) || CurrentState is IdleState)
            {
                MovePrediction.GetPredictionForEffectAnimation(currentAnimation, new PredictionStart(position, facingLeft, tickOffset), dangerBuffer, aim);
                return;
            }

            PredictionStart ps = new PredictionStart(position, facingLeft, tickOffset);

            bool explodes = ExplodesOnGround;

            // ps is passed by ref so that, after a reported hit, the explosion prediction starts
            // from where the simulation ended.
            bool didHit = PredictPhysics(ref ps, velocityX, velocityY,
                onGround, CurrentState is FlyingState,
                CoefficientOfRestitution256, GroundFriction256, framesToPredict,
                0, explodes, currentAnimation, GroundHeight(updateContext.physics), dangerBuffer, aim);

            //If the ball explodes, do a prediction
            if (didHit)
                MovePrediction.GetPredictionForEffectAnimation(animationSet[Symbols.Explode], ps, dangerBuffer, aim);
        }

        /// <summary>
        /// Static form for a bomb not yet spawned: starts airborne and not flying, with the
        /// Ballistic animation. It passes 204 and 254 where the instance call passes
        /// CoefficientOfRestitution256 and GroundFriction256, and it simulates 45 frames.
        /// </summary>
        public static unsafe void Predict(AnimationSet animationSet, bool explodesOnGround, PredictionStart start, int groundY, int velocityX256, int velocityY256, byte* dangerBuffer, AimSetup* aim)
        {
            var ps = start;

            bool didHit = PredictPhysics(ref ps,
                new PackedVelocity(velocityX256), new PackedVelocity(velocityY256),
                false, false, 204, 254, 45,
                0, explodesOnGround, new AnimationPlayer(animationSet[Symbols.Ballistic]), groundY, dangerBuffer, aim);

            if (didHit)
                MovePrediction.GetPredictionForEffectAnimation(animationSet[Symbols.Explode], ps, dangerBuffer, aim);
        }
    }
}
