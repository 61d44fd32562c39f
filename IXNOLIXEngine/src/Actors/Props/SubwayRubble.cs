/*
 * SubwayRubble is a plain actor tagged as IGate, with no behaviour beyond the base Actor
 * constructors.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Props
{
	public class SubwayRubble : Actor, IGate
	{
		public SubwayRubble(AnimationSet animationSet) : base(animationSet) { }
		public SubwayRubble(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
	}
}
