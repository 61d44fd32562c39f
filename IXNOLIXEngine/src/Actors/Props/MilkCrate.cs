/*
 * A prop actor whose only customisation is its shadow, drawn with the shared character shadow
 * layers and bounds.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
	public class MilkCrate : Actor
	{
		public MilkCrate(AnimationSet animationSet) : base(animationSet) { }
		public MilkCrate(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{

			// The shadow spans the animation set's physics X range and follows the current frame's
			// shadow offset and the facing direction.
			shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers,
							definitions.characterShadow.cachedShadowBounds,
							animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
		}
	}
}
