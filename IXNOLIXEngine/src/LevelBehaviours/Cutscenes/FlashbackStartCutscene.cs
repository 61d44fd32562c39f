/*
 * Plays the first flashback-start animation over a flat midnight-green fill, playing any cue its
 * frames carry, and finishes when that animation is Done. After the level is drawn, the first
 * frame of the default animation is drawn on top as a fixed overlay.
 */
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class FlashbackStartCutscene : CutsceneBehaviour, IAmActZeroContent {
        private AnimationPlayer scenePlayer;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            scenePlayer = new AnimationPlayer(updateContext.Definitions.cutsceneFlashbackStart[new TagSet(Symbols.One)]);
        }

        protected override void SetCutscene(UpdateContext updateContext) {
        }

        public override void BeforeUpdate(UpdateContext updateContext) {
            base.BeforeUpdate(updateContext);
            // Here the player ticks before its cue is read, so the cue played belongs to the frame
            // just advanced to.
            scenePlayer.Tick();
            var cue = scenePlayer.CueThisTick();
            if (!string.IsNullOrWhiteSpace(cue)) {
                updateContext.PlayCueGlobal(cue, null);
            }
        }

        protected override bool IsCutsceneDone(UpdateContext updateContext) {
            return scenePlayer.Done;
        }

        public override void BeforeBackgroundDraw(CustomDrawContext drawContext) {
            // The fill is drawn first so that any area the animation frame leaves uncovered shows
            // a solid colour.
            drawContext.DrawFilledScreen(NESColors.MidnightGreen);
            scenePlayer.CurrentFrame.Draw(drawContext, Position.Zero, false);
        }

        public override void AfterDraw(CustomDrawContext drawContext) {
            // Drawn before base.AfterDraw, so anything the base draws ends up above this frame.
            drawContext.definitions.cutsceneFlashbackStart.DefaultAnimation.Frames[0].Draw(drawContext, Position.Zero, false);
            base.AfterDraw(drawContext);
        }
    }
}
