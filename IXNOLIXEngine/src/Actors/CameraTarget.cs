using Pixel3D.Animations;
using Pixel3D;

namespace IXNOLIX.Engine.Actors
{
	/**
	 * These objects do absolutely nothing really, they're simply used to tell the
	 * camera that it should zoom out.
	 */
	public class CameraTarget : HideableActor, IAmInterestingToTheCamera 
	{
		public CameraTarget(AnimationSet animationSet)
			: base(animationSet)
		{
			// Stays hidden and inactive; only its presence as an IAmInterestingToTheCamera
			// matters.
			this.visible = false;
			this.active = false;
		}
		public CameraTarget(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			this.visible = false;
			this.active = false;
		}
	}
}
