/*
 * Citizen held in a Special state that plays the animation for an empty tag set and, each update,
 * only tries to fall to the ground.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Sito : Citizen
    {
        public Sito(Thing thing, UpdateContext updateContext)
            : base (thing, updateContext)
        {
            // Entered on construction; nothing in this class leaves this state.
            this.SetState<SpecialState>(updateContext);
        }

        private class SpecialState : State { }
        private void State_Special_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Special_Update(UpdateContext updateContext)
        {
            this.MoveTryFallToGround(updateContext);
        }
    }
}
