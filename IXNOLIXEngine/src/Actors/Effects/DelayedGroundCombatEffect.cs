/*
 * A combat effect that waits delay ticks before appearing: until then it is not drawn and does no
 * damage. When the wait ends it drops its Y onto the ground at its stored position and starts its
 * animation. Example with delay 2: the first update lowers it to 1, the second lowers it to 0 and
 * initializes, and the third runs the normal combat update.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class DelayedGroundCombatEffect : CombatEffect
    {
        public byte delay;

        public DelayedGroundCombatEffect(AnimationSet animationSet, UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay) : base(animationSet, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            this.delay = delay;
            // A zero delay initializes at once, so the effect behaves like a ground-snapped
            // CombatEffect from its first update.
            if (delay == 0)
            {
                Initialize(updateContext);
            }
        }

        protected void Initialize(UpdateContext updateContext)
        {
            position.Y = updateContext.physics.GetGroundHeightAt(position.X, position.Z, position.Y, position.Y + 1, this);
            AnimationDidChange(updateContext);
        }

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            if (this.delay > 0)
                return;
            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        public override void Update(UpdateContext updateContext)
        {
            if (this.delay > 0)
            {
                this.delay--;
                if (this.delay == 0)
                {
                    Initialize(updateContext);
                }
                return;
            }
            base.Update(updateContext);
        }

        public unsafe override void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            // The delay still to run is added to tickOffset, so AI prediction places the danger
            // later in time.
            MovePrediction.GetPredictionForEffectAnimation(currentAnimation, new PredictionStart(position, facingLeft, delay + tickOffset), dangerBuffer, aim);
        }
    }
}
