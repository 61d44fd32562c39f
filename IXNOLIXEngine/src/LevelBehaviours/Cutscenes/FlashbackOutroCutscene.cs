/*
 * Centres the outro line as marquee text, cues the outro dialogue, and ends the cutscene 90 frames
 * after all dialogue has finished. On teleport it also records, as the story's last level, the
 * level named by the current level's NextLevel property, at its default spawn.
 */
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class FlashbackOutroCutscene : CutsceneBehaviour, IAmActZeroContent {
        public override bool TryGetMarqueePosition(CustomDrawContext context, Definitions definitions, Language language, out Position position) {
            var line = definitions.GetSingleString(Symbols.FlashbackOutro, language);
            var lengthInPixels = context.defaultFont.MeasureString(line).X;
            position = new Position(context.Camera.WorldZeroBounds.Center, 0);
            // Subtracting half the measured width centres the line on the camera.
            position.X -= (int) lengthInPixels / 2;
            return true;
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            CueSentences(updateContext, new TagSet(Symbols.FlashbackOutro));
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
            return dialogueFinishedAt > -1 && updateContext.TimeElapsed(dialogueFinishedAt, 90);
        }

        /// <summary>
        /// -1 means dialogue hasn't finished yet; BeforeUpdate sets it once.
        /// </summary>
        private int dialogueFinishedAt = -1;

        public override void OnTeleport(UpdateContext updateContext) {
            base.OnTeleport(updateContext);
            // The NextLevel property is read as a key into the level table when the teleport
            // happens.
            string nextLevelName = updateContext.GameState.currentLevel.properties.GetString(Symbols.NextLevel);
            Level nextLevel = updateContext.Definitions.levels[nextLevelName];
            // Stored so that story progress resumes at the next level's default spawn rather than
            // at this cutscene.
            updateContext.GameState.storyProgress.lastLevel = nextLevel;
            updateContext.GameState.storyProgress.lastLevelTargetSpawn = Symbols.DefaultSpawn;
        }
    }
}
