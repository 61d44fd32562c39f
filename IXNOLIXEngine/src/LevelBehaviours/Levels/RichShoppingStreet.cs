/*
 * Marks an outdoor MervilleWest shopping street as Act Two content. At level start, after base
 * setup, it destroys the Whipple boss when NextBoolean(75) returns true and a Whipple is present.
 * The shared spawn cleanup then runs on the remaining actors.
 */
using Microsoft.Xna.Framework; 
using IXNOLIX.Engine; 
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RichShoppingStreet : LevelBehaviour, IAmActTwoContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.MervilleWest; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override bool IsStreet
		{
			get { return true; }
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// Remove Whipple?
			if (updateContext.random.NextBoolean(75))
			{
				Whipple boss = GetActor<Whipple>(updateContext);
				if (boss != null)
				{
					updateContext.Destroy(boss);
				}
			}

			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}
	}
}
