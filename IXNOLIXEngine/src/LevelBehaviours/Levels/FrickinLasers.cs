/*
 * Implements a laser hazard that, on every update, tests its current attack mask against the hit
 * masks of other actors in attack Z range, and only then runs the base update. An actor the mask
 * collides with receives an impact through IHittable, and a Character is also electrocuted. Each
 * actor that is struck is kept in hitByContinuousEffect and skipped after that; the list is
 * cleared only when IdleState ends. Whenever DutyCycle(240) is true, the actor is forced back into
 * IdleState, with true passed to SetState.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class FrickinLasers : Actor
    {
        public FrickinLasers(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public FrickinLasers(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }

        public override void Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            base.Update(updateContext);

            if (updateContext.DutyCycle(240))
            {
                SetState<IdleState>(updateContext, true);
            }
        }

        private readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        void TryHitSomething(UpdateContext updateContext)
        {
            var mask = GetMask(Symbols.Attack);
            // Frames without valid attack mask data hit nothing, so the animation decides when the
            // beam is live.
            if (!mask.maskData.Valid) return;

            foreach (var a in updateContext.GameState.actors)
            {
                if (a != this && IsInAttackZRangeOf(a))
                {
                    // Actors already in the list are skipped, so each takes at most one impact and
                    // one electrocution until the list is cleared.
                    if (!this.hitByContinuousEffect.Contains(a))
                    {
                        var hitMask = a.GetMask(Symbols.Hit);
                        if (a is IHittable hittable)
                        {
                            if (mask.CollidesWith(hitMask))
                            {
                                this.hitByContinuousEffect.Add(a);
                                // Damage is fixed at 1, and the current frame's triggers are
                                // passed along with bumping enabled.
                                hittable.TryTakeImpact(updateContext, this.CurrentFrame.triggers, mask, hitMask, this, 1, shouldBump: true);
                            }
                        }
                        if(a is Character character)
                        {
                            if (mask.CollidesWith(hitMask))
                            {
                                this.hitByContinuousEffect.Add(character);
                                character.Electrocuted(updateContext, this);
                            }
                        }
                    }
                }
            }
        }

        class IdleState : StateProvider.State { }
        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Resets the animation with an empty tag set each time IdleState begins.
            ResetAnimation(TagSet.Empty, updateContext);
        }
        private void State_Idle_Update(UpdateContext updateContext)
        {
        }
        private void State_Idle_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            this.hitByContinuousEffect.Clear();
        }
    }
}
