/*
 * A citizen that never drops coins when attacked and can play a timed special animation. Create
 * gives it a position and a random facing, and puts it in the Special state for 1200 frames.
 * Create returns the citizen without spawning it, so the caller must add it to the world. The
 * Thing constructor does not enter Special.
 */
using IXNOLIX.Engine.Levels;
using Pixel3D.Animations;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Telretor :Citizen
    {
        private int specialStartedAt = -1;

        public Telretor(AnimationSet animationSet) : base(animationSet) { }

        public Telretor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins = true)
        { base.RegisterAttack(updateContext, attacker, false); }

        public static Telretor Create(UpdateContext updateContext, Position position)
        {
            Telretor telretor = new Telretor(updateContext.Definitions.citizenTelretor) { position=position, facingLeft=updateContext.random.NextBoolean() };
            // The state is set before the object is returned, so the Special animation and start
            // frame are in place before the caller spawns it.
            telretor.SetState<SpecialState>(updateContext);
            return telretor;
        }

        private void State_Special_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Special), updateContext);
            specialStartedAt = updateContext.GameState.frameCounter;
        }
        private void State_Special_Update(UpdateContext updateContext)
        {
            // Returns to the general state once TimeElapsed reports 1200 frames since the frame
            // stored at entry.
            if (updateContext.TimeElapsed(specialStartedAt, 1200)) { GoToGeneralState(updateContext); }
        }

        private class SpecialState : StateProvider.State { }
    }
}
