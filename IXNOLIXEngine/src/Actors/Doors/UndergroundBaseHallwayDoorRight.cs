/*
 * Right-hand version of the hallway door; it adds only constructors and keeps all of the base
 * door's opening rules.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
namespace IXNOLIX.Engine.Actors.Doors
{
	public class UndergroundBaseHallwayDoorRight : UndergroundBaseHallwayDoor
	{
		public UndergroundBaseHallwayDoorRight(AnimationSet animationSet) : base(animationSet)
		{
		}
		public UndergroundBaseHallwayDoorRight(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
	}
}
