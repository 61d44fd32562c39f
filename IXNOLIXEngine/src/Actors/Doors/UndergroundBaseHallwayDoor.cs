/*
 * Hallway door that the player can never open. DemandOpen holds it open only while it is already
 * in Door.OpeningState, so once it starts opening by some other route it keeps going.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
namespace IXNOLIX.Engine.Actors.Doors
{
	public class UndergroundBaseHallwayDoor : Door
	{
		public UndergroundBaseHallwayDoor(AnimationSet animationSet) : base(animationSet)
		{
		}
		public UndergroundBaseHallwayDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
		public override bool CanOpen(UpdateContext updateContext)
		{
			return false;
		}
		public override bool DemandOpen(UpdateContext updateContext)
		{
			// Holds true only during the opening state; in any other state this demand is false.
			return this.CurrentState is Door.OpeningState;
		}
		private void State_Closing_Update(UpdateContext updateContext)
		{
		}
	}
}
