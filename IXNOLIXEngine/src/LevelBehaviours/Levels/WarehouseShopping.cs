/*
 * Outdoor Oak Hill warehouse level that refuses entry to one shop at night, and randomly removes
 * the Quatelor actor on arrival before the usual spawn cleanup.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class WarehouseShopping : LevelBehaviour, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.OakHillCentral; } }

		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			// At night the teleport to that shop is refused and the ShopClosedDay string is spoken
			// instead; other teleporters use the base rule.
			if (teleporter.TargetLevel == "levels\\shops\\le-jambon-cache" && !updateContext.GameState.storyProgress.clock.IsDay)
			{
				// Store closed at night
				string warning = updateContext.GetSingleString(Symbols.ShopClosedDay);
				Speaker.Sentence(updateContext, warning);
				return false;
			}
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// When NextBoolean(75) is true, Quatelor is destroyed if present, so he shows up only
			// on some visits.
			if (updateContext.random.NextBoolean(75))
			{
				// A null result means no Quatelor is present, and nothing is destroyed.
				Actors.NPCs.Backers.Quatelor quatelor = GetActor<Actors.NPCs.Backers.Quatelor>(updateContext, true);
				if (quatelor != null)
				{
					updateContext.Destroy(quatelor);
				}
			}

			// Runs after the possible Quatelor removal.
			BeginLevelSpawnCleanup(updateContext);
		}
	}
}
