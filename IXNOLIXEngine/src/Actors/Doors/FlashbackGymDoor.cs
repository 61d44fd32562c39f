/*
 * Door whose CanOpen check returns false in every case, so it cannot be opened through that check.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
namespace IXNOLIX.Engine.Actors.Doors
{
	public class FlashbackGymDoor : Door
	{
		public FlashbackGymDoor(AnimationSet animationSet) : base(animationSet)
		{
		}
		public FlashbackGymDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
		public override bool CanOpen(UpdateContext updateContext)
		{
			return false;
		}
	}
}
