/*
 * SubwayDoor is a ManualDoor that adds only a factory, which builds one from the shared subway
 * door definition.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
	public class SubwayDoor : ManualDoor
	{
		public SubwayDoor(AnimationSet animationSet) : base(animationSet) { }
		public SubwayDoor(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		/// <summary>
		/// Only the position is set here; the door is not added to the game state.
		/// </summary>
		public static SubwayDoor Create(UpdateContext updateContext, Position position)
		{
			var sd = new SubwayDoor(updateContext.Definitions.subwayDoor);
			sd.position = position;
			return sd;
		}
	}
}
