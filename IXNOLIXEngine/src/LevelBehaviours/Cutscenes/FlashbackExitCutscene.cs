/*
 * Shows the flashback-exit line as dialogue, centres its marquee text horizontally on the camera,
 * and ends the cutscene 90 frames after all dialogue has finished. BeforeUpdate records the first
 * frame at which dialogue reports finished, and IsCutsceneDone waits on that mark.
 */
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class FlashbackExitCutscene : CutsceneBehaviour, IAmActZeroContent {
        /// <summary>
        /// -1 until dialogue finishes, then set once and never moved.
        /// </summary>
        private int dialogueFinishedAt = -1;

        public override bool TryGetMarqueePosition(CustomDrawContext context, Definitions definitions, Language language, out Position position) {
            var line = definitions.GetSingleString(Symbols.FlashbackExit, language);
            var lengthInPixels = context.defaultFont.MeasureString(line).X;
            position = new Position(context.Camera.WorldZeroBounds.Center, 0);
            // Shifts left by half the measured width so the text is centred; a 120 px line, for
            // example, starts 60 px left of the camera centre.
            position.X -= (int) lengthInPixels / 2;
            return true;
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            CueSentences(updateContext, new TagSet(Symbols.FlashbackExit), false, true, true, null);
        }

        public override void BeforeUpdate(UpdateContext updateContext) {
            base.BeforeUpdate(updateContext);
            if (dialogueFinishedAt == -1 && updateContext.GameState.dialogue.FinishedAllDialog) {
                dialogueFinishedAt = updateContext.GameState.frameCounter;
            }
        }

        protected override void SetCutscene(UpdateContext updateContext) {
        }

        protected override bool IsCutsceneDone(UpdateContext updateContext) {
            // The -1 check keeps TimeElapsed from running before a finish frame exists.
            return dialogueFinishedAt > -1 && updateContext.TimeElapsed(dialogueFinishedAt, 90);
        }
    }
}
