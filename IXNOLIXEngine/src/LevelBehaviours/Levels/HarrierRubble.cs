/*
 * Keeps a rubble actor undrawn and unanimated until Crash puts it in CrashingState. From then on
 * it is drawn, and its idle-tagged animation ticks on each update. When that animation finishes,
 * the story flag harrierCrashed is set once and the current frame counter is recorded. Shake
 * triggers in the animation shake the screen.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    public sealed class HarrierRubble : Actor
    {
        /// <summary>
        /// -1 means the crash has not been recorded yet; otherwise it holds GameState.frameCounter
        /// from the update that set harrierCrashed.
        /// </summary>
        int crashStartedAt = -1;

        public HarrierRubble(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public HarrierRubble(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {

        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            if (this.CurrentState is CrashingState)
            {
                base.Draw(drawContext, tag, sp);
            }
        }

        public override void Update(UpdateContext updateContext)
        {
            // The animation advances only while crashing, but the state handlers run on every
            // update.
            if(this.CurrentState is CrashingState)
            {
                TickAnimation(updateContext);
            }

            StateMethods.Update(this, updateContext);
        }

        public void Crash(UpdateContext updateContext)
        {
            this.SetState<CrashingState>(updateContext);
        }

        public class CrashingState : StateProvider.State { }
        private void State_Crashing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Idle), updateContext);
        }
        private void State_Crashing_Update(UpdateContext updateContext)
        {
            // Because both the -1 value and a false story flag are required, this runs at most
            // once, and not at all if harrierCrashed is already true.
            if (crashStartedAt == -1 && currentAnimation.Done && updateContext.GameState.storyProgress.harrierCrashed == false)
            {
                updateContext.GameState.storyProgress.harrierCrashed = true;
                crashStartedAt = updateContext.GameState.frameCounter;
            }
        }
        private void State_Crashing_AnimationTriggers(System.Collections.Generic.List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.Shake))
            {
                updateContext.GroundThumpScreenShake();
            }
        }
    }
}
