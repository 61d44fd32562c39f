/*
 * A simple effect that, after its normal update each tick, moves by the position delta its
 * animation gives for that tick, with X mirrored when facing left; the move ignores collision.
 */
#region Using Statements

using Pixel3D;

using Pixel3D.Animations;
using Pixel3D.Sorting;

#endregion // Using Statements

namespace IXNOLIX.Engine.Actors.Effects
{
    class MovingSimpleEffect : SimpleEffect
    {
        public MovingSimpleEffect(AnimationSet animationSet, UpdateContext updateContext, string animationTag, Position position, bool facingLeft) : base(animationSet, updateContext, animationTag, position, facingLeft)
        {
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            Position delta = currentAnimation.PositionDeltaThisTick();
            if(facingLeft)
            {
                delta.X = -delta.X;
            }
            position += delta;
        }
    }
}
