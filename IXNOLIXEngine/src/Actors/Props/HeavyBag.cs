/*
 * A punching bag prop that swings to one side when hit and, while it swings, strikes any other
 * actor its drawn pixels overlap. OnHit picks the left or right hit state from the attacker's
 * facing. Each hit state's update calls TryHitSomething until its animation finishes, then the bag
 * returns to idle. hitByContinuousEffect is shared by OnHit, the hit states and idle: it holds the
 * attacker and everyone already struck during the current swing, and it is emptied when idle
 * begins.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;
using IXNOLIX.Engine.Story;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Props
{
    public class HeavyBag : Prop
    {
        /// <summary>
        /// Actors already struck this swing. Every strike checks this list first so nobody is hit
        /// twice, and only State_Idle_BeginState clears it.
        /// </summary>
        private readonly List<Actor> hitByContinuousEffect = new List<Actor>();
        public HeavyBag(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }
        private class HitLeftState : StateProvider.State
        {
        }
        private class HitRightState : StateProvider.State
        {
        }

        public override bool JigglesWhenHit
        {
            get
            {
                return false;
            }
        }
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            // The guard keeps repeated hits during one swing from adding the same attacker again.
            if (!hitByContinuousEffect.Contains(attacker))
                hitByContinuousEffect.Add(attacker);

            if (attacker.facingLeft)
                SetState<HitLeftState>(updateContext, true);
            else
                SetState<HitRightState>(updateContext, true);

            // Only player hits count toward the tracker, and only when this context has a tracker.
            if (attacker.IsPlayer && updateContext.achievementTracker != null)
                updateContext.achievementTracker.RegisterHeavyBagHit(attacker.GetPlayerIndex());
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            if (animationSet.shadowLayers != null)
            {
                base.RegisterShadow(shadowCasterList, definitions, sp);
            }
            else
            {
                // A bag with no shadow layers of its own borrows the character shadow and spreads
                // it over its own physics X range.
                shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
            }
        }

        #region States

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            hitByContinuousEffect.Clear();
            SetAnimation(TagSet.Empty, updateContext);
        }


        private void State_HitLeft_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.HitLeft), updateContext);

            // This offset matches the swung-left artwork. State_HitLeft_EndState adds back +4/+1,
            // so each begin/end pair leaves the bag at its resting position.
            position.X -= 4;
            position.Y -= 1;
        }

        private void State_HitLeft_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            if (currentAnimation.Done)
                SetState<IdleState>(updateContext);
        }

        private void State_HitLeft_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            position.X += 4;
            position.Y += 1;
        }


        private void State_HitRight_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.HitRight), updateContext);

            // The right swing is offset by +11/+1 and reversed by State_HitRight_EndState, the
            // same pairing as the left swing.
            position.X += 11;
            position.Y += 1;
        }

        private void State_HitRight_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            if (currentAnimation.Done)
                SetState<IdleState>(updateContext);
        }

        private void State_HitRight_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            position.X -= 11;
            position.Y -= 1;
        }

        #endregion
        /// <summary>
        /// The attack area is the bag's current alpha mask, so the hit zone follows the swinging
        /// frame. Each candidate must be another actor that passes its own IsInAttackZRangeOf test
        /// against the bag and is not already listed. When the masks collide, a hittable actor
        /// takes impact and a Character is knocked down.
        /// </summary>
        private void TryHitSomething(UpdateContext updateContext)
        {
            TransformedMaskData attackMask = GetAlphaMask();

            foreach (var actor in updateContext.GameState.actors)
            {
                if (actor != this &&
                    actor.IsInAttackZRangeOf(this) &&
                    !hitByContinuousEffect.Contains(actor))
                {
                    TransformedMaskData hitMask = actor.GetMask(Symbols.Hit);

                    IHittable hittable = actor as IHittable;
                    if (hittable != null && attackMask.CollidesWith(hitMask))
                    {
                        hitByContinuousEffect.Add(actor);

                        hittable.TryTakeImpact(updateContext, CurrentFrame.triggers, attackMask, hitMask, this, 1, true);
                    }


                    Character character = actor as Character;
                    if (character != null && attackMask.CollidesWith(hitMask))
                    {
                        hitByContinuousEffect.Add(character);

                        character.KnockDown(updateContext, this);

                    }


                }
            }
        }
    }
}
