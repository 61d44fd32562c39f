/*
 * Runs an elevator ride between five stops. scrollY is the ride position, and the door actor and
 * every shim are shifted by it at each step. Entering from the top spawn starts a downward run
 * from Level1; any other spawn parks the ride at Level5 for an upward run. Each frame BeforeUpdate
 * calls ElevatorMoveCycle, five times once the game is won. That cycle asks the direction's
 * ShouldMove and Speed methods whether to step and how often, then fires triggers tied to exact
 * scrollY values. On the way down the ride halts at Level2 to Level4 for an agent wave and, until
 * the tutorial flag is set, a popup run by ScenarioTick; sharedDelayCountdown serves both these
 * stop delays and the upward departure delay.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses.FinalForm;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using fwd.rollback;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class UndergroundBaseElevator : UndergroundBaseLevel, IAmActThreeContent
    {
        /// <summary>
        /// Stop positions in scrollY units, in ascending order from top to bottom, so a downward
        /// ride increases scrollY.
        /// </summary>
        private const int Level1 = 53;
        private const int Level2 = 684;
        private const int Level3 = 1300;
        private const int Level4 = 1916;
        private const int Level5 = 2628;

        /// <summary>
        /// Cycle counter held as a byte. It is set to 50 on arrival at Level2, Level3 or Level4
        /// going down, and to 180 before an upward departure; while it is above zero the elevator
        /// does not move.
        /// </summary>
        private byte sharedDelayCountdown = 0;
        private Door door;
        private ElevatorPlatform platform;
        /// <summary>
        /// Direction and step size: +1 rides down, -1 rides up, and each step adds this value to
        /// scrollY.
        /// </summary>
        private sbyte moving = 0;
        private int scrollY;

        /// <summary>
        /// Marks that the current stop has already started its tutorial, so the stop shows it once;
        /// it is cleared whenever the ride is between stops.
        /// </summary>
        private bool didShowTutorial;

        /// <summary>
        /// One-entry group lists handed to SpawnFactory: agents for the stop waves, clones for the
        /// drop during the upward ride.
        /// </summary>
        private static readonly string[] OnlyAgents = new[] { Symbols.Agent };
        private static readonly string[] OnlyClones = new[] { Symbols.Clone };

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.RCHSCentral;
            }
        }

        /// <summary>
        /// Left empty so enemies come only from the stop waves in DownwardsUpdateShouldMove and the
        /// clone drop in UpwardsRunTriggers.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            // no spawning in this level.
        }

        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
        {
            // no spawning by default in this level, as spawning happens at the elevator.
        }

        /// <summary>
        /// Sets the first shim's animation frame and tick to zero, which restarts its animation. It
        /// is called by the triggers at scrollY 1000 going down and at TurfWaveCooldown going up.
        /// </summary>
        private void DoTheRatRun(UpdateContext updateContext)
        {
            updateContext.GameState.shimAnimationFrames[0] = 0;
            updateContext.GameState.shimAnimationTicks[0] = 0;
        }

        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            base.BeginLevelStoryTriggers(updateContext);

            // firstTimeUndergroundBaseElevator is set only by ElevatorTutorial4, so every ride
            // starts with tutorial 1 until the fourth popup has been closed once.
            if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
            {
                this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ElevatorTutorial1);
            }
        }

        /// <summary>
        /// Each value is the first scenario step of its tutorial, and each tutorial uses that step
        /// and the next one. ScenarioTick routes steps 0-1, 2-3, 4-5 and 6 or more to them.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            ElevatorTutorial1 = 0,
            ElevatorTutorial2 = 2,
            ElevatorTutorial3 = 4,
            ElevatorTutorial4 = 6,
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Both actors are looked up here because ElevatorMoveCycle, PlayerWantsToTeleport and
            // the door offset use them from the first update on.
            this.door = this.GetActor<Door>(updateContext);
            this.platform = this.GetActor<ElevatorPlatform>(updateContext);

            // From the top spawn the ride starts moving down from Level1 at once. Any other spawn
            // parks it at Level5 with the platform stopped, and the 180 countdown delays the
            // upward departure.
            if (targetSpawn == Symbols.Top)
            {
                this.moving = 1;
                this.scrollY = Level1;
                this.platform.Start(updateContext);
            }
            else
            {
                this.moving = -1;
                this.scrollY = Level5;
                this.platform.Stop(updateContext);

                if (!updateContext.GameState.storyProgress.WonTheGame)
                {
                    // The door is opened only outside the won-game ride; UpwardsUpdateShouldMove
                    // counts down only while the door is closed.
                    this.door.SetAsOpened(updateContext);
                }

                this.sharedDelayCountdown = 180;
            }

            this.door.position.Y = this.scrollY - 3130;

            // The arrival lines play once per story, because the flag is set right after they are
            // cued.
            if (!updateContext.GameState.storyProgress.WonTheGame && !updateContext.GameState.storyProgress.arrivedAtUndergroundBase)
            {
                CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.UndergroundBaseElevatorEntrance), null, true);
                updateContext.GameState.storyProgress.arrivedAtUndergroundBase = true;
            }

            if (updateContext.GameState.storyProgress.WonTheGame)
            {
                updateContext.GameState.storyProgress.baseDestructStartedAt = -1;
            }
        }

        /// <summary>
        /// Ambulators never teleport in this level.
        /// </summary>
        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            return false;
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // The locker exit works only at the top stop. The entrance exit needs an open door and
            // either the ride parked at Level5 or an upward ride still at scrollY 2604 to 2627.
            // Any other teleporter is refused.
            if (teleporter.targetSpawn == Symbols.LockerTeleport)
            {
                return this.scrollY == Level1;
            }
            else if (teleporter.targetSpawn == Symbols.UndergroundBaseEntrance)
            {
                return this.door.IsOpen && (this.scrollY == Level5 || (this.moving == -1 && this.scrollY > 2603));
            }

            return false;
        }

        /// <summary>
        /// Each shim is offset vertically by scrollY so the scenery scrolls with the ride. The
        /// method always reports a position.
        /// </summary>
        public override bool TryGetShimPosition(int i, Shim shim, out Position position)
        {
            int scrollY = this.scrollY;
            position = new Position(shim.Position.X, shim.Position.Y + scrollY, shim.Position.Z);
            return true;
        }

        public bool IsMoving
        {
            get
            {
                // False until BeginLevel has found the platform.
                return this.platform != null && this.platform.IsMoving;
            }
        }

        public override void BeforeBackgroundDraw(CustomDrawContext drawContext)
        {
            base.BeforeBackgroundDraw(drawContext);

            // Story booms are not drawn by anything else shown here; they live in storyBooms and
            // are drawn at their current frame before the background.
            foreach (RocketBoomEffect boom in this.storyBooms)
            {
                boom.CurrentFrame.Draw(drawContext, boom.position, false);
            }
        }

        /// <summary>
        /// frameCounter value when the won-game ride reached the top, or -1 until then; it is set
        /// once by UpwardsUpdateShouldMove.
        /// </summary>
        private int storyArrivedAt = -1;
        private readonly List<RocketBoomEffect> storyBooms = new List<RocketBoomEffect>();

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // After the win the ride takes five move cycles per frame, together with UpwardSpeed
            // returning 0.
            int moveCycles = updateContext.GameState.storyProgress.WonTheGame ? 5 : 1;

            for (int i = 0; i < moveCycles; i++)
            {
                this.ElevatorMoveCycle(updateContext);
            }

            if (updateContext.GameState.storyProgress.WonTheGame)
            {
                // Sixty frames after the won-game ride reaches the top, the game switches to
                // rchs-level-2 at the LockerTeleport spawn.
                if (updateContext.TimeElapsed(this.storyArrivedAt, 60))
                {
                    updateContext.GameState.SetAsCurrentLevel(updateContext.Definitions.levels[@"levels\rchs-level-2"], "LockerTeleport", updateContext);
                }

                // Walking backwards lets RemoveAt drop finished booms without skipping the element
                // after each removal.
                for (int i = storyBooms.Count - 1; i >= 0; i--)
                {
                    storyBooms[i].currentAnimation.Tick();
                    
                    if (storyBooms[i].currentAnimation.Done)
                    {
                        storyBooms.RemoveAt(i);
                    }
                }

                // When DutyCycle(3) passes, a boom is created 60 units above a random high spawn
                // position. Its sound plays only if DutyCycle(5) also passes, and the screen
                // shakes only if DutyCycle(2) passes.
                if (updateContext.DutyCycle(3))
                {
                    Position position;

                    if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out position, PreferSpawnHeight.High))
                    {
                        position.Y = position.Y - 60;
                        RocketBoomEffect boom = RocketBoomEffect.Create(updateContext, position, null);
                        this.storyBooms.Add(boom);

                        string cue = boom.CurrentFrame.cue;

                        if (updateContext.DutyCycle(5))
                        {
                            updateContext.PlayCueWorld(cue, position);
                        }
                    }

                    if (updateContext.DutyCycle(2))
                    {
                        updateContext.GroundThumpScreenShake();
                    }
                }
            }
        }

        /// <summary>
        /// Steps the ride one scrollY unit at most. It picks the step period and the move decision
        /// for the current direction; starts the platform when motion begins; on a passing duty
        /// cycle moves scrollY and the door and runs the position triggers; and stops the platform
        /// when motion is refused. Triggers test exact positions and run only after a step, so each
        /// one fires once per pass.
        /// </summary>
        private void ElevatorMoveCycle(UpdateContext updateContext)
        {
            int updateModulo = this.moving > 0 ? this.DownwardSpeed(updateContext) : this.UpwardSpeed(updateContext);
            bool wasMoving = this.platform.IsMoving;
            bool shouldMove = this.moving > 0
                ? this.DownwardsUpdateShouldMove(updateContext, wasMoving)
                : this.UpwardsUpdateShouldMove(updateContext, wasMoving);

            // A running scenario, such as a tutorial popup, keeps a stopped elevator from
            // starting, but it does not halt one already moving.
            if (shouldMove && !wasMoving && this.currentScenarioStep != -1)
            {
                shouldMove = false;
            }

            if (shouldMove)
            {
                if (wasMoving == false)
                {
                    this.platform.Start(updateContext);
                }

                if (updateContext.DutyCycle(updateModulo))
                {
                    this.scrollY += this.moving;
                    this.door.position.Y = this.scrollY - 3130;

                    if (this.moving > 0)
                    {
                        DownwardsRunTriggers(updateContext);
                    }
                    else
                    {
                        UpwardsRunTriggers(updateContext);
                    }
                }
            }
            else if (wasMoving)
            {
                // Stopping always comes with a 60-frame rumble.
                updateContext.GameState.rumbleCountdownTime = 60;
                this.platform.Stop(updateContext);
            }
        }

        /// <summary>
        /// Returns the DutyCycle period for upward steps: 4 within 25 units of Level5, 3 within 50
        /// of either end, 2 within 100, otherwise 1. For example, scrollY 2610 is 18 from Level5
        /// and gives 4; scrollY 100 is 47 from Level1 and gives 3.
        /// </summary>
        private int UpwardSpeed(UpdateContext updateContext)
        {
            if (updateContext.GameState.storyProgress.WonTheGame)
            {
                // max speed when we won the game.
                return 0;
            }

            if (Math.Abs(this.scrollY - Level5) < 25)
            {
                return 4;
            }

            if (Math.Abs(this.scrollY - Level1) < 50 || Math.Abs(this.scrollY - Level5) < 50)
            {
                return 3;
            }

            if (Math.Abs(this.scrollY - Level1) < 100 || Math.Abs(this.scrollY - Level5) < 100)
            {
                return 2;
            }

            return 1;
        }

        private void UpwardsRunTriggers(UpdateContext updateContext)
        {
            if (this.scrollY == TurfWaveCooldown)
            {
                this.DoTheRatRun(updateContext);
            }

            // At 2528, which is 100 units above Level5, a clone gang drops from the sky once
            // during the upward ride.
            if (this.scrollY == 2528)
            {
                SpawnFactory.SpawnGangsAtBeginningOfLevel(updateContext, this, OnlyClones, ControllerType.Combat, Team.Evil, SpawnPositionStrategy.RandomPositionFromTheSky);
            }
        }

        /// <summary>
        /// Holds the elevator while the departure countdown runs. The count goes down only while
        /// the door is closed, so an open door keeps the ride parked. From 180 it takes 120 closed
        /// cycles to reach the rumble at 60 and 60 more to depart. The ride then climbs until it
        /// reaches Level1.
        /// </summary>
        private bool UpwardsUpdateShouldMove(UpdateContext updateContext, bool wasMoving)
        {
            if (this.sharedDelayCountdown > 0)
            {
                if (!this.door.IsOpen)
                {
                    this.sharedDelayCountdown--;

                    if (this.sharedDelayCountdown == 60)
                    {
                        updateContext.GameState.rumbleCountdownTime = 45;
                    }
                }

                return false;
            }

            if (this.scrollY <= Level1)
            {
                // On a won game the first arrival at the top records the time and sets stamina to
                // 0 and calls FireDamaged on every Evil character. The storyArrivedAt check keeps
                // this to a single time.
                if (updateContext.GameState.storyProgress.WonTheGame && this.storyArrivedAt == -1)
                {
                    this.storyArrivedAt = updateContext.GameState.frameCounter;

                    foreach (Actor actor in updateContext.GameState.actors)
                    {
                        Character character = actor as Character;

                        if (character != null && character.team == Team.Evil)
                        {
                            character.stamina = 0;
                            character.FireDamaged(updateContext, null);
                        }
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the downward step period: 3 in the 50 units just above each of Level2 to Level5,
        /// otherwise 2. For example, 650 lies between 634 and 684 and gives 3, while 700 gives 2.
        /// </summary>
        private int DownwardSpeed(UpdateContext updateContext)
        {
            if (this.scrollY > 634 && this.scrollY < Level2 ||
                this.scrollY > 1250 && this.scrollY < Level3 ||
                this.scrollY > 1866 && this.scrollY < Level4 ||
                this.scrollY > 2578 && this.scrollY < Level5)
            {
                return 3;
            }

            return 2;
        }

        /// <summary>
        /// Arriving at a stop arms a 50-cycle countdown. DownwardsUpdateShouldMove then counts it
        /// down at that same scrollY before spawning the stop's wave.
        /// </summary>
        private void DownwardsRunTriggers(UpdateContext updateContext)
        {
            if (this.scrollY == 1000)
            {
                DoTheRatRun(updateContext);
            }

            if (this.scrollY == Level2)
            {
                this.sharedDelayCountdown = 50;
            }

            if (this.scrollY == Level3)
            {
                this.sharedDelayCountdown = 50;
            }

            if (this.scrollY == Level4)
            {
                this.sharedDelayCountdown = 50;
            }
        }

        /// <summary>
        /// Each of the three middle stops follows the same pattern. The ride waits out the
        /// countdown, spawns an agent wave sized by player count at its end, and then holds until
        /// AllEnemiesDefeated. While the tutorial flag is unset, the first clear at a stop starts
        /// that stop's tutorial and refuses to move once; ElevatorMoveCycle then blocks the restart
        /// until the popup scenario ends. Away from the stops the ride moves until Level5.
        /// </summary>
        private bool DownwardsUpdateShouldMove(UpdateContext updateContext, bool wasMoving)
        {
            if (this.scrollY == Level2)
            {
                if (this.sharedDelayCountdown > 0)
                {
                    this.sharedDelayCountdown--;

                    if (this.sharedDelayCountdown == 0)
                    {
                        int toSpawn;

                        // Wave size at Level2: 1 to 4 agents for 1 to 4 players, and 1 for any
                        // other count, including 0.
                        switch (updateContext.players.Count)
                        {
                            case 1: toSpawn = 1; break;
                            case 2: toSpawn = 2; break;
                            case 3: toSpawn = 3; break;
                            case 4: toSpawn = 4; break;
                            default: toSpawn = 1; break;
                        }
                        
                        SpawnFactory.SpawnBatch(updateContext, OnlyAgents, ControllerType.Combat, Team.Evil, SpawnPositionStrategy.PlayerNearestTeleporter, @"levels\rchs-level-2", toSpawn, null, 5);
                    }
                }
                else if (this.AllEnemiesDefeated(updateContext))
                {
                    if (!this.didShowTutorial && !updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        this.didShowTutorial = true;
                        this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ElevatorTutorial2);

                        return false;
                    }

                    return true;
                }

                return false;
            }
            else if (this.scrollY == Level3)
            {
                if (this.sharedDelayCountdown > 0)
                {
                    this.sharedDelayCountdown--;

                    if (this.sharedDelayCountdown == 0)
                    {
                        int toSpawn;

                        // Wave size at Level3: 2, 4, 5 or 6 agents for 1 to 4 players, and 2 for
                        // any other count.
                        switch (updateContext.players.Count)
                        {
                            case 1: toSpawn = 2; break;
                            case 2: toSpawn = 4; break;
                            case 3: toSpawn = 5; break;
                            case 4: toSpawn = 6; break;
                            default: toSpawn = 2; break;
                        }

                        SpawnFactory.SpawnBatch(updateContext, OnlyAgents, ControllerType.Combat, Team.Evil, SpawnPositionStrategy.PlayerNearestTeleporter, @"levels\rchs-level-2", toSpawn, null, 5);
                    }
                }
                else if (this.AllEnemiesDefeated(updateContext))
                {
                    if (!this.didShowTutorial && !updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        this.didShowTutorial = true;
                        this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ElevatorTutorial3);

                        return false;
                    }

                    return true;
                }

                return false;
            }
            else if (this.scrollY == Level4)
            {
                if (this.sharedDelayCountdown > 0)
                {
                    this.sharedDelayCountdown--;

                    if (this.sharedDelayCountdown == 0)
                    {
                        int toSpawn;

                        // Wave size at Level4: 4, 6, 8 or 10 agents for 1 to 4 players, and 4 for
                        // any other count.
                        switch (updateContext.players.Count)
                        {
                            case 1: toSpawn = 4; break;
                            case 2: toSpawn = 6; break;
                            case 3: toSpawn = 8; break;
                            case 4: toSpawn = 10; break;
                            default: toSpawn = 4; break;
                        }

                        SpawnFactory.SpawnBatch(updateContext, OnlyAgents, ControllerType.Combat, Team.Evil, SpawnPositionStrategy.PlayerNearestTeleporter, @"levels\rchs-level-2", toSpawn, null, 5);

                        // After the Level4 wave, every Agent gets stamina 1. The three loops cover
                        // agents already among the actors, those in deferredSpawn and those still
                        // in this level's pendingSpawns.
                        foreach (Actor actor in updateContext.GameState.actors)
                        {
                            Agent agent = actor as Agent;

                            if (agent != null)
                            {
                                agent.stamina = 1;
                            }
                        }

                        foreach (Actor actor in updateContext.deferredSpawn)
                        {
                            Agent agent = actor as Agent;

                            if (agent != null)
                            {
                                agent.stamina = 1;
                            }
                        }

                        foreach (LevelBehaviour.PendingSpawn pending in this.pendingSpawns)
                        {
                            Agent agent = pending.actor as Agent;

                            if (agent != null)
                            {
                                agent.stamina = 1;
                            }
                        }
                    }
                }
                else if (this.AllEnemiesDefeated(updateContext))
                {
                    if (!this.didShowTutorial && !updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        this.didShowTutorial = true;
                        this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ElevatorTutorial4);

                        return false;
                    }

                    return true;
                }

                return false;
            }

            // Between stops the flag is cleared so the next stop can show its own tutorial.
            this.didShowTutorial = false;

            // Level5 is the end of the downward ride.
            if (this.scrollY >= Level5)
            {
                return false;
            }

            return true;
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Routes each step range to its tutorial; with no scenario (step -1) it returns -1.
            if (this.currentScenarioStep >= 0 && this.currentScenarioStep < 2)
            {
                return this.ElevatorTutorial1(updateContext);
            }

            if (this.currentScenarioStep >= 2 && this.currentScenarioStep < 4)
            {
                return this.ElevatorTutorial2(updateContext);
            }

            if (this.currentScenarioStep >= 4 && this.currentScenarioStep < 6)
            {
                return this.ElevatorTutorial3(updateContext);
            }

            if (this.currentScenarioStep >= 6)
            {
                return this.ElevatorTutorial4(updateContext);
            }

            return -1;
        }

        /// <summary>
        /// Step 0 shows the popup to the first player's controller index, unless the flag is
        /// already set, and moves to step 1. Step 1 repeats while popupMenu is non-null. Returning
        /// -1 ends the scenario, and it also ends at once with no player.
        /// </summary>
        public sbyte ElevatorTutorial1(UpdateContext updateContext)
        {
            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 0:
                    if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        PlayerController playerController = (PlayerController)player.controller;

                        this.PopUp(updateContext, playerController.playerIndex, Symbols.ElevatorTutorial1, Symbols.UndergroundBaseTutorialTitle);
                        return 1;
                    }

                    return -1;
                case 1:
                    if (popupMenu != null)
                    {
                        return 1;
                    }

                    return -1;
            }

            return -1;
        }

        /// <summary>
        /// Same two-step pattern as ElevatorTutorial1, on steps 2 and 3; it does not set the
        /// completion flag.
        /// </summary>
        public sbyte ElevatorTutorial2(UpdateContext updateContext)
        {
            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 2:
                    if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        PlayerController playerController = (PlayerController)player.controller;

                        this.PopUp(updateContext, playerController.playerIndex, Symbols.ElevatorTutorial2, Symbols.UndergroundBaseTutorialTitle);
                        return 3;
                    }

                    return -1;
                case 3:
                    if (popupMenu != null)
                    {
                        return 3;
                    }

                    return -1;
            }

            return -1;
        }

        /// <summary>
        /// Same two-step pattern on steps 4 and 5; it does not set the completion flag.
        /// </summary>
        public sbyte ElevatorTutorial3(UpdateContext updateContext)
        {
            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 4:
                    if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        PlayerController playerController = (PlayerController)player.controller;

                        this.PopUp(updateContext, playerController.playerIndex, Symbols.ElevatorTutorial3, Symbols.UndergroundBaseTutorialTitle);
                        return 5;
                    }

                    return -1;
                case 5:
                    if (popupMenu != null)
                    {
                        return 5;
                    }

                    return -1;
            }

            return -1;
        }

        /// <summary>
        /// The only tutorial that sets firstTimeUndergroundBaseElevator. Once its popup closes,
        /// later rides skip all four tutorials.
        /// </summary>
        public sbyte ElevatorTutorial4(UpdateContext updateContext)
        {
            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 6:
                    if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator)
                    {
                        PlayerController playerController = (PlayerController)player.controller;

                        this.PopUp(updateContext, playerController.playerIndex, Symbols.ElevatorTutorial4, Symbols.UndergroundBaseTutorialTitle);
                        return 7;
                    }

                    return -1;
                case 7:
                    if (popupMenu != null)
                    {
                        return 7;
                    }

                    updateContext.GameState.storyProgress.firstTimeUndergroundBaseElevator = true;
                    return -1;
            }

            return -1;
        }
    }
}
