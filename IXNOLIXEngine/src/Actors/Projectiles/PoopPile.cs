/*
 * A hazard left where a bomb exploded. Create copies the bomb's position and facing and keeps the
 * bomb as owner, and PlayerIndex is read from that owner. While the idle animation is still
 * playing, each tick hands the pile to the combat helper with one list that persists across ticks.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class PoopPile : Actor, ICausedByPlayer
    {
        protected Poop owner;

        /// <summary>
        /// Only Create sets owner. A pile built from a Thing leaves owner null, so this getter
        /// needs a pile made through Create.
        /// </summary>
        public sbyte PlayerIndex { get { return this.owner.PlayerIndex; } }

        /// <summary>
        /// Nothing in this class clears this list, so its contents carry over across every tick of
        /// the idle animation.
        /// </summary>
        private readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public PoopPile(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public PoopPile(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }
        
        public static PoopPile Create(UpdateContext updateContext, Poop owner)
        {
            PoopPile poopPile = new PoopPile(updateContext.GameState.definitions.poopPile)
            {
                position = new Position(owner.position.X, owner.position.Y, owner.position.Z),
                facingLeft = owner.facingLeft,
                owner = owner
            };
            // The state is set after the initializer, so IdleState begins with position, facing
            // and owner already in place.
            poopPile.SetState<IdleState>(updateContext);
            return poopPile;
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            // Once the idle animation is done, the pile stops trying to hit but stays in place.
            if (!this.currentAnimation.Done)
            {
                CombatFunctions.TryHitSomething(this, updateContext, null, 0, this.hitByContinuousEffect, false, false, true);
            }
        }

        private class IdleState : StateProvider.State { }
    }
}
