/*
 * An auto-shop NPC built either from a bare animation set or from a placed level thing; the
 * level-thing constructor names her and starts her in Idle. Each state's BeginState sets the
 * animation tagged with that state's name. Only BusyStart has an Update, which hands over to Busy.
 * Her shadow uses the shared character shadow.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    /// <summary>
    /// The auto shop's owner, an NPC whose states the level sets. Wake-up and busy-start play once;
    /// busy-start then goes on to busy.
    /// </summary>
    class Roxy : Actor, IHaveAName, IAmInterestingToTheCamera
    {
        /// <summary>
        /// Set from the localized string when built from a level thing; the animation-set
        /// constructor leaves it unset.
        /// </summary>
        public string Name { get; set; }

        public class IdleState : StateProvider.State { }
        public class TalkingState : StateProvider.State { }
        public class WakeUpState : StateProvider.State { public WakeUpState() : base(false) { } }
        public class BusyStartState : StateProvider.State { public BusyStartState() : base(false) { } }
        public class BusyState : StateProvider.State { }

        /// <summary>
        /// Sets neither a name nor a state.
        /// </summary>
        public Roxy(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public Roxy(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            // The single localized string tagged with both Roxy and Name, in upper case.
            this.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Roxy, Symbols.Name));
            this.SetState<IdleState>(updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // The shadow spans her animation set's physics width and follows her render position,
            // the current frame's shadow offset and her facing.
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX, animationSet.physicsEndX, this.GetRenderPosition(sp), this.CurrentFrame.shadowOffset, this.facingLeft);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        private void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Talking), updateContext);
        }

        private void State_WakeUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.WakeUp), updateContext);
        }

        private void State_BusyStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.BusyStart), updateContext);
        }

        private void State_BusyStart_Update(UpdateContext updateContext)
        {
            // Runs every update while in BusyStart, so Busy begins on the first tick after the
            // busy-start animation is done.
            if (this.currentAnimation.Done)
                this.SetState<BusyState>(updateContext);
        }

        private void State_Busy_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Busy), updateContext);
        }
    }
}
