/*
 * An actor with an idle state. On entering that state it sets the animation chosen by an empty tag
 * set, and it does nothing on each idle update.
 */
namespace IXNOLIX.Engine.Actors
{
	using Pixel3D.Animations;
	using IXNOLIX.Engine.Levels;

	using Pixel3D;

	public class Obstacle : Actor
    {
		public Obstacle(AnimationSet animationSet)
			: base(animationSet)
			{ }

		public Obstacle(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{ }

		private class IdleState : State
		{ }

		private void State_Idle_BeginState(UpdateContext updateContext, State previousState)
		{
			this.SetAnimation(TagSet.Empty, updateContext);
		}

		/// <summary>
		/// No per-frame work is done while idle.
		/// </summary>
		private void State_Idle_Update(UpdateContext updateContext)
		{
		}
    }
}
