/*
 * Placeholder controller that, for a Character, replaces itself with a factory-built combat
 * controller and runs that controller's update at once. Any other ambulator gets empty input.
 */
using fwd.rollback;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Controllers
{
    public class PendingCombatController : IController
    {
        public InputState Update(UpdateContext updateContext, Ambulator ambulator, InputState lastInput)
        {
            var character = ambulator as Character;
            if (character != null)
            {
                // The new controller is stored on the ambulator, so later updates bypass this one.
                ambulator.controller = CharacterFactory.BuildCombatController(updateContext, character);

                return ambulator.controller.Update(updateContext, ambulator, lastInput);
            }
            return 0;
        }
    }
}
