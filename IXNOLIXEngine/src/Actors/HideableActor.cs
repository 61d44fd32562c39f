/*
 * Gates an actor's per-frame work on two independent public flags: when active is false, physics
 * registration and update are skipped, and when visible is false, drawing is skipped. Both default
 * to false, so the actor neither runs nor draws until a caller sets them.
 */
using Common;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
	public abstract class HideableActor : Actor
	{
		protected HideableActor(AnimationSet animationSet) : base(animationSet)
		{
		}

		protected HideableActor(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public bool active;
		public bool visible;
		
		public override void RegisterPhysics(UpdateContext updateContext)
		{
			if (!active) return;

			base.RegisterPhysics(updateContext);
		}

		public override void Update(UpdateContext updateContext)
		{
			if (!active) return;

			base.Update(updateContext);
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			if (!visible) return;

			base.Draw(drawContext, tag, sp);
		}
	}
}
