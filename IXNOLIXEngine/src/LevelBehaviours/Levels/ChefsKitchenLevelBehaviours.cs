/*
 * Two actor types that add no behaviour: each only forwards its two constructors, from an
 * animation set or from a level thing plus update context, to Actor.
 */
using IXNOLIX.Engine.Actors;
using Pixel3D;
using Pixel3D.Animations;
using NLog;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class ChefStatue : Actor
	{
        public ChefStatue(AnimationSet animationSet) : base(animationSet) { }
        public ChefStatue(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
	}
	
	class Bartender : Actor
	{
		public Bartender(AnimationSet animationSet) : base(animationSet) { }
		public Bartender(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
	}
}
