/*
 * Sets the flashback-intro animation as the level background and starts its music cue tied to this
 * behaviour. Timing and completion are left to the base cutscene behaviour.
 */
using Common;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    public class FlashbackIntroCutscene : CutsceneBehaviour, IAmActZeroContent {
        protected override void SetCutscene(UpdateContext updateContext) {
            updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneFlashbackIntro.DefaultAnimation);
            updateContext.GameState.SetMusicToCue(updateContext, CueName.CutsceneFlashbackIntroMusic, this);
        }
    }
}
