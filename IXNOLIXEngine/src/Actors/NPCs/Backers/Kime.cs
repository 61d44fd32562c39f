/*
 * Citizen that starts in its Special state, plays the Special animation, and returns to its
 * general state once 1200 has elapsed since that state began.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Kime : Citizen
    {
        /// <summary>
        /// Stays -1 until State_Special_BeginState records the frame counter.
        /// </summary>
        private int specialStartedAt = -1;

        public Kime(Thing thing, UpdateContext updateContext)
            : base (thing, updateContext)
        {
            this.SetState<SpecialState>(updateContext);
        }

        private class SpecialState : State { }
        private void State_Special_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Special), updateContext);
            this.specialStartedAt = updateContext.GameState.frameCounter;
        }

        private void State_Special_Update(UpdateContext updateContext)
        {
            // Measured from specialStartedAt, which BeginState sets before the first update of
            // this state.
            if (updateContext.TimeElapsed(this.specialStartedAt, 1200))
                this.GoToGeneralState(updateContext);
        }
    }
}
