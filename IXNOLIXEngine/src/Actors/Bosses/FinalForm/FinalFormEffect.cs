/*
 * Defines two short-lived effects for the final boss form, both taking their animations from the
 * doctorDFinalFormEffects set. The ground pound effect registers a forced draw order against every
 * actor, shakes the screen on frames tagged Shake, and on each update tries to hit actors through
 * CombatFunctions, collecting the actors it hits in a list. When its animation finishes after at
 * least one actor was hit, it marks its owning arm successful. The laser effect adds only its tag
 * and a factory. Each static Create fills in fields before calling Initialize, which positions the
 * effect and picks the animation from the TagSet override.
 */
using System.Collections.Generic;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Bosses.FinalForm
{
    public class FinalFormGroundPound : SimpleEffect, IDamageSource
    {
        /// <summary>
        /// Exposed through DamageSource to satisfy IDamageSource.
        /// </summary>
        private StateProvider.State damageSource;
        private FinalFormArm arm;

        /// <summary>
        /// Shared by all instances; SimpleEffect.Initialize reads the TagSet property to choose the
        /// animation, so this tag decides what plays.
        /// </summary>
        private static readonly TagSet EffectTags = new TagSet(Symbols.GroundPound);

        public FinalFormGroundPound(AnimationSet animationSet) : base(animationSet) { }

        public override TagSet TagSet { get { return EffectTags; } }
        
        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            foreach (var actor in readOnlyGameState.actors)
            {
                // Adds a forced ordering between this effect and each actor in the game state
                // before the normal registration in the base call.
                sortedDrawList.ForceDrawOrderDeferred(this, 0, actor, 0);
            }

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        /// <summary>
        /// Kept across updates and passed to every TryHitSomething call; its Count below decides
        /// whether the pound connected.
        /// </summary>
        readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public override void Update(UpdateContext updateContext)
        {
            // The base ticks the animation first, so CurrentFrame and Done below describe this
            // tick. On the last frame the base also calls Destroy, and the rest of this method
            // still runs in that update.
            base.Update(updateContext);

            if (CurrentFrame.triggers != null && CurrentFrame.triggers.Contains(Symbols.Shake))
            {
                updateContext.GroundThumpScreenShake();
            }

            // GetDamage returns 0 in this class.
            CombatFunctions.TryHitSomething(this, updateContext, null, GetDamage(updateContext), hitByContinuousEffect, true, true, true);

            // arm is null when Create was given no owner, so the success flag is then skipped.
            if (hitByContinuousEffect.Count > 0 && this.currentAnimation.Done && arm != null)
            {
                arm.successful = true;
            }
        }

        /// <summary>
        /// Always true, so depth (Z) never rules out a hit from this effect.
        /// </summary>
        public override bool IsInAttackZRangeOf(Actor actor)
        {
            return true;
        }

        public virtual short GetDamage(UpdateContext updateContext)
        {
            return 0;
        }
        
        /// <summary>
        /// arm and damageSource are set before Initialize, which places the effect relative to the
        /// owner by the given offsets.
        /// </summary>
        public static FinalFormGroundPound Create(UpdateContext updateContext, FinalFormArm owner, StateProvider.State damageSource, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new FinalFormGroundPound(updateContext.Definitions.doctorDFinalFormEffects);
            effect.arm = owner;
            effect.damageSource = damageSource;
            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);
            return effect;
        }

        public StateProvider.State DamageSource
        {
            get { return damageSource; }
        }
    }
    
    public class FinalFormLaserEffect : SimpleEffect
    {
        private static readonly TagSet EffectTags = new TagSet(Symbols.Laser);

        public FinalFormLaserEffect(AnimationSet animationSet) : base(animationSet) { }

        public override TagSet TagSet { get { return EffectTags; } }
        
        public static FinalFormLaserEffect Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new FinalFormLaserEffect(updateContext.Definitions.doctorDFinalFormEffects);
            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);
            return effect;
        }
    }
}
