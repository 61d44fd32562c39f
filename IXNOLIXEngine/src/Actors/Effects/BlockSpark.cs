/*
 * Provides a block-spark effect that plays the BlockSpark-tagged animation from the shared effects
 * set at a given point for an owner.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class BlockSpark : SimpleEffect
    {
        private BlockSpark(AnimationSet animationSet) : base(animationSet)
        {
        }

        public override TagSet TagSet { get { return new TagSet(Symbols.BlockSpark); } }

        public static BlockSpark Create(UpdateContext updateContext, Actor owner, int x, int y)
        {
            // The constructor is private, so Create is the way to make one.
            BlockSpark blockSpark = new BlockSpark(updateContext.Definitions.effects);
            blockSpark.Initialize(updateContext, owner, x, y);
            return blockSpark;
        }
    }
}
