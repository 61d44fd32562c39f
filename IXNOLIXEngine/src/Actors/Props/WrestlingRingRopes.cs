/*
 * Defines a rope prop that bounces when struck. A bounce knocks down every Character resting on
 * the ropes, then runs the bounce animation until it finishes and falls back to idle. The left and
 * right variants behave the same and differ only in type.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    #region RopeActors
    public class WrestlingRingRopes : Actor
    {
        public WrestlingRingRopes(AnimationSet animationSet)
            : base(animationSet) { }

        public WrestlingRingRopes(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext) { }

        /// <summary>
        /// The attacker is passed on to each knocked-down character. Standers are knocked down
        /// before the state change, so it happens on the same tick as the hit.
        /// </summary>
        public void BounceRopes(UpdateContext updateContext, Actor attacker) {
            // Knock down Characters standing on top of these propes
            TryKnockDownStanders(this, updateContext, attacker);

            // Enter a state in which we play the animation and have the ropes bounce
            SetState<BounceState>(updateContext);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // The ropes register as a mover so the physics keeps track of what stands on them,
            // which TryKnockDownStanders relies on.
            updateContext.physics.AddMover(this, animationSet, true, false, false, false);
        }

        // This platform only detects if a Character is standing on top of it,
        // and if they are it knocks them down.
        static void TryKnockDownStanders(Actor platform, UpdateContext updateContext, Actor attacker) {
            // Only Character instances are affected. Other actors stacked on the ropes are skipped
            // by the null check after the cast.
            foreach (Actor actor in updateContext.physics.GetStackChildren(platform)) {
                Character character = actor as Character;
                if (character != null)
                    character.KnockDown(updateContext, attacker);
            }
        }

        #region IdleState
        class IdleState : State { }
        void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }
        void State_Idle_Update(UpdateContext updateContext)
        { }
        #endregion

        #region BounceState
        class BounceState : State { }
        void State_Bounce_BeginState(UpdateContext updateContext, State previousState)
        {
            // Setting the Bounce tag restarts the rope animation from this state's start, so
            // calling BounceRopes again mid-bounce replays it.
            this.SetAnimation(new TagSet(Symbols.Bounce), updateContext);
        }
        void State_Bounce_Update(UpdateContext updateContext)
        {
            // The state only ends when the animation reports Done, so the bounce lasts exactly as
            // long as the Bounce animation.
            if (this.currentAnimation.Done)
                this.SetState<IdleState>(updateContext);
        }
        #endregion
        #endregion
    }
    #region SubClasses
    public class WrestlingRingRopesLeft : WrestlingRingRopes
    {
        public WrestlingRingRopesLeft(AnimationSet animationSet) : base(animationSet) { }

        public WrestlingRingRopesLeft(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }

    public class WrestlingRingRopesRight : WrestlingRingRopes
    {
        public WrestlingRingRopesRight(AnimationSet animationSet) : base(animationSet) { }

        public WrestlingRingRopesRight(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    #endregion
}
