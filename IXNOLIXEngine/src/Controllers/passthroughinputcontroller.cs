/*
 * Returns the current input of the player at playerIndex, unchanged, ignoring the ambulator and
 * the previous input.
 */
namespace IXNOLIX.Engine.Controllers {
    using IXNOLIX.Engine.Actors;
    using fwd.rollback;

    public class PassThroughInputController : IController {
        public int playerIndex;

        public InputState Update(UpdateContext updateContext, Ambulator ambulator, InputState lastInput) {
            return updateContext.AllPlayerInputs[this.playerIndex].current;
        }
    }
}
