/*
 * Level behaviour for a school floor. When the level begins after the first mission has been
 * given, it removes every elevator tape and safety sign actor. While gangs are not hostile, it
 * cues lines to random players once, when any player comes within 40 units in X of the elevator
 * door.
 */
using Common;
using Pixel3D;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.AssetManagement;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighThirdFloor : RCHSLevel, IAmActOneContent
	{
		public override MapDistrict District => MapDistrict.RCHSCentral;
				
		/// <summary>
		/// Set when the elevator line is cued, so BeforeUpdate cues it at most once per behaviour
		/// instance.
		/// </summary>
		private bool saidThingAboutElevator;
		
		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			if (updateContext.GameState.storyProgress.firstMissionGiven)
			{
				foreach(Actor actor in updateContext.GameState.actors)
				{
					if (actor is SetPieces.Act1.ElevatorTape 
						|| actor is IXNOLIX.Engine.Actors.SafetySign)
						updateContext.Destroy(actor);
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if (!saidThingAboutElevator
			    && !updateContext.GameState.storyProgress.GangsAreHostile)
			{
				ThirdFloorElevatorDoor elevatorDoor = GetActor<ThirdFloorElevatorDoor>(updateContext);
				// If there is no door, or no player is in range yet, the flag stays false and the
				// check repeats on the next update.
				if (elevatorDoor != null && NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, elevatorDoor.position, 40))
				{
					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.ArrivedAtElevator));
					saidThingAboutElevator = true;
				}
			}
		}
	}
}
