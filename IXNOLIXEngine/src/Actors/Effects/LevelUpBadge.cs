/*
 * Shows the level-up animation above a character, 4 units over the top of its physics height, and
 * recomputes its position from the owner every tick so it follows the owner.
 */
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class LevelUpBadge : SimpleEffect
    {
        private Character owner;
        public LevelUpBadge(UpdateContext updateContext, Character owner) : base(updateContext.Definitions.effects)
        {
            this.owner = owner;
            this.position = owner.position + PositionOffsetFor(owner);
            SetAnimation(new Pixel3D.TagSet(Symbols.LevelUp), updateContext);
        }

        static Pixel3D.Position PositionOffsetFor(Actor owner)
        {
            return new Pixel3D.Position(0, owner.animationSet.physicsHeight + 4, 0);
        }

        public override void Update(UpdateContext updateContext)
        {
            // The base update runs first, and then the position is reset to follow the owner.
            base.Update(updateContext);
            this.position = owner.position + PositionOffsetFor(owner);
        }

        public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
        {
            // Drawing uses the owner's smoothed render position rather than this effect's own
            // position, so the badge moves in step with the drawn character; it is always drawn
            // unflipped.
            sortedDrawList.Add(this, 0, owner.GetRenderPosition(sp) + PositionOffsetFor(owner), false, animationSet, currentAnimation.animation);
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            currentAnimation.CurrentFrame.Draw(drawContext, owner.GetRenderPosition(sp) + PositionOffsetFor(owner), false);
        }
    }
}
