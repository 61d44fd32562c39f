/*
 * Outdoor street level in OakHillEast whose only behaviour is taking the subway rubble actor out
 * of the actor list on entry before act three. From act three on, the rubble is left in place.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class HealthClub : LevelBehaviour, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.OakHillEast; } }
		public override bool IsOutdoors { get { return true; } }
		public override bool IsStreet { get { return true; } }

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			if (updateContext.GameState.storyProgress.Act < 3)
			{
				// remove the subway rubble
				SubwayRubble sr = GetActor<SubwayRubble>(updateContext, true);
				// When no rubble actor is found, nothing is removed.
				if (sr != null)
					updateContext.GameState.actors.Remove(sr);
			}
		}
	}
}
