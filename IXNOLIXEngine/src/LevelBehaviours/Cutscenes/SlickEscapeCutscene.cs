/*
 * Shows the Slick escape animation as the level background and can't be skipped; completion is
 * left to the base cutscene behaviour.
 */
using Common;
using Pixel3D;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class SlickEscapeCutscene : CutsceneBehaviour, IAmActOneContent {
        public override bool CanSkip { get { return false; } }

        protected override void SetCutscene(UpdateContext updateContext) {
            updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneSlickEscape.DefaultAnimation);
        }
    }
}
