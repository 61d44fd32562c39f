/*
 * Plays the flashback-end animation and pauses it at a Pause trigger while the flashback-end
 * dialogue and exit music play. Playback resumes once all dialogue has finished, and the cutscene
 * is done when the animation reports Done.
 */
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class FlashbackEndCutscene : CutsceneBehaviour, IAmActZeroContent {
        private bool paused;
        private AnimationPlayer player;

        protected override void SetCutscene(UpdateContext updateContext) {
            player = new AnimationPlayer(updateContext.Definitions.cutsceneFlashbackEnd.DefaultAnimation);
        }

        protected override bool IsCutsceneDone(UpdateContext updateContext) {
            return player.Done;
        }

        public override void BeforeUpdate(UpdateContext updateContext) {
            base.BeforeUpdate(updateContext);
            // Triggers are read before ticking, so they describe the frame currently on screen;
            // null means the frame has no triggers.
            var triggersThisTick = player.TriggersThisTick();
            // The !paused guard stops the same trigger from cueing the dialogue again while the
            // animation sits on that frame.
            if (!paused && triggersThisTick != null && triggersThisTick.Contains(Symbols.Pause)) {
                paused = true;
                CueSentences(updateContext, new TagSet(Symbols.FlashbackEnd));
                updateContext.GameState.SetMusicToCue(updateContext, CueName.CutsceneFlashbackExitMusic, player.animation);
            }

            if (paused && FinishedAllDialogue(updateContext)) {
                paused = false;
                updateContext.GameState.SetMusicToOff(); // if we don't do this, the level behaviour will STOP CUING DIALOGUE :(
            }

            // While paused, the player is neither ticked nor cued, so the frame with the Pause
            // trigger stays on screen. Unpausing and ticking happen in the same update, so the
            // player has moved past that frame before its triggers are read again.
            if (!paused) {
                string cue = player.CueThisTick();
                if (!string.IsNullOrWhiteSpace(cue)) {
                    updateContext.PlayCueGlobal(cue, null);
                }
                player.Tick();
            }
        }

        public override void BeforeBackgroundDraw(CustomDrawContext drawContext) {
            player.CurrentFrame.Draw(drawContext, Position.Zero, false);
        }
    }
}
