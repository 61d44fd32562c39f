/*
 * Sets up an outdoor park level in the RollingwoodCentral district, marked as Act Two content and
 * reporting squirrels, a helicopter zone and a hidden book. BeginLevel runs the base setup first,
 * so the placed actors exist. It then destroys the Leslie boss, if one is present, whenever
 * NextBoolean(25) returns false.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class OceanHeightsCityPark : LevelBehaviour, IAmActTwoContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.RollingwoodCentral; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override bool HasSquirrels
		{
			get { return true; }
		}

		public override bool IsHelicopterZone
		{
			get { return true; }
		}

		public override bool HasHiddenBook
		{
			get { return true; }
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// Remove Leslie?
			if (!updateContext.random.NextBoolean(25))
			{
				Leslie boss = GetActor<Leslie>(updateContext);
				if (boss != null)
				{
					updateContext.Destroy(boss);
				}
			}

			// The shared spawn cleanup runs last, so it works on the actor set left after any
			// Leslie removal.
			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}
	}
}
