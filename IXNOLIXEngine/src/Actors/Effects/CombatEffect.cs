/*
 * Base for short-lived attack effects that belong to a Character and deal damage while their
 * animation plays. Each update advances the animation; once it is done the effect destroys itself
 * and calls OnEffectCompleted. Otherwise it computes damage from the owner and tries to hit
 * something, passing the same hitByContinuousEffect list every tick. Effects cast no shadow, and
 * AI move prediction reads their current animation.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.AI;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Effects
{
    public abstract class CombatEffect : SimpleEffect, IDodgableActor, IDamageSource
    {
        public Character Owner { get; protected set; }
        public State DamageSource { get; protected set; }
        public virtual bool CanBeBlocked { get { return true; } }

        /// <summary>
        /// Kept for the effect's whole life and handed to CombatFunctions on every tick.
        /// </summary>
        public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public CombatEffect(AnimationSet animationSet, Character owner, State damageSource) : base(animationSet)
        {
            Owner = owner;
            DamageSource = damageSource;
        }

        public CombatEffect(AnimationSet animationSet, Character owner, State damageSource, UpdateContext updateContext, int offsetX, int offsetY) : this(animationSet, owner, damageSource)
        {
            SetPositionAndFacingFor(owner, offsetX, offsetY);
            AnimationDidChange(updateContext);
        }

        public CombatEffect(AnimationSet animationSet, Character owner, State damageSource, UpdateContext updateContext, string animationTag, int offsetX, int offsetY) : this(animationSet, owner, damageSource)
        {
            SetPositionAndFacingFor(owner, offsetX, offsetY);
            SetAnimationSingleTag(animationTag, updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
        }

        public override void Initialize(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            base.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);
            // Initialize can replace the owner; an owner that is not a Character leaves Owner
            // null, and GetDamage then returns 0.
            Owner = owner as Character;
        }

        public virtual short GetDamage(UpdateContext updateContext)
        {
            if (this.Owner == null)
                return 0;
            return this.Owner.GetProjectileDamage(this, updateContext);
        }

        public override void Update(UpdateContext updateContext)
        {
            this.TickAnimation(updateContext);
            // Destruction and the completion hook happen on the tick the animation finishes, and
            // that tick makes no hit attempt.
            if (this.currentAnimation.Done)
            {
                updateContext.Destroy(this);
                OnEffectCompleted();
                return;
            }

            short damage = GetDamage(updateContext);
            CombatFunctions.TryHitSomething(this, updateContext, Owner, damage, hitByContinuousEffect, false, false, true);
        }

        public virtual void OnEffectCompleted()
        {
        }

        public unsafe virtual void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            // Prediction starts from the effect's current position and facing, offset by
            // tickOffset ticks; subclasses can shift this start.
            MovePrediction.GetPredictionForEffectAnimation(currentAnimation, new PredictionStart(position, facingLeft, tickOffset), dangerBuffer, aim);
        }
    }
}
