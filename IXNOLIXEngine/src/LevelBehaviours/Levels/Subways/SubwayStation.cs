/*
 * Provides the shared logic of subway station levels: it keeps the Subway train in step with story
 * time and warps players onto it. BeginLevel finds the Subway actor and sets its phase from the
 * frames elapsed since storyProgress.lastSubwayArrivedAt. Each BeforeUpdate, while the train takes
 * passengers and no teleport is pending, a player inside a Subway region triggers a teleport to
 * the train interior level, and that player's position is stored in warpFromPosition.
 * LevelWillChange then reads warpFromPosition to tell the interior behaviour which station spawn
 * lies nearest. That hand-off relies on BeforeUpdate having run before the level changes.
 */
using System;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Subways
{
    public abstract class SubwayStation : LevelBehaviour
    {
        #region Variables

        /// <summary>
        /// Set in BeginLevel. BeforeUpdate and the phase helpers below use it with no null check,
        /// so the level must contain a Subway actor.
        /// </summary>
        Subway subway;

        // Store position of subway when player warps out
        Position warpFromPosition;

        #endregion

        #region Properties

        public override bool IsStreet
        {
            get { return true; }
        }

        #endregion

        #region Methods

        public override void BeginLevel(
            UpdateContext updateContext,
            Level previousLevel,
            string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            subway = GetActor<Subway>(updateContext);

            // Must come after the GetActor call, because every branch inside it uses the subway
            // field.
            SetSubwayStateForWalkOn(updateContext);
        }

        public override void BeforeUpdate(
            UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if (subway.IsTakingPassengers && !updateContext.GameState.HasPendingTeleport)
            {
                var trigger = false;
                // Reset on each frame the train takes passengers, so it stays Position.Zero unless
                // a player is found this frame. With several players inside regions, the last one
                // visited wins.
                warpFromPosition = Position.Zero;

                // Check players being in Subway regions
                foreach (Region subwayPositionMarker in updateContext.GameState.currentLevel.regions[Symbols.Subway])
                {
                    foreach (Actor _actor in updateContext.GameState.actors)
                    {
                        Ambulator actor = _actor as Ambulator;
                        if (actor != null && subwayPositionMarker.Contains(actor))
                        {
                            Character character = actor as Character;
                            if (character != null && character.IsPlayer)
                            {
                                trigger = true;
                                warpFromPosition = character.position;
                            }
                        }
                    }
                }

                {

                    if (trigger)
                    {

                        var nextLevel = updateContext.Definitions.levels["levels\\subway-inside-train"];

                        // Picks a random spawn by index: Next() % Count, then walking the spawn
                        // collection and counting down. Example: with Count 3 and Next() returning
                        // 7, the index is 1, so the first key is skipped and the second is used.
                        // The interior level needs at least one spawn, because integer % by zero
                        // throws.
                        var playerSpawn = updateContext.random.Next() % nextLevel.playerSpawns.Count;

                        var shortistSpawnSymbol = Symbols.Default;
                        foreach (var shortestPlayerSpawnKeyPair in nextLevel.playerSpawns)
                        {
                            if (playerSpawn == 0)
                            {
                                shortistSpawnSymbol = shortestPlayerSpawnKeyPair.Key;
                                break;
                            }
                            playerSpawn--;
                        }

                        // Uses the same level key as the lookup above, so the spawn just picked
                        // belongs to the level being entered.
                        updateContext.GameState.Teleport("levels\\subway-inside-train", shortistSpawnSymbol);
                    }

                }
            }

        }

        public override void LevelWillChange(
            UpdateContext updateContext,
            LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);

            // Find closest matching spawn from Subway station level to subway interior level
            SubwayInsideTrain nextSubwayInteriorBehaviour = nextLevelBehaviour as SubwayInsideTrain;
            // Any other next behaviour is left untouched, and warpFromPosition goes unused.
            if (nextSubwayInteriorBehaviour != null)
            {
                // Starts at int.MaxValue and is passed by ref, so Position.Closer can compare
                // against it and carry the best distance found so far across spawns.
                int shortestStationToInteriorSoFar = int.MaxValue;
                foreach (var playerSpawnsInLevel in updateContext.GameState.currentLevel.playerSpawns)
                {
                    // Only spawn groups whose key contains "Subway" are candidates. If none match,
                    // stationPlayerSpawn keeps whatever value it already had.
                    if (playerSpawnsInLevel.Key.Contains("Subway"))
                    {
                        foreach (var playerSpawn in playerSpawnsInLevel.Value)
                        {
                            Position position = playerSpawn;
                            if (Position.Closer(ref position, ref warpFromPosition, ref shortestStationToInteriorSoFar))
                            {
                                // Overwritten on each accepting Closer call, so the key of the
                                // last accepted spawn is the one kept.
                                nextSubwayInteriorBehaviour.stationPlayerSpawn = playerSpawnsInLevel.Key;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Places the train in one of four phases by the ticks since its last arrival. The order of
        /// tests matters: departure is checked first, then doors closing, then whether the doors
        /// have yet to open (arriving); otherwise the train is at the platform. Each branch passes
        /// an offset tick count to that phase. Spawn cleanup then runs in every case.
        /// </summary>
        void SetSubwayStateForWalkOn(UpdateContext updateContext)
        {
            // What state should the subway train have on entering the level? 
            // We use the train's last state change to work out how long the train has been in its current state...

            var subwayLastArrivedAtFrame = updateContext.GameState.storyProgress.lastSubwayArrivedAt;
            var numberOfTicksSinceArrival = updateContext.GameState.frameCounter - subwayLastArrivedAtFrame;

            if (updateContext.TimeElapsed(subwayLastArrivedAtFrame, Subway.DurationFromArrivalToDeparture))
            {
                subway.DepartedFor(updateContext, numberOfTicksSinceArrival - Subway.DurationFromArrivalToDeparture);
            }

            else if (updateContext.TimeElapsed(subwayLastArrivedAtFrame, Subway.DurationFromArrivalToDoorsClosing))
            {
                SubwayDoorsAreClosing(updateContext, numberOfTicksSinceArrival);
            }

            else if (!updateContext.TimeElapsed(subwayLastArrivedAtFrame, Subway.DurationFromArrivalToDoorsOpening))
            {
                // Example: 40 ticks after arrival, ArrivingFor receives 40 minus
                // Subway.DurationFromArrivalToDoorsOpening.
                subway.ArrivingFor(updateContext, numberOfTicksSinceArrival - Subway.DurationFromArrivalToDoorsOpening);
            }

            else
            {
                SubwayIsHere(updateContext, numberOfTicksSinceArrival);
            }

            BeginLevelSpawnCleanup(updateContext);

        }

        public void SubwayDoorsAreClosing(
            UpdateContext updateContext,
            int ticksSinceArrival)
        {
            // The tick count is offset by 600. For example, 650 ticks since arrival passes 50 to
            // ClosingDoorsFor.
            subway.ClosingDoorsFor(updateContext, ticksSinceArrival - 600);
        }

        public void SubwayIsHere(
            UpdateContext updateContext,
            int ticksSinceArrival)
        {
            // Passes the raw ticks since arrival with no offset, unlike the other phases.
            subway.HereSince(updateContext, ticksSinceArrival);

        }

        public void IncomingArrival(
            UpdateContext updateContext)
        {
            // Relies on BeginLevel having already set the subway field.
            subway.Arrive(updateContext);

        }

        #endregion
    }
}
