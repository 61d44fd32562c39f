/*
 * Handles the pits of this outdoor rooftop level after each update. Each actor whose Y is exactly
 * 0 is sorted by region. Inside a LeftPitTeleport region it may send the game to the pit level,
 * and inside a RightPitTeleport region to the junction level; both use the spawn named
 * "TriggerCityGhettoRooftops". An actor outside both kinds of region goes to HandleInDeadlyPit.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TriggerCityGhettoRooftops : LevelBehaviour, IAmActTwoContent
    {
        #region Methods

        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsEast; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override void AfterUpdate(
            UpdateContext updateContext)
        {

            List<Region> regionsLeft;
            // TryGetValue leaves the list null when the level has no region of that name. The null
            // checks below skip that side.
            updateContext.GameState.currentLevel.regions.TryGetValue("LeftPitTeleport", out regionsLeft);
            List<Region> regionsRight;
            updateContext.GameState.currentLevel.regions.TryGetValue("RightPitTeleport", out regionsRight);
            foreach (var actor in updateContext.GameState.actors)
            {
                // Actors with any other Y, such as airborne ones, are not tested this frame.
                if (actor.position.Y == 0)
                {
                    bool inTeleportRegion = false;
                    if (regionsLeft != null)
                    {
                        foreach (Region region in regionsLeft)
                        {
                            if (region.Contains(actor))
                            {
                                // The teleport happens only when HandleInTeleportPit returns true.
                                // Left regions are checked first, so an actor inside both a left
                                // and a right region counts as left.
                                if (HandleInTeleportPit(updateContext, actor))
                                    updateContext.GameState.Teleport("levels\\trigger-city-pit", "TriggerCityGhettoRooftops");
                                // Set whether or not the teleport happened, so an actor in any
                                // teleport region never reaches HandleInDeadlyPit.
                                inTeleportRegion = true;
                                break;
                            }
                        }
                    }
                    if (!inTeleportRegion && regionsRight != null)
                    {
                        foreach (Region region in regionsRight)
                        {
                            if (region.Contains(actor))
                            {
                                if (HandleInTeleportPit(updateContext, actor))
                                    updateContext.GameState.Teleport("levels\\trigger-city-junction", "TriggerCityGhettoRooftops");
                                inTeleportRegion = true;
                                break;
                            }
                        }
                    }
                    // Reached only when no teleport region contains the actor, including when both
                    // region lists are null.
                    if (!inTeleportRegion)
                        HandleInDeadlyPit(updateContext, actor);
                }
            }
        }

        #endregion
    }
}
