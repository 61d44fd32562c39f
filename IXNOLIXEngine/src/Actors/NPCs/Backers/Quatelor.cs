/*
 * A citizen that starts in a special animation state and returns to its general state once 1200
 * frames have passed. The start frame is recorded when that state begins.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Quatelor : Citizen
    {
        /// <summary>
        /// Stays -1 until the Special state begins and stores the frame counter.
        /// </summary>
        private int specialStartedAt = -1;

        public Quatelor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { SetState<SpecialState>(updateContext); }

        private void State_Special_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.Special), updateContext);
            specialStartedAt = updateContext.GameState.frameCounter;
        }
        private void State_Special_Update(UpdateContext updateContext)
        {
            // Checked every update, so the exit happens on the first frame at which TimeElapsed
            // reports 1200 frames since entry.
            if (updateContext.TimeElapsed(specialStartedAt, 1200)) { GoToGeneralState(updateContext); }
        }

        private class SpecialState : StateProvider.State { }
    }
}
