/*
 * Level behaviour for the ride inside a subway car. On entry it drops police pursuit and picks the
 * destination station from the previous level's properties. Each update, whenever DutyCycle(100)
 * is true, it sets rumble and thump countdowns. Once DefaultWaveCooldown has elapsed since
 * subwayTripStartedAt, it requests a teleport to the station. On leaving it zeroes the effects and
 * backdates the recorded subway arrival frame.
 */
using System;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;
using Pixel3D;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors;
using Common;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Subways
{
    public class SubwayInsideTrain : LevelBehaviour, IAmActOneContent, IDontReportCrime
    {
        /// <summary>
        /// Used whenever the previous level has no next-station property.
        /// </summary>
        private const String FallbackSubwayStation = "levels\\subway-health-club";

        /// <summary>
        /// Set in BeginLevel and used as the teleport target in BeforeUpdate.
        /// </summary>
        public String stationStop;
        public String stationPlayerSpawn;

        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.Unknown; }
        }

        #endregion

        #region Main Logic

        // Logic that runs at known positions when dynamic spawning is enabled.
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            // Do nothing
        }

        #endregion

        #region Overrides

        // Called when the level begins.
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, String targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            updateContext.GameState.storyProgress.LoseTheCops();
            // Act-one destinations are used until arrivedAtForestEntrance is set, and always in
            // beta.
            if (!updateContext.GameState.storyProgress.arrivedAtForestEntrance || updateContext.GameState.beta)
            {
                String nextSubwayStationAct1 = previousLevel.properties.GetString(Symbols.NextSubwayStationAct1);
                stationStop = nextSubwayStationAct1 ?? FallbackSubwayStation;
            }
            else
            {
                stationStop = previousLevel.properties.GetString(Symbols.NextSubwayStation) ?? FallbackSubwayStation;
            }

            // The ride is registered after the destination is chosen; LevelWillChange registers
            // its end.
            updateContext.GameState.RegisterStartSubwayRide(updateContext);
		}

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);

            updateContext.GameState.rumbleCountdownTime = 0;
            updateContext.GameState.thumpCountdownTime = 0;
            // The arrival frame is backdated by DurationFromArrivalToDoorsClosing - 1 frames. For
            // example, at frame 1000 with a duration of 300 it becomes 701, which is 299 frames
            // before now.
            updateContext.GameState.storyProgress.lastSubwayArrivedAt = updateContext.GameState.frameCounter - Actors.Vehicles.Subway.DurationFromArrivalToDoorsClosing + 1;
            updateContext.GameState.RegisterEndSubwayRide(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            if (updateContext.DutyCycle(100))
            {
                // Both countdowns are restarted only on duty-cycle frames, which gives a periodic
                // shake during the ride.
                updateContext.GameState.rumbleCountdownTime = 40;
                updateContext.GameState.thumpCountdownTime = 4;
            }

            // The HasPendingTeleport check keeps the teleport from being requested again on every
            // frame after the time has elapsed.
            if (updateContext.TimeElapsed(updateContext.GameState.storyProgress.subwayTripStartedAt, DefaultWaveCooldown) && !updateContext.GameState.HasPendingTeleport)
            {
                updateContext.GameState.Teleport(stationStop, stationPlayerSpawn);
            }
        }
        #endregion
    }
}
