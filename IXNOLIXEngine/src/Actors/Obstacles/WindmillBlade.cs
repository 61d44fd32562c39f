/*
 * Obstacle actor that, on every update, asks CombatFunctions.TryHitSomething to hit actors within
 * range 1, passing a shared list of actors already hit; that list is emptied whenever the
 * animation is back at its first frame and tick.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using System;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Obstacles
{
    public class WindmillBlade : Actor
    {
        const int windmillAttackRange = 1;
        public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public WindmillBlade(AnimationSet animationSet) : base(animationSet)
        {
        }

        public WindmillBlade(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            //if we're on the first tick of this animation, we are restarting it, so clear our hit list.
            if (this.currentAnimation.frame == 0 && this.currentAnimation.tick == 0)
            {
                this.hitByContinuousEffect.Clear();
            }
            CombatFunctions.TryHitSomething(this, updateContext, null, windmillAttackRange, hitByContinuousEffect);
        }

        public override bool IsInAttackZRangeOf(Actor actor)
        {
            // Z must differ by less than 1: Z 5 against 5 passes, against 6 does not.
            return Math.Abs(actor.position.Z - this.position.Z) < 1;
        }
    }
}
