/*
 * Citizen that alternates between its Special animation and wandering. In Special, once the
 * animation is done and the 120 duty cycle fires, it picks a wander target through its
 * CivilianController and walks. While wandering, it returns to Special on the same duty cycle.
 * Update also forces Special whenever the controller says a special action is allowed.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Wilson : Citizen
    {
        public Wilson(Thing thing, UpdateContext updateContext)
            : base (thing, updateContext)
        {
            this.SetState<SpecialState>(updateContext);
        }

        private class SpecialState : State { }
        private void State_Special_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Special), updateContext);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Always do an action if the controller tells us to.
            CivilianController cc = (CivilianController)this.controller;
            if (cc.CanDoSpecialAction(updateContext, this))
                this.SetState<SpecialState>(updateContext);
        }

        private void State_Special_Update(UpdateContext updateContext)
        {
            // Both checks are needed, so the Special animation plays through before the duty cycle
            // can send Wilson walking.
            if (this.currentAnimation.Done && updateContext.DutyCycle(120))
            {
                CivilianController c = (CivilianController)this.controller;

                // Choose somewhere to walk.
                c.SelectWanderTarget(updateContext, this, null);
                this.SetState<WalkingState>(updateContext);
            }
        }

        private void State_Wander_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        private void State_Wander_Update(UpdateContext updateContext)
        {
            // Skips falling while Wilson's IncomingConnection is a Character.
            if (!(this.IncomingConnection is Character))
                this.MoveTryFallToGround(updateContext);

            if (updateContext.DutyCycle(120))
                this.SetState<SpecialState>(updateContext);
        }
    }
}
