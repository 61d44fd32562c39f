/*
 * Defines a named NPC with idle, talking, angry, shocked, shocked-end, happy and scared states,
 * and each state only sets its tagged animation when entered. AngryState is the only one that
 * moves on by itself, switching to TalkingState when its animation finishes; every other state
 * holds until something else sets a new state. Create spawns the actor through CharacterFactory
 * and puts it in IdleState, whereas the Thing constructor only looks up the name. The shadow comes
 * from definitions.characterShadow.
 */
using Microsoft.Xna.Framework;

using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class Merv : Actor, IHaveAName, IAmInterestingToTheCamera
    {
        /// <summary>
        /// Uppercase name looked up by tag.
        /// </summary>
        public string Name { get; set; }

        public class IdleState : StateProvider.State { }
        public class TalkingState : StateProvider.State { }
        public class AngryState : StateProvider.State { }
        public class ShockedState : StateProvider.State { }
        public class ShockedEndState : StateProvider.State { }
        public class HappyState : StateProvider.State { }
        public class ScaredState : StateProvider.State { }

        public Merv(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public Merv(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            // Here the name is looked up with the Merv symbol, whereas Create uses the animation
            // set's behaviour tag; this constructor sets no state.
            this.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Merv, Symbols.Name));
        }

        public static Merv Create(UpdateContext updateContext, Position position, bool facingLeft)
        {
            var c = CharacterFactory.Actor<Merv>(updateContext, position, updateContext.Definitions.merv);
            // Name, facing and position are all assigned after the factory call, and IdleState is
            // entered last, which gives the new actor its idle animation.
            c.Name = updateContext.GetSingleStringUppercase(new TagSet(c.animationSet.behaviour, Symbols.Name));
            c.facingLeft = facingLeft;
            c.position = position;
            c.SetState<IdleState>(updateContext);
            return c;
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // Shadow bounds span the animation set's physics X range and follow the smoothed
            // render position and the current frame's shadow offset.
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX, animationSet.physicsEndX, position: this.GetRenderPosition(sp),
                shadowOffset: this.CurrentFrame.shadowOffset, facingLeft: this.facingLeft);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }
        private void State_Idle_Update(UpdateContext updateContext)
        {

        }

        private void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Talking), updateContext);
        }
        private void State_Talking_Update(UpdateContext updateContext)
        {

        }

        private void State_Angry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Angry), updateContext);
        }
        private void State_Angry_Update(UpdateContext updateContext)
        {
            // Angry plays through once and then hands over to talking.
            if(this.currentAnimation.Done)
            {
                this.SetState<TalkingState>(updateContext);
            }
        }

        private void State_Shocked_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Shocked), updateContext);
        }
        /// <summary>
        /// Shocked and ShockedEnd have no exit of their own; each one lasts until another state is
        /// set on the actor.
        /// </summary>
        private void State_Shocked_Update(UpdateContext updateContext)
        {
        }
        private void State_ShockedEnd_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.ShockedEnd), updateContext);
        }
        private void State_ShockedEnd_Update(UpdateContext updateContext)
        {
        }

        private void State_Happy_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Happy), updateContext);
        }
        private void State_Happy_Update(UpdateContext updateContext)
        {

        }
        private void State_Scared_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Scared), updateContext);
        }
        private void State_Scared_Update(UpdateContext updateContext)
        {

        }
    }
}
