/*
 * Drives the arcade shopping street. It removes the door construction once Purple Bee has been
 * beaten in the alley, and players say a line when they first near the arcade door. After the
 * first mission is given, it stages Purple Bee's appearance as a scripted scenario. That scenario
 * spawns the boss, holds the camera on it, then has it run to the back-alley teleporter. While
 * story control runs, only civilians and the boss Purple Bee get input from the base logic.
 */
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ArcadeShoppingStreet : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.FlatironsWest;
            }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        public override bool IsStreet
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Stops the boss from being spawned more than once while this behaviour is live.
        /// </summary>
        bool purpleBeeAppeared;

        /// <summary>
        /// The construction is only destroyed after base setup has placed the level's actors; spawn
        /// cleanup runs last.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            if(updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
            {
                ArcadeDoorConstruction construction = GetActor<ArcadeDoorConstruction>(updateContext);
                updateContext.Destroy(construction);
            }
            BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// One-shot flag so the arcade-door line is cued only once.
        /// </summary>
        bool saidThingAboutDoor;

        /// <summary>
        /// Any other owner gets a default, empty input state and a true result, so it receives no
        /// button input from story control here.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
        {
            PurpleBee purpleBee = owner as PurpleBee;
            bool allowsControl = owner.team == Team.Civilian || (purpleBee != null && purpleBee.IsBoss);
            if (!allowsControl)
            {
                nextInputState = default(fwd.rollback.InputState);
                return true;
            }
            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if(!saidThingAboutDoor && !updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
            {
                var arcadeDoor = GetActor<ArcadeDoor>(updateContext);
                // The door line fires once any player is within 40 units on X of the door.
                if (arcadeDoor != null && NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, arcadeDoor.position, 40))
                {
                    CueLinesToRandomPlayers(updateContext, new TagSet(new[] { Symbols.ArrivedAtArcade }));
                    saidThingAboutDoor = true;
                }
            }
            bool shouldPurpleBeeAppear = !updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley && updateContext.GameState.storyProgress.firstMissionGiven;
            if(!purpleBeeAppeared)
            {
                if(shouldPurpleBeeAppear)
                {
                    // Purple Bee spawns at the level's first PurpleBee position, and only if the
                    // scenario actually starts with a player within 150 on X.
                    Position spawn = updateContext.GameState.currentLevel.positions[Symbols.PurpleBee][0].position;
                    if(TryStartScenarioIfAnyPlayerWithinXRangeOf(updateContext, spawn, distanceX: 150, scenario: (sbyte)Scenarios.PurpleBeeAppeared))
                    {
                        PurpleBee purpleBee = PurpleBee.CreateBoss(updateContext, spawn, Team.Evil);
                        updateContext.Spawn(purpleBee);
                        purpleBeeAppeared = true;
                    }
                }
            }
        }

        /// <summary>
        /// There is only one scenario, so any step of 0 or more runs the Purple Bee sequence.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= 0)
            {
                return PurpleBeeAppeared(updateContext);
            }
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Each case returns the step to run next, and returning Scenarios.None ends the scenario.
        /// Step 0 waits until the spawned boss can be found. Steps 1 and 3 hold until WaitFor(60)
        /// and WaitFor(150) report done. Step 2 hands the boss to a story controller that runs it
        /// to the back-alley teleporter's navigation target.
        /// </summary>
        public sbyte PurpleBeeAppeared(UpdateContext updateContext)
        {
            PurpleBee purpleBee = GetActor<PurpleBee>(updateContext);
            switch (currentScenarioStep)
            {
                case 0:
                    if (purpleBee == null)
                    {
                        return 0;
                    }
                    cameraTarget = purpleBee;
                    purpleBee.SpawnCharm(updateContext, CharmType.Star);
                    updateContext.PlayCueWorld(CueName.YelpSound, purpleBee);
                    return 1;
                case 1:
                    if(WaitFor(60))
                    {
                        return 2;
                    }
                    return 1;
                case 2:
                    if (purpleBee != null)
                    {
                        Position escapeSpot = NavigationHelpers.GetTeleporterNavigationTarget(updateContext, "levels\\arcade-back-alley");
                        purpleBee.SetState<Ambulator.RunningState>(updateContext, false);
                        StoryController storyController = GetStoryControllerFor(purpleBee);
                        purpleBee.controller = storyController;
                        cameraTarget = purpleBee;
                        storyController.MoveTo(updateContext, purpleBee, escapeSpot);
                        return 3;
                    }
                    // If the boss is gone by step 2, it falls through to the shared ending.
                    break;
                case 3:
                    if(purpleBee != null && !WaitFor(150))
                    {
                        return 3;
                    }
                    break;
            }
            // Every way out ends here: the boss gets BecomeInvincibleAfterRespawn with false, and
            // the camera goes back to normal.
            if(purpleBee != null)
            {
                purpleBee.BecomeInvincibleAfterRespawn(updateContext, false);
            }
            cameraTarget = null;
            return (sbyte)Scenarios.None;
        }

        enum Scenarios : sbyte
        {
            None = -1,
            /// <summary>
            /// Takes the value 0 because it follows None = -1, which matches the first scenario
            /// step.
            /// </summary>
            PurpleBeeAppeared
        }
    }
}
