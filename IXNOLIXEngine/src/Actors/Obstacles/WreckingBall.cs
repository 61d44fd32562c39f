/*
 * Obstacle actor that registers itself as a physics mover built from its animation set with all
 * four flags true, and exposes a list of actors hit by its continuous effect.
 */
using System.Collections.Generic;
using Pixel3D;
using fwd.rollback;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Obstacles {
	public class WreckingBall : Actor {
		public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

		public WreckingBall(AnimationSet animationSet) : base(animationSet) { }
		public WreckingBall(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		public override void RegisterPhysics(UpdateContext updateContext) {
			updateContext.physics.AddMover(this, animationSet, true,
				true, true, true);
		}
	}
}
