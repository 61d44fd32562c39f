/*
 * Spawns a one-shot stunner-hit animation placed relative to the character that caused it. The
 * constructor copies the owner's position and facing once, and the X offset is multiplied by the
 * owner's DirectionX so it mirrors when the owner faces the other way. While drawing, the effect's
 * order against its owner is forced by animation frame. A character-style shadow is cast only
 * during part of the animation.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;
using Pixel3D.Animations;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class AboreStunnerHit : SimpleEffect
    {
        /// <summary>
        /// Kept after construction only to decide draw order against this character each frame; the
        /// effect's position is not updated from it.
        /// </summary>
        Actor owner;

        public AboreStunnerHit(UpdateContext updateContext, Character owner, int offsetX, int offsetY)
            : base(updateContext.Definitions.effects)
        {
            this.owner = owner;
            
            this.position = owner.position;
            this.position.X += offsetX * owner.DirectionX;
            this.position.Y += offsetY;
            this.facingLeft = owner.facingLeft;
            this.SetAnimationSingleTag(Symbols.AboreStunnerHit, updateContext);
        }

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            if (this.owner != null)
            {
                // For frames 0 to 5 the owner is passed first and the effect second; from frame 6
                // on the order is reversed, so the effect switches sides relative to the owner
                // partway through.
                if (currentAnimation.frame < 6)
                {
                    sortedDrawList.ForceDrawOrderDeferred(owner, 0, this, 0);
                }
                else
                {
                    sortedDrawList.ForceDrawOrderDeferred(this, 0, owner, 0);
                }
            }

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // The shadow is cast only for frames 4 to 22 inclusive, using the shared character
            // shadow together with this animation set's physics extents.
            if (currentAnimation.frame < 4 || currentAnimation.frame > 22)
            {
                return;
            }

            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, this.animationSet.physicsStartX, this.animationSet.physicsEndX, this.GetRenderPosition(sp), this.CurrentFrame.shadowOffset, this.facingLeft);
        }
    }
}
