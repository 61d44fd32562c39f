/*
 * Base for one-shot animated effects: an actor that ticks its animation on each update and
 * destroys itself once the animation is done. Placement comes from the full constructor, from
 * SetPositionAndFacingFor, or from Initialize, which also picks the animation from the overridable
 * TagSet. Subclasses usually override TagSet and call Initialize from a static factory.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class SimpleEffect : Actor
    {
        public SimpleEffect(AnimationSet animationSet) : base(animationSet) { }

        public SimpleEffect(AnimationSet animationSet, UpdateContext updateContext, string animationTag, Position position, bool facingLeft)
            : base(animationSet)
        {
            this.facingLeft = facingLeft;
            this.position = position;
            SetAnimationSingleTag(animationTag, updateContext);
        }

        public void SetPositionAndFacingFor(Actor owner, int offsetX, int offsetY)
        {
            this.facingLeft = owner.facingLeft;
            // The X offset is multiplied by the owner's DirectionX, while Y is added as is and Z
            // is copied from the owner.
            this.position = owner.position + new Position(offsetX * owner.DirectionX, offsetY, 0);
        }
        
        public override void Update(UpdateContext updateContext)
        {
            TickAnimation(updateContext);

            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        public virtual TagSet TagSet { get { return TagSet.Empty; } }

        /// <summary>
        /// Unlike SetPositionAndFacingFor, the X offset here is not scaled by direction. An
        /// explicit facingLeft overrides the owner's facing. Without an owner the position is left
        /// unchanged and facing defaults to right.
        /// </summary>
        public virtual void Initialize(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            if (owner != null)
            {
                this.SetRelativePosition(owner, offsetX, offsetY);
                this.facingLeft = facingLeft ?? owner.facingLeft;
            }
            else
            {
                this.facingLeft = facingLeft ?? false;
            }

            // Subclasses choose their animation by overriding TagSet; the base returns
            // TagSet.Empty.
            this.SetAnimation(TagSet, updateContext);

        }

        protected void SetRelativePosition(Actor owner, int offsetX, int offsetY)
        {
            // A null owner falls back to the origin, so the offsets become absolute coordinates.
            Position p = (owner == null ? Position.Zero : owner.position);
            this.position = new Position(p.X + offsetX, p.Y + offsetY, p.Z);
        }

    }
}
