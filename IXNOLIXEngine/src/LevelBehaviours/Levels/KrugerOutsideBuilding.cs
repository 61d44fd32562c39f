/*
 * Level behaviours for several act-two maps, each deriving from LevelBehaviour and overriding only
 * the hooks it needs. KrugerOutsideBuilding runs a crash cutscene whenever story flags show Wes
 * beaten but the Harrier not yet crashed. In that state it holds back ambient spawns, spawns the
 * story cast, drives effects off the falling rubble each frame, and steps a dialogue scenario that
 * ends by warping and autosaving. KrugerSideOfBuilding simulates an ascending window-washer
 * platform by scrolling background shims with a counter, pausing at fixed heights for
 * helicopter-delivered fights and warping once the top is reached. The remaining classes set
 * district and outdoor flags and adjust a few actors at level start.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Actors.Heroes;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    /// <summary>
    /// Story level for the crash cutscene. BeginLevel picks the rubble's state,
    /// BeginLevelStoryTriggers spawns the cast and starts the scenario, BeforeUpdate adds effects
    /// while the rubble falls, and ScenarioTick runs the dialogue through Act2Closer.
    /// </summary>
    class KrugerOutsideBuilding : LevelBehaviour, IAmActTwoContent
    {
        /// <summary>
        /// Found at BeginLevel and reused by BeforeUpdate and the scenario steps. Outside the crash
        /// scene it may hold an actor that BeginLevel has just destroyed.
        /// </summary>
        HarrierRubble rubble;

        /// <summary>
        /// Stored as sbyte to match the scenario step API. Act2Closer is implicitly 0, the first
        /// step ScenarioTick handles.
        /// </summary>
        enum Scenarios : sbyte
        {
            None = -1,

            Act2Closer
        }

        public override MapDistrict District { get { return MapDistrict.MervilleCentral; } }
        public override bool IsOutdoors { get { return true; } }

        /// <summary>
        /// Until storyProgress.adamDefeated is set, the teleporter into kruger-behind-building is
        /// refused. Every other teleporter falls through to the base rule.
        /// </summary>
        public override bool PlayerWantsToTeleport(Engine.Actors.Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            if (!updateContext.GameState.storyProgress.adamDefeated && teleporter.TargetLevel == "levels\\kruger-behind-building")
                return false;
            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        /// <summary>
        /// This and the two overrides below share one guard: in the crash scene they return before
        /// the base spawner runs, so only the cutscene cast is present.
        /// </summary>
        protected override void SpawnCitizens(UpdateContext updateContext)
        {
            // Does not want no stinkin damned citizens coming to watch the Wes spectacle
            if (IsInCrashScene(updateContext))
                return;

            base.SpawnCitizens(updateContext);
        }

        protected override void SpawnCops(UpdateContext updateContext)
        {
            // Does not want no stinkin damned cops coming to watch the Wes spectacle
            if (IsInCrashScene(updateContext))
                return;

            base.SpawnCops(updateContext);
        }

        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
        {
            // Does not want no stinkin damned gangsters coming to watch the Wes spectacle
            if (IsInCrashScene(updateContext))
                return;

            base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
        }

        /// <summary>
        /// The base triggers run first. The cast is added only in the crash scene, so a revisit
        /// after harrierCrashed spawns none of them.
        /// </summary>
        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            base.BeginLevelStoryTriggers(updateContext);

            // The Wes Reveal//

            if (IsInCrashScene(updateContext))
            {
                // Each cast member stands at the first level position tagged with its symbol. It
                // uses ControllerType.None, so the scenario alone moves it.
                var wes = IXNOLIX.Engine.Actors.Heroes.Wes.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Wes][0].position, ControllerType.None, Team.Civilian);
                wes.Name = updateContext.GetSingleStringUppercase(new TagSet(wes.animationSet.behaviour, Symbols.Name));
                wes.stamina = 0x7FFF; // Just so I don't need to make a special-case for Wes when all players died and we're respawning without anyone alive.
                updateContext.Spawn(wes);
                // Wes and Chris are unlocked for every player when the cutscene starts, not when
                // it ends, so leaving early still keeps the unlock.
                updateContext.GameState.UnlockForEveryoneWithStatsBoost(CharacterType.Wes);

                var chris = IXNOLIX.Engine.Actors.Heroes.Chris.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position, Chris.ChrisType.Story, ControllerType.None, Team.Civilian);
                chris.Name = updateContext.GetSingleStringUppercase(new TagSet(chris.animationSet.behaviour, Symbols.Name));
                chris.stamina = 0x7FFF;
                updateContext.Spawn(chris);
                updateContext.GameState.UnlockForEveryoneWithStatsBoost(CharacterType.Chris);
                
                // Merv is spawned facing left; step 0 of Act2Closer turns him right to face Chris.
                Merv merv = Merv.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Merv][0].position, facingLeft: true);
                updateContext.Spawn(merv);

                // Sets step 0 of Act2Closer so ScenarioTick starts calling it. The IfNotStarted
                // form leaves a scenario already in progress untouched.
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Act2Closer);
            }
        }

        /// <summary>
        /// Picks one of three rubble states from the story flags. In the crash scene the rubble
        /// stays whole for the scenario to crash later. After a crash it is frozen on its final
        /// frame. Before Wes is beaten it is removed entirely.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            // Setup for intro scene where Harrier rubble seen
            rubble = GetActor<HarrierRubble>(updateContext);
            var crashScene = IsInCrashScene(updateContext);
            if (crashScene)
            {
                // Do nothing! Play intro with the falling rubble
            }
            else if (updateContext.GameState.storyProgress.harrierCrashed)
            {
                // Leave rubble here and just draw the last frame of animation
                rubble.currentAnimation.frame = rubble.currentAnimation.animation.FrameCount - 1;
            }
            else
            {
                // Destroyed only outside the crash scene, so BeforeUpdate and Act2Closer, which
                // use rubble only in that scene, never reach this actor.
                updateContext.Destroy(rubble);
            }
            
            // Runs after the rubble decision, once all spawning for the level start is done.
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);
            // Actors left suspended by the cutscene are dealt with here before the next level
            // loads, in case the level is left mid-scenario.
            updateContext.GameState.CleanupSuspendedByStory();
        }

        /// <summary>
        /// True only between the wesDefeated and harrierCrashed flags. Setting harrierCrashed ends
        /// the crash scene on every later entry.
        /// </summary>
        static bool IsInCrashScene(UpdateContext updateContext)
        {
            return updateContext.GameState.storyProgress.wesDefeated && !updateContext.GameState.storyProgress.harrierCrashed;
        }

        /// <summary>
        /// Runs only while the rubble is in HarrierRubble.CrashingState, which starts once scenario
        /// step 2 calls Crash. Before that, nothing here fires.
        /// </summary>
        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // The Wes Reveal//

            var crashScene = updateContext.GameState.storyProgress.wesDefeated && !updateContext.GameState.storyProgress.harrierCrashed;
            if (crashScene && rubble != null && rubble.CurrentState is HarrierRubble.CrashingState)
            {
                // On ticks chosen by DutyCycle(2), one random point inside the rubble image's
                // bounds is tested, so small explosions land only on opaque pixels.
                if (updateContext.DutyCycle(2))
                {
                    var alpha = rubble.GetAlphaMask();
                    var imageBounds = alpha.Bounds;
                    // Random.Next(n) returns 0 to n-1, so mapX stays in [X, X+Width). For bounds
                    // X=100 and Width=80 it lies in 100..179.
                    int mapX = imageBounds.X + updateContext.random.Next(imageBounds.Width);
                    int mapY = imageBounds.Y + updateContext.random.Next(imageBounds.Height);
                    // Transparent pixels, and points off the mask where GetOrDefault returns
                    // false, spawn nothing on this tick.
                    if (alpha.GetOrDefault(mapX, mapY, false))
                    {
                        // Effects sit one unit below the rubble's physics start height. Y is
                        // lowered by that same startZ so the raised effect lines up with the
                        // sampled image row.
                        var startZ = rubble.position.Z + rubble.animationSet.physicsStartZ - 1;
                        Position boomPosition = new Position(mapX, mapY - startZ, startZ);
                        RocketBoomEffect boom = RocketBoomEffect.Create(updateContext, boomPosition, drawInFrontOf: rubble);
                        updateContext.Spawn(boom);
                    }
                }

                // Do bigger boom on last frame, play sound, spawn money
                if (rubble.currentAnimation.frame == rubble.currentAnimation.animation.FrameCount - 1 && rubble.currentAnimation.tick == 0)
                {
                    // Bigger boom
                    updateContext.GroundThumpScreenShake();
                    // Runs on a single tick, the first of the final frame, because the tick == 0
                    // test blocks it on later ticks of that frame.
                    var startZ = rubble.position.Z + rubble.animationSet.physicsStartZ - 1;
                    var alpha = rubble.GetAlphaMask();
                    var imageBounds = alpha.Bounds;
                    // X is kept at least 5 units inside the walkable span and inside the image.
                    // For Walkable 0..400 and image 350..500, money spawns in 5..394 ∩ 350..500,
                    // that is 350..394.
                    int xStart = Math.Max(updateContext.GameState.currentLevel.Walkable.StartX + 5, imageBounds.Left);
                    int xEnd = Math.Min(updateContext.GameState.currentLevel.Walkable.EndX - 5, imageBounds.Right);

                    // Spawn money
                    for (int i = 0; i < 20; i++)
                    {
                        // Next(min, max) excludes max, so the right edge itself is never picked.
                        int mapX = updateContext.random.Next(xStart, xEnd);
                        // Keeps a 10-pixel margin at top and bottom of the image. For Y=40 and
                        // Height=120 the row is 50..149.
                        int mapY = imageBounds.Y + 10 + updateContext.random.Next(imageBounds.Height - 20);

                        Position position = new Position(mapX, mapY - startZ, startZ);
                        // Twenty drops of 200 each, so 4000 in total, marked NotWanted.
                        Money money = Money.SpawnMoney(updateContext, 200, position, IXNOLIX.Engine.Story.WantedFor.NotWanted);
                        // Each coin is thrown with random velocity: X in -256..255, Y in
                        // 128..1023, and Z in -320..-65, always negative.
                        money.velocity.X = new PackedVelocity(updateContext.random.Next(-256, 256));
                        money.velocity.Y = new PackedVelocity(updateContext.random.Next(128, 1024));
                        money.velocity.Z = new PackedVelocity(updateContext.random.Next(-320, -64));
                    }
                }
            }
        }

        /// <summary>
        /// Act2Closer is the only scenario, so every step of 0 or more goes to it. A negative step
        /// means no scenario is running.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= 0)
            {
                return Act2Closer(updateContext);
            }

            return (sbyte)-1;
        }

        /// <summary>
        /// Returns the step it expects next: the same number to wait, a higher one to advance, or
        /// -1 to end. Each step runs once per tick, and the waiting steps poll FinishedAllDialogue
        /// so queued lines play in order.
        /// </summary>
        public sbyte Act2Closer(UpdateContext updateContext)
        {
            // With no player, -1 ends the scenario at once. That skips the warp and autosave at
            // the end of this method.
            var firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
                return (sbyte)-1;

            Merv merv = GetActor<Merv>(updateContext);
            Wes wes = GetActor<Wes>(updateContext);
            Chris chris = GetActor<Chris>(updateContext);

            // Merv, Wes and Chris are fetched again on every tick, not cached. Steps after 2 also
            // need the rubble field set in BeginLevel.
            switch (currentScenarioStep)
            {
                case 0:
                    {
                        // The player is unsuspended if they're still alive
                        cameraTarget = merv;

                        merv.facingLeft = false;
                        chris.facingLeft = true;

                        // Players and Wes are frozen while the opening lines play. Step 1 releases
                        // them once those lines finish.
                        SuspendCrashees(updateContext);

                        CueLine(updateContext, merv, new TagSet(Symbols.Act2Closer, Symbols.Merv, Symbols.One), chris);
                        CueLine(updateContext, chris, new TagSet(Symbols.Act2Closer, Symbols.Chris, Symbols.One), merv);
                        CueLine(updateContext, merv, new TagSet(Symbols.Act2Closer, Symbols.Merv, Symbols.Two), chris);

                        return 1;
                    }

                // The Harrier crash is held back until the three opening lines have all finished.
                case 1:
                    if (this.FinishedAllDialogue(updateContext))
                    {
                        // They are released first, so the roll state set next is not overridden by
                        // the story suspension.
                        UnsuspendCrashees(updateContext);

                        if (wes != null)
                            wes.SetState<Wes.BallisticNoBounceForceRollState>(updateContext, true);

                        return 2;
                    }
                    else
                        return 1;

                // Starts the rubble's crash animation, which also turns on the booms and money in
                // BeforeUpdate. Merv turns back to face left.
                case 2:
                    rubble.Crash(updateContext);
                    merv.facingLeft = true;

                    return 3;

                case 3:
                    // Step 3 waits until the crash animation is Done. By then BeforeUpdate has
                    // scattered the money on the last frame.
                    if (!rubble.currentAnimation.Done)
                        return 3;

                    // Give charms
                    merv.SpawnCharm(updateContext, CharmType.Sonix);
                    chris.SpawnCharm(updateContext, CharmType.Sonix);

                    // Decided once here and reused by both of Merv's and Wes's tagged lines in
                    // this step, to pick Many or Single wording.
                    bool manyPlayers = updateContext.players.Count > 1;
                    {
                        var tagSet = new TagSet(Symbols.Act2Closer, Symbols.Merv, Symbols.Three, manyPlayers ? Symbols.Many : Symbols.Single);
                        if (manyPlayers)
                            CueLine(updateContext, merv, tagSet, wes);
                        else
                            CueLine(updateContext, merv, tagSet, wes);
                    }

                    // Lines cued in one step are queued together. Steps 4 to 7 each wait for the
                    // whole queue to empty before cueing more.
                    CueLine(updateContext, wes, new TagSet(Symbols.Act2Closer, Symbols.Wes, Symbols.One), merv);
                    CueLine(updateContext, firstPlayer, new TagSet(Symbols.Act2Closer, Symbols.Player, Symbols.One), wes);
                    {
                        var tagSet = new TagSet(Symbols.Act2Closer, Symbols.Wes, Symbols.Two, manyPlayers ? Symbols.Many : Symbols.Single);
                        if (manyPlayers)
                            CueLine(updateContext, wes, tagSet, merv);
                        else
                            CueLine(updateContext, wes, tagSet, merv);
                    }
                    
                    return 4;

                // Merv's fourth line plays only after the whole step-3 exchange has finished.
                case 4:
                    if (this.FinishedAllDialogue(updateContext))
                    {
                        CueLine(updateContext, merv, new TagSet(Symbols.Act2Closer, Symbols.Merv, Symbols.Four), wes);
                        return 5;
                    }
                    else
                        return 4;

                // Merv's fifth line and his angry state start together, after the fourth line
                // ends.
                case 5:
                    if (this.FinishedAllDialogue(updateContext))
                    {
                        CueLine(updateContext, merv, new TagSet(Symbols.Act2Closer, Symbols.Merv, Symbols.Five), wes);
                        merv.SetState<Merv.AngryState>(updateContext); // Want this to happen after they spawned in
                        return 6;
                    }
                    else
                    {
                        return 5;
                    }

                // Merv returns to idle before the last exchange. Its final line goes to randomly
                // chosen players through CueLinesToRandomPlayers.
                case 6:
                    if (this.FinishedAllDialogue(updateContext))
                    {
                        merv.SetState<Merv.IdleState>(updateContext); // Get him back to reloading that laser
                        CueLine(updateContext, wes, new TagSet(Symbols.Act2Closer, Symbols.Wes, Symbols.Three), merv);
                        CueLine(updateContext, chris, new TagSet(Symbols.Act2Closer, Symbols.Chris, Symbols.Two), wes);
                        CueLine(updateContext, firstPlayer, new TagSet(Symbols.Act2Closer, Symbols.Player, Symbols.Two), chris);
                        CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Act2Closer, Symbols.Player, Symbols.Three), chris);
                        return 7;
                    }
                    else
                    {
                        return 6;
                    }

                // Waiting here ends with break, the only path to the warp code below the switch.
                // Any step not listed in the switch also lands there.
                case 7:
                    if (this.FinishedAllDialogue(updateContext))
                        break;
                    else
                        return 7;
            }

            // The camera is released before warping, so the next level does not keep following
            // Merv.
            cameraTarget = null;
            WarpToNextLevel(updateContext);
            // The autosave runs after the warp is requested, and only on the normal finish, not on
            // the early -1 with no player.
            SaveGame.AutoSaveLocallyAfterWesFight(updateContext, updateContext.GameState, updateContext.Definitions);
            return (sbyte)-1;
        }

        /// <summary>
        /// Players and Wes are released together. Other characters are left as they are, matching
        /// what SuspendCrashees sets.
        /// </summary>
        static void UnsuspendCrashees(UpdateContext updateContext)
        {
            foreach (var actor in updateContext.GameState.actors)
            {
                var character = actor as Character;
                if (character != null)
                {
                    if (character.IsPlayer || character is Wes)
                        character.suspendByStory = false;
                }
            }
        }

        /// <summary>
        /// Only players and Wes are suspended. Chris, Merv and any other actors stay active while
        /// the opening lines play.
        /// </summary>
        static void SuspendCrashees(UpdateContext updateContext)
        {
            foreach (var actor in updateContext.GameState.actors)
            {
                var character = actor as Character;
                if (character != null)
                {
                    if (character.IsPlayer || character is Wes)
                        character.suspendByStory = true;
                }
            }
        }
    }

    /// <summary>
    /// Needs only its district. The IDontReportCrime marker is its only other difference from the
    /// base behaviour.
    /// </summary>
    class KrugerReceptionDesk : LevelBehaviour, IAmActTwoContent, IDontReportCrime
    {
        public override MapDistrict District { get { return MapDistrict.MervilleCentral; } }
    }

    /// <summary>
    /// Elevator ride. Nothing in the world moves upward; scrollY falls from 0 by one per step and
    /// shims are offset by it. The ride pauses at four depths for helicopter fights and ends at
    /// -3200.
    /// </summary>
    class KrugerSideOfBuilding : LevelBehaviour, IAmActTwoContent, IDontReportCrime
    {
        /// <summary>
        /// Argument given to DutyCycle to pace the platform; ElevatorApproachSpeed replaces it once
        /// scrollY is below -2980.
        /// </summary>
        const int ElevatorFullSpeed = 2;
        const int ElevatorApproachSpeed = 3;

        /// <summary>
        /// Added to scrollY on each movement step: -1 while running, 0 while stopped.
        /// </summary>
        sbyte moving;
        /// <summary>
        /// Starts at 0 and only falls, by one per step. The exact-value tests at -201 and -3200
        /// work because no value is ever skipped.
        /// </summary>
        int scrollY;
        /// <summary>
        /// Index of the next fight, 0 to 3. It is 4 after the last, when no threshold case matches
        /// any more.
        /// </summary>
        byte stage;
        /// <summary>
        /// Frame on which the scared guy was triggered, or -1 when no line is pending.
        /// </summary>
        int scaredGuyTriggeredAt = -1;
        /// <summary>
        /// Frame on which the top was reached, or -1 while still climbing. Once set, movement stops
        /// and the warp timer runs.
        /// </summary>
        int reachedTopAt = -1;
        ScaredGuyInBuilding scaredGuy;
        TopPiece topPiece;


        public override MapDistrict District { get { return MapDistrict.MervilleCentral; } }
        public override bool IsOutdoors { get { return true; } }

        /// <summary>
        /// Left empty so no base spawning runs during the ride. Enemies come only from SpawnEvent.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
        }

        /// <summary>
        /// Cached actors can be null. BeforeUpdate checks both before moving them.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            scaredGuy = GetActor<ScaredGuyInBuilding>(updateContext);
            topPiece = GetActor<TopPiece>(updateContext);

            // The platform moves as soon as the level opens, setting moving to -1.
            StartElevator(updateContext);
        }

        /// <summary>
        /// Left empty so base enemy spawning never runs here.
        /// </summary>
        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
        {
            // NO ENEMIES HERE, YOU'RE STUCK AT THIS WINDOW WASHING PLATFORM
        }

        /// <summary>
        /// Zeroing moving keeps scrollY still even on ticks where the movement code runs. fromSpawn
        /// adds the shake and fuse-box explosion used for fight stops, but not for the quiet stop
        /// at the top.
        /// </summary>
        void StopElevator(UpdateContext updateContext, bool fromSpawn)
        {
            moving = 0;
            var elevator = GetActor<WindowWasherPlatform>(updateContext);
            elevator.Stop(updateContext);

            // Blow up fuse
            if (fromSpawn)
            {
                // The fuse-box explosion appears only on fight stops.
                updateContext.GroundThumpScreenShake();
                var fuseBox = GetActor<WindowWasherFuseBox>(updateContext);
                // Y and Z are shifted by the same 18 in opposite directions, so the explosion is
                // raised toward the top of the fuse box.
                Position position = fuseBox.position;
                position.X += 1;
                position.Z += 18;
                position.Y -= 18;
                var boom = IXNOLIX.Engine.Actors.Projectiles.RocketBoomEffect.Create(updateContext, position, drawInFrontOf: fuseBox );
                updateContext.Spawn(boom);
            }

            // Every fuse box and pulley among the actors is stopped, not just the first, so all of
            // them match the platform.
            foreach (var a in updateContext.GameState.actors)
            {
                if (a is WindowWasherFuseBox)
                    ((WindowWasherFuseBox)a).Stop(updateContext);
                if (a is WindowWasherPulley)
                    ((WindowWasherPulley)a).Stop(updateContext);
            }
        }


        /// <summary>
        /// Mirror of StopElevator: moving goes back to -1, and every fuse box and pulley restarts.
        /// </summary>
        void StartElevator(UpdateContext updateContext)
        {
            moving = -1;
            var elevator = GetActor<WindowWasherPlatform>(updateContext);
            elevator.Start(updateContext);

            foreach (var a in updateContext.GameState.actors)
            {
                if (a is WindowWasherFuseBox)
                    ((WindowWasherFuseBox)a).Start(updateContext);
                if (a is WindowWasherPulley)
                    ((WindowWasherPulley)a).Start(updateContext);
            }
        }

        /// <summary>
        /// The order inside matters. Timed events run first, then fight thresholds, then the top
        /// check, and the movement step comes last. A threshold crossed by this tick's movement is
        /// therefore handled on the next tick.
        /// </summary>
        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // Default pace, changed to the approach pace further down when near the top.
            int ticks = ElevatorFullSpeed;

            // About 180 frames after the top is reached, the level warps, but only once queued
            // dialogue has finished. Until then it checks again every tick.
            if (reachedTopAt > -1 && updateContext.TimeElapsed(reachedTopAt, 180))
            {
                if (FinishedAllDialogue(updateContext))
                    WarpToNextLevel(updateContext);
            }

            // Fires once, when the ride passes -201, which comes before the first fight at -650.
            if (scaredGuy != null && scaredGuyTriggeredAt == -1 && scrollY == -201)
            {
                scaredGuy.Trigger(updateContext);
                scaredGuyTriggeredAt = updateContext.GameState.frameCounter;
            }

            // After 230 frames the players react with a line chosen by player count. Resetting to
            // -1 stops it repeating.
            if (scaredGuy != null && scaredGuyTriggeredAt > -1 && updateContext.TimeElapsed(scaredGuyTriggeredAt, 230))
            {
                TagSet tags = new TagSet(
                    Symbols.MervSideOfBuilding,
                    Symbols.ScaredGuy,
                    updateContext.players.Count == 1 ? Symbols.Single : Symbols.Many);
                CueLinesToRandomPlayers(updateContext, tags);
                scaredGuyTriggeredAt = -1;
            }

            // Each case fires when scrollY passes the next multiple of -650: -650, -1300, -1950
            // and -2600. stage is incremented after SpawnEvent, so SpawnEvent still sees the old
            // value and picks the matching wave.
            switch (stage)
            {
                case (byte)0:
                    if (scrollY < -650)
                    {
                        SpawnEvent(updateContext);
                        stage++;
                    }
                    break;

                case (byte)1:
                    if (scrollY < -1300)
                    {
                        SpawnEvent(updateContext);
                        stage++;
                    }
                    break;

                case (byte)2:
                    if (scrollY < -1950)
                    {
                        SpawnEvent(updateContext);
                        stage++;
                    }
                    break;

                case (byte)3:
                    if (scrollY < -2600)
                    {
                        SpawnEvent(updateContext);
                        stage++;
                    }
                    break;
            }

            // After the last fight and before the stop at -3200, the platform is paced with
            // ElevatorApproachSpeed.
            if (scrollY < -2980)
                ticks = ElevatorApproachSpeed;

            // The first tick to find scrollY at exactly -3200 stops the platform quietly and
            // starts the warp timer. The reached-top lines then go to random players.
            if (reachedTopAt == -1 && scrollY == -3200)
            {
                StopElevator(updateContext, false);
                this.reachedTopAt = updateContext.GameState.frameCounter;
                CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.MervSideOfBuilding, Symbols.ReachedTop));
            }

            // The name is misleading: it is true when no Helicopter actor is left. canMove also
            // needs AllEnemiesDefeated, so the ride resumes only after the riders and the
            // helicopter are gone.
            bool enemiesDefeated = GetActor<IXNOLIX.Engine.Actors.Vehicles.Helicopter>(updateContext) == null;
            bool canMove = AllEnemiesDefeated(updateContext) && enemiesDefeated;

            // Once the top is reached, scrollY and the attached actors never move again.
            if (reachedTopAt == -1)
            {
                if (canMove && updateContext.DutyCycle(ticks))
                {
                    // A fight stop leaves moving at 0. The first step allowed after the fight
                    // restarts the platform and machinery before moving.
                    if (moving == 0)
                        StartElevator(updateContext);

                    // The shims follow scrollY through TryGetShimPosition. The scared guy and top
                    // piece are moved by the same amount so they stay fixed against the scrolled
                    // backdrop.
                    this.scrollY += moving;


                    if (scaredGuy != null)
                        scaredGuy.position.Y += moving;

                    if (topPiece != null)
                        topPiece.position.Y += moving;
                }
            }
        }

        /// <summary>
        /// Called from BeforeUpdate before stage is incremented, so the switch below sees the index
        /// of the wave that is due.
        /// </summary>
        void SpawnEvent(UpdateContext updateContext)
        {
            updateContext.GroundThumpScreenShake();
            // Stopping here, with the helicopter present, keeps canMove false until the wave is
            // cleared.
            StopElevator(updateContext, true);

            // Fight event spawning code
            switch (this.stage)
            {
                // First wave is four RichKid fighters. They are created at Position.Zero and
                // handed to CreateHelicopter as passengers, so the helicopter sets where they end
                // up.
                case (byte)0:
                    {
                        var p1 = IXNOLIX.Engine.Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p1);
                        var p2 = IXNOLIX.Engine.Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p2);
                        var p3 = IXNOLIX.Engine.Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p3);
                        var p4 = IXNOLIX.Engine.Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);

                        updateContext.Spawn(p4);

                        Helicopter heli = IXNOLIX.Engine.Story.SpawnFactory.CreateHelicopter(
                            updateContext,
                            HelicopterType.RichKids,
                            false,
                            p1, p2, p3, p4);
                        updateContext.Spawn(heli);
                        break;
                    }

                // Second wave is four FistCops in a police helicopter. The random boolean is
                // passed to CreateHelicopter as its third argument; the first wave passes false.
                case (byte)1:
                    {
                        var p1 = IXNOLIX.Engine.Actors.Cops.FistCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil) ;
                        updateContext.Spawn(p1);
                        var p2 = IXNOLIX.Engine.Actors.Cops.FistCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p2);
                        var p3 = IXNOLIX.Engine.Actors.Cops.FistCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p3);
                        var p4 = IXNOLIX.Engine.Actors.Cops.FistCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p4);

                        Helicopter heli = IXNOLIX.Engine.Story.SpawnFactory.CreateHelicopter(
                            updateContext,
                            HelicopterType.Police,
                            updateContext.random.NextBoolean(),
                            p1, p2, p3, p4);
                        updateContext.Spawn(heli);

                        break;
                    }

                // Third wave is the same as the second but with BatonCops.
                case (byte)2:
                    {
                        var p1 = IXNOLIX.Engine.Actors.Cops.BatonCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p1);
                        var p2 = IXNOLIX.Engine.Actors.Cops.BatonCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p2);
                        var p3 = IXNOLIX.Engine.Actors.Cops.BatonCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p3);
                        var p4 = IXNOLIX.Engine.Actors.Cops.BatonCop.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                        updateContext.Spawn(p4);

                        Helicopter heli = IXNOLIX.Engine.Story.SpawnFactory.CreateHelicopter(
                            updateContext,
                            HelicopterType.Police,
                            updateContext.random.NextBoolean(),
                            p1, p2, p3, p4);
                        updateContext.Spawn(heli);

                        break;
                    }

                // Final wave is four distinct backers, announced first by a player line. It
                // arrives in a military helicopter.
                case (byte)3:
                    {
                        CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.MervSideOfBuilding, Symbols.Backer));

                        var p1 = GetRandomNonRepeatingBacker(updateContext);
                        updateContext.Spawn(p1);
                        var p2 = GetRandomNonRepeatingBacker(updateContext);
                        updateContext.Spawn(p2);
                        var p3 = GetRandomNonRepeatingBacker(updateContext);
                        updateContext.Spawn(p3);
                        var p4 = GetRandomNonRepeatingBacker(updateContext);
                        updateContext.Spawn(p4);

                        Helicopter heli = IXNOLIX.Engine.Story.SpawnFactory.CreateHelicopter(
                            updateContext,
                            HelicopterType.Military,
                            updateContext.random.NextBoolean(),
                            p1, p2, p3, p4);
                        updateContext.Spawn(heli);

                        break;
                    }
            }
        }

        /// <summary>
        /// Rolls a BackerType from 0 to Count-1 and rolls again while a backer of that type is
        /// already in deferredSpawn. This way the four backers spawned by the final wave differ, as
        /// long as each earlier Spawn call shows up in deferredSpawn.
        /// </summary>
        static IXNOLIX.Engine.Actors.Gangs.Backer GetRandomNonRepeatingBacker(UpdateContext updateContext)
        {
            BackerType backerType;
            {
                bool found;
                do
                {
                    // Taking Next() modulo Count keeps the roll within the declared backer types.
                    // The cast through byte matches the enum's underlying size.
                    var roll = (BackerType)(byte)(updateContext.random.Next() % (int)BackerType.Count);
                    found = false;
                    // Only deferredSpawn is searched, not the actors already in the level.
                    foreach (var spawned in updateContext.deferredSpawn)
                    {
                        if (spawned is IXNOLIX.Engine.Actors.Gangs.Backer)
                        {
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.Mel && roll == BackerType.Mel)
                                found = true;
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.Kevin && roll == BackerType.Kevin)
                                found = true;
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.Dallaria && roll == BackerType.Dallaria)
                                found = true;
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.Lawrence && roll == BackerType.Lawrence)
                                found = true;
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.John && roll == BackerType.John)
                                found = true;
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.Danny && roll == BackerType.Danny)
                                found = true;
                            if (spawned is IXNOLIX.Engine.Actors.Gangs.Derrick && roll == BackerType.Derrick)
                                found = true;
                        }
                    }
                    // The last roll is kept. The loop exits only when that roll matched nothing.
                    backerType = roll;
                } while (found);
            }

            // Each type maps to its own Create, with the same Position.Zero, combat controller and
            // evil team as the other waves.
            switch (backerType)
            {
                case BackerType.Mel:
                    return IXNOLIX.Engine.Actors.Gangs.Mel.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                case BackerType.Kevin:
                    return IXNOLIX.Engine.Actors.Gangs.Kevin.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                case BackerType.Dallaria:
                    return IXNOLIX.Engine.Actors.Gangs.Dallaria.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                case BackerType.Lawrence:
                    return IXNOLIX.Engine.Actors.Gangs.Lawrence.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                case BackerType.John:
                    return IXNOLIX.Engine.Actors.Gangs.John.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                case BackerType.Danny:
                    return IXNOLIX.Engine.Actors.Gangs.Danny.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                case BackerType.Derrick:
                    return IXNOLIX.Engine.Actors.Gangs.Derrick.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
                // Reached only by a BackerType value with no case above, which the modulo roll can
                // produce only if Count is larger than the listed types.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Places each background shim against the simulated climb. Fixed shims ignore scrolling.
        /// SemiFixed shims move a third as far for parallax, and others move fully. With scrollY =
        /// -300, a SemiFixed shim moves by -100 and a plain one by -300. Integer division truncates
        /// toward zero, so -301 also gives -100.
        /// </summary>
        public override bool TryGetShimPosition(int i, Shim shim, out Position position)
        {
            int viewScrollY = scrollY;
            // Fixed is tested first, so a shim carrying both keys counts as Fixed.
            if (shim.properties.ContainsKey(Symbols.Fixed))
            {
                position = shim.Position;
                return true;
            }

            int z = shim.Position.Z;
            if (shim.properties.ContainsKey(Symbols.SemiFixed))
                position = new Position(shim.Position.X, shim.Position.Y + viewScrollY / 3, z);
            else
                position = new Position(shim.Position.X, shim.Position.Y + viewScrollY, z);
    
            return true;
        }
    }

    /// <summary>
    /// Outdoor courtyard that may add a rare Telretor at level start.
    /// </summary>
    class LittleTokyoCourtyard : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District { get { return MapDistrict.LittleTokyoEast; } }
        public override bool IsOutdoors { get { return true; } }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Telretor is a rare spawn gated on NextBoolean(25). If no spawn position tagged
            // Telretor is found, nothing appears.
            if (updateContext.random.NextBoolean(25))
            {
                Position telretorPosition;
                if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out telretorPosition, PreferSpawnHeight.Low, Symbols.Telretor))
                    updateContext.Spawn(IXNOLIX.Engine.Actors.NPCs.Backers.Telretor.Create(updateContext, telretorPosition));
            }

            // Runs whether or not Telretor was spawned.
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }
    }

    /// <summary>
    /// Gets its behaviour from WaterHazardLevelBehaviour and marks itself as an outdoor street.
    /// </summary>
    class LittleTokyoStreet : WaterHazardLevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District { get { return MapDistrict.LittleTokyoCentral; } }
        public override bool IsOutdoors { get { return true; } }
        public override bool IsStreet { get { return true; } }
    }

    /// <summary>
    /// Outdoor helicopter zone that keeps the subway rubble only from act 3 onward.
    /// </summary>
    class OceanHeightsBuildings : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District { get { return MapDistrict.RollingwoodCentral; } }
        public override bool IsOutdoors { get { return true; } }
        public override bool IsHelicopterZone { get { return true; } }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Before act 3 the rubble is taken straight out of the actors list, not through
            // updateContext.Destroy as in KrugerOutsideBuilding. A level without SubwayRubble is
            // left unchanged.
            if (updateContext.GameState.storyProgress.Act < 3)
            {
                var subwayRubble = GetActor<SubwayRubble>(updateContext);
                if (subwayRubble != null)
                    updateContext.GameState.actors.Remove(subwayRubble);
            }
        }
    }
}
