/*
 * Keeps an outdoor MervilleCentral downtown level stocked with cyclists. A batch spawns after base
 * setup and again whenever DutyCycle(200) fires in BeforeUpdate. Each batch places one Cyclist at
 * a fixed point and eight more at random spots within a set X and Z range. At most one Sam may
 * exist in the level at a time.
 */
using Microsoft.Xna.Framework; 
using IXNOLIX.Engine; 
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Levels;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RichDowntown : LevelBehaviour, IAmActTwoContent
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
			SpawnCyclists(updateContext);
			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if (updateContext.DutyCycle(200))
			{
				SpawnCyclists(updateContext);
			}
		}

		private void SpawnCyclists(UpdateContext updateContext)
		{
			Actor spawn = Cyclist.Create(updateContext, new Position(-467, 0, 138));
			updateContext.Spawn(spawn);

			bool spawnedSamAlready = GetActor<Sam>(updateContext) != null;
			for (int i = 0; i < 8; i++)
			{
				int x = updateContext.random.Next(-717, -472);
				int z = updateContext.random.Next(113, 163);
				// Z is redrawn until it is at least 5 away from the previous spawn's Z. For
				// example, a previous Z of 138 rejects any z from 134 to 142.
				while (System.Math.Abs(spawn.position.Z - z) < 5)
				{
					z = updateContext.random.Next(113, 163);
				}

				// A Sam replaces a Cyclist only while none exists. Because the check counts any
				// Sam already in the level, a Sam from an earlier batch blocks another.
				if (!spawnedSamAlready && updateContext.random.NextBoolean(3))
				{
					spawn = Sam.Create(updateContext, new Position(x, 0, z));
					spawnedSamAlready = true;
				}
				else
				{
					spawn = Cyclist.Create(updateContext, new Position(x, 0, z));
				}

				updateContext.Spawn(spawn);
			}
		}
	}
}
