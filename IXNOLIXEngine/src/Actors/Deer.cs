/*
 * Deer actor that stays idle until a living, grounded character comes near along X. It then
 * switches to a scared state, plays the Scared animation and destroys itself when that animation
 * finishes.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public class Deer : Actor
    {
        public Deer(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        /// <summary>
        /// A deer placed from level data starts in the idle state.
        /// </summary>
        public Deer(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.SetState<IdleState>(updateContext);
        }
        
        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            var closestCharacter = Navigation.NavigationHelpers.GetClosestAliveCharacter(this, updateContext);
            // Only the X gap counts, and the reach is 45. A grounded character at X 140 scares a
            // deer at X 100 (gap 40), but one at X 150 does not. Z and height are ignored.
            if((closestCharacter != null) && closestCharacter.OnGround && (Math.Abs(closestCharacter.position.X - this.position.X) <= 30 + 15))
                this.SetState<ScaredState>(updateContext);
        }
        
        private class IdleState : State { }

        private void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            // An empty tag set picks the default animation.
            this.SetAnimation(new TagSet(), updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            
        }
        
        private class ScaredState : State { }

        private void State_Scared_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Scared), updateContext);
        }

        private void State_Scared_Update(UpdateContext updateContext)
        {
            // Removal waits for the Scared animation to finish, so the whole animation is seen.
            if (currentAnimation.Done)
                updateContext.Destroy(this);
        }
    }
}
