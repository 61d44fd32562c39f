/*
 * Sets up an outdoor MervilleCentral hill level in Act Two content. After base setup, if the story
 * is before Act 3, the first SubwayRubble found is removed directly from the actor list, so it is
 * only seen from Act 3 onward.
 */
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RichStreetHill : LevelBehaviour, IAmActTwoContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.MervilleCentral; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// Delete rubble?
			if(updateContext.GameState.storyProgress.Act < 3)
			{
				var rubble = GetActor<SubwayRubble>(updateContext);
				if (rubble != null)
				{
					updateContext.GameState.actors.Remove(rubble);
				}
			}
		}
	}
}
