/*
 * Runs a two-part scene that can't be skipped. Part one shows the default background and cues its
 * dialogue. When that dialogue finishes, IsCutsceneDone switches to the second background and cues
 * part two, spoken by Chris. The one flag records that the switch happened, so the cutscene ends
 * only once the part-two dialogue is also done.
 */
using Common;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class MervWarningCutscene : CutsceneBehaviour, IAmActOneContent {
        private bool one;

        public override bool CanSkip { get { return false; } }

        protected override void SetCutscene(UpdateContext updateContext) {
            updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneMervWarning.DefaultAnimation);
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            CueSentences(updateContext, new TagSet(Symbols.MervWarning, Symbols.Cutscene, Symbols.One));
        }

        protected override bool IsCutsceneDone(UpdateContext updateContext) {
            bool wasDone = FinishedAllDialogue(updateContext);
            if (!one && wasDone) {
                // Chris is created only if no Chris actor already exists, so the part-two lines
                // always have a speaker.
                Chris chris = this.GetActor<Chris>(updateContext);
                if (chris == null) {
                    chris = Chris.Create(updateContext, Position.Zero, Chris.ChrisType.Story, ControllerType.Docile, Team.Heroes);
                    updateContext.GameState.GetCustomName(CharacterType.Chris);
                }
                updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneMervWarning[new TagSet(Symbols.Two)]);
                CueSentences(updateContext, new TagSet(Symbols.MervWarning, Symbols.Cutscene, Symbols.Two), false, true, false, chris);
                one = true;
                // Returns false on the call that switches parts, so the part-two dialogue gets a
                // chance to start before wasDone is checked again.
                return false;
            }
            return one && wasDone;
        }
    }
}
