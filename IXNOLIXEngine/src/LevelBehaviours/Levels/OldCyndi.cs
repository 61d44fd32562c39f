/*
 * Defines a named walking NPC built on Ambulator, with talking and angry states alongside the idle
 * state it enters when built from a Thing. Its name is the Cyndi string in the current game
 * language. Wander hands control to a new DocileController, restarts IdleState and then gives the
 * controller a random goal, in that order. AngryState plays once and returns to IdleState.
 */
using Microsoft.Xna.Framework;

using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class OldCyndi : Ambulator, IHaveAName
    {
        public string Name { get; set; }

        public OldCyndi(AnimationSet animationSet)
            : base(animationSet)
        {

        }


        public OldCyndi(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            this.Name = updateContext.Definitions.GetSingleStringUppercase(new TagSet(Symbols.Cyndi, Symbols.Name), updateContext.GameState.language);

            this.SetState<IdleState>(updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {

            var rPos = GetRenderPosition(sp);
            // Casts the shared character shadow across the animation set's physics X range, at the
            // smoothed render position.
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX, animationSet.physicsEndX, rPos, CurrentFrame.shadowOffset, facingLeft);
        }

        public void Wander(UpdateContext updateContext)
        {
            // Each call builds a new controller and replaces whatever controller the actor had
            // before.
            var controller = new DocileController(this);
            this.controller = controller;
            SetState<IdleState>(updateContext);
            controller.SetRandomGoal(updateContext);

        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        public class TalkingState : StateProvider.State { }
        private void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Talking), updateContext);
        }
        private void State_Talking_Update(UpdateContext updateContext)
        {

        }

        public class AngryState : StateProvider.State { }
        private void State_Angry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Angry), updateContext);
        }
        private void State_Angry_Update(UpdateContext updateContext)
        {
            // Angry runs once, and when its animation is Done the actor goes back to idle.
            if (this.currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }
    }
}
