/*
 * Extends Door so that both permission to open and forced opening depend only on the story flag
 * for Ivan's defeat. It adds half-open and half-close states that freeze the open or close
 * animation on fixed frames. While the gate may open and has either finished its opening animation
 * or is half open, physics uses the half-open heightmap instead of the door's normal collision.
 */
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.Doors
{
	/// <summary>
	/// This door only opens once Ivan is defeated.
	/// </summary>
	public class FlashbackGate : Door
	{
		/// <summary>
		/// Frame counter value recorded when HalfClose began; -1 means none has been recorded,
		/// which turns off the hold in HalfClose.
		/// </summary>
		public int closeStarted = -1;
		public FlashbackGate(AnimationSet animationSet) 
			: base(animationSet)
		{
		}

		public FlashbackGate(Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

        public override bool CanOpen(UpdateContext updateContext)
        {
			return updateContext.GameState.storyProgress.ivanDefeated;
		}
        public override bool DemandOpen(UpdateContext updateContext)
        {
			return updateContext.GameState.storyProgress.ivanDefeated;
		}

        public override void RegisterPhysics(UpdateContext updateContext)
        {
			if (CanOpen(updateContext) && 
				((this.currentAnimation.Done && this.CurrentState is OpeningState) ||
				 this.CurrentState is HalfOpenState))
			{
				// If the half-open definition has no heightmap, nothing is registered, so the gate
				// has no collision in that case.
				if (updateContext.Definitions.flashbackEntranceGateHalfOpen.Heightmap != null)
					updateContext.physics.AddStatic(this, new HeightmapView(updateContext.Definitions.flashbackEntranceGateHalfOpen.Heightmap, this.position, this.facingLeft));
			}
			else
			{
				base.RegisterPhysics(updateContext);
			}
		}

		public class HalfOpenState : StateProvider.State { }
		private void State_HalfOpen_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Sets the inherited Door countdown to 180, which is 30 times 6.
			this.holdOpenCountdown = 30 * 6;
			SetAnimation(new TagSet(IXNOLIX.Engine.Symbols.Open), updateContext);
		}

		private void State_HalfOpen_Update(UpdateContext updateContext)
		{
			// Once the Open animation passes frame 3 it is pinned at frame 4, tick 0, so it never
			// finishes in this state.
			if (this.currentAnimation.frame > 3)
			{
				currentAnimation.frame = 4;
				currentAnimation.tick = 0;
			}
		}


		public class HalfCloseState : StateProvider.State { }
		private void State_HalfClose_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.closeStarted = updateContext.GameState.frameCounter;
			SetAnimation(new TagSet(IXNOLIX.Engine.Symbols.Close), updateContext);
			// Close starts at frame 2, skipping its first two frames.
			this.currentAnimation.frame = 2;
		}

		private void State_HalfClose_Update(UpdateContext updateContext)
		{

			// hold the half-closed frame for 30 ticks
			if (this.closeStarted > -1 && !updateContext.TimeElapsed(this.closeStarted, 30))
			{
				this.currentAnimation.frame = 2;
				this.currentAnimation.tick = 0;
			}

			if (this.currentAnimation.Done)
			{
				SetState<IdleState>(updateContext);
			}
		}
	}
}
