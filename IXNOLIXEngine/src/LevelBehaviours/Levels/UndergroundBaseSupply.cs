/*
 * Underground base supply room. Before each update it moves grounded actors along conveyor-belt
 * regions. After each update, actors at ground height either pass through a teleport pit to the
 * storage level or go to deadly-pit handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Ambulator;
using IXNOLIX.Engine.Actors.Doors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class UndergroundBaseSupply : UndergroundBaseLevel, IAmActThreeContent
	{
		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// Handle ConveyorBelt.
			List<Region> conveyorRegions = updateContext.GameState.currentLevel.regions[Symbols.ConveyorBelt];
			if (conveyorRegions != null)
			{
				foreach (var region in conveyorRegions)
				{
					// Forward belts pass +1 and reverse belts pass -1 in the same argument, with 0
					// in the last argument for both.
					updateContext.physics.DoStaticGroundConveyorRegion(region.mask, 1, 0);
				}
			}

			List<Region> conveyorRegionsReverse = updateContext.GameState.currentLevel.regions[Symbols.ConveyorBeltReverse];
			if (conveyorRegionsReverse != null)
			{
				foreach (var region in conveyorRegionsReverse)
				{
					updateContext.physics.DoStaticGroundConveyorRegion(region.mask, -1, 0);
				}
			}
		}

		public override void AfterUpdate(UpdateContext updateContext)
		{
			List<Region> pitTeleportPits;
			updateContext.GameState.currentLevel.regions.TryGetValue("PitTeleport", out pitTeleportPits);
			foreach (var a in updateContext.GameState.actors)
			{
				// Only actors at Y 0 are checked. One inside a PitTeleport region goes to
				// HandleInTeleportPit, and a true result teleports the game to the storage level's
				// UndergroundBaseSupply spawn.
				if (a.position.Y == 0)
				{
					bool inTeleportPit = false;
					if (pitTeleportPits != null)
					{
						foreach (var pit in pitTeleportPits)
						{
							if (pit.Contains(a))
							{
								if (HandleInTeleportPit(updateContext, a))
								{
									updateContext.GameState.Teleport("levels\\underground-base-storage", "UndergroundBaseSupply");
								}
								inTeleportPit = true;
								break;
							}
						}
					}
					// Actors at Y 0 outside every teleport pit, including when the level defines
					// none, go to HandleInDeadlyPit.
					if (!inTeleportPit)
					{
						HandleInDeadlyPit(updateContext, a);
					}
				}
			}
		}
	}
}
