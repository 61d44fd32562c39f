/*
 * A combat effect that takes part in physics as a mover and travels by its animation's per-tick
 * position delta through collision checks, instead of adding the delta straight to its position.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class SolidCombatEffect : CombatEffect
    {
        public SolidCombatEffect(AnimationSet animationSet, Character owner, State damageSource) : base(animationSet, owner, damageSource)
        {
        }
        public SolidCombatEffect(AnimationSet animationSet, Character owner, State damageSource, UpdateContext updateContext, int offsetX, int offsetY) : base(animationSet, owner, damageSource, updateContext, offsetX, offsetY)
        {
        }
        public SolidCombatEffect(AnimationSet animationSet, Character owner, State damageSource, UpdateContext updateContext, string animationTag, int offsetX, int offsetY) : base(animationSet, owner, damageSource, updateContext, animationTag, offsetX, offsetY)
        {
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, false, false, false, false);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            var delta = currentAnimation.PositionDeltaThisTick();
            // Ticks with no motion skip the physics move entirely.
            if(delta != Position.Zero)
            {
                if (facingLeft)
                {
                    delta.X = -delta.X;
                }

                CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, this);
                // TryMove writes the resulting position back through ref; the current frame's
                // SnapToGround flag is passed along.
                CharacterPhysics.TryMove(ref physicsInfo, updateContext.physics, delta, currentAnimation.CurrentFrame.SnapToGround, ref position);
            }
        }
    }
}
