/*
 * Door that may open only once story progress marks both randyDefeated and andyDefeated.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
namespace IXNOLIX.Engine.Actors.Doors
{
	public class FlashbackElevator : Door
	{
		public FlashbackElevator(AnimationSet animationSet) : base(animationSet)
		{
		}
		public FlashbackElevator(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
		public override bool CanOpen(UpdateContext updateContext)
		{
			// Both flags must be set; either one alone keeps it shut.
			return updateContext.GameState.storyProgress.randyDefeated && updateContext.GameState.storyProgress.andyDefeated;
		}
	}
}
