/*
 * After the level is cleared, and if the story says Old Rocko should appear and he is not already
 * the kingpin tag-along, this spawns him talking and uncatchable at the first Kingpin position.
 * When any player comes within 40 x-units, a scenario starts. Rocko says entrance or got-away
 * lines. Once dialogue ends he becomes the tag-along and walks the Kingpin path. When he arrives
 * or the path fails, the camera is released and he flees to the nearest exit. Team.Good actors get
 * empty input while story mode controls them.
 */
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RiversideUnderBridge : WaterHazardLevelBehaviour, IAmActOneContent
	{
        public override MapDistrict District { get { return MapDistrict.SticksvilleCentral; } }
        public override bool IsOutdoors { get { return true; } }

        /// <summary>
        /// OldRocko is step 0, and the scenario's later steps are that value plus 1 to 3.
        /// </summary>
        enum Scenarios : sbyte
        {
            None = -1,
            OldRocko,
        }

		/// <summary>
		/// Spawning sets the first flag and the proximity trigger sets the second; each happens at
		/// most once per instance of this behaviour.
		/// </summary>
		bool oldRockoAppeared;
		bool oldRockoTriggered;
        
        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // Rocko is not spawned again while he is already following the players as the kingpin
            // tag-along.
            bool shouldActuallyOldRockoAppear = updateContext.GameState.storyProgress.ShouldOldRockoAppear && !(updateContext.GameState.storyProgress.tagAlong == TagAlong.KingpinRocko);

            // The trigger check runs before the spawn check, so the cutscene can start on the
            // update after Rocko appears at the earliest.
            if(oldRockoTriggered == false && oldRockoAppeared)
            {
                OldRocko rocko = GetActor<OldRocko>(updateContext);
                if(rocko != null)
                {
                    if(NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, rocko.position, 40))
                    {
                        //trigger the cutscene
                        SetScenario(updateContext, (sbyte)Scenarios.OldRocko);
                        oldRockoTriggered = true;
                    }
                }
            }

            if (oldRockoAppeared == false)
            {
                if (shouldActuallyOldRockoAppear && LevelIsCleared(updateContext))
                {
                    // Takes the first entry of the level's Kingpin positions, so the level must
                    // define at least one.
                    Position characterPosition = updateContext.GameState.currentLevel.positions[Symbols.Kingpin][0].position;
                    OldRocko rocko = OldRocko.Create(updateContext, characterPosition);
                    rocko.canBeCaught = false;
                    rocko.SetState<TalkingState>(updateContext);
                    updateContext.GameState.actors.Add(rocko);
                    GetStoryControllerFor(rocko);

                    oldRockoAppeared = true;
                }
            }
        }

        /// <summary>
        /// Any non-negative step is handed to OldRockoKingpin; the returned value becomes the next
        /// step, and -1 ends the scenario.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= 0)
            {
                return OldRockoKingpin(updateContext);
            }
            return -1;
        }

		/// <summary>
		/// Every Team.Good actor gets a blank InputState and so stands idle during story control;
		/// other actors use the base behaviour.
		/// </summary>
		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			if (owner.team == Team.Good)
			{
				nextInputState = new InputState();
				return true;
			}
			return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}
        /// <summary>
        /// A step machine. Step 0 cues the lines and returns 1. Step 1 waits for the dialogue, then
        /// starts the path and returns 2. Step 2 waits until Rocko arrives or the path fails, then
        /// returns 3. Step 3 releases the camera and drops to the flee below. If Rocko is missing,
        /// it returns -1 at once.
        /// </summary>
        public sbyte OldRockoKingpin(UpdateContext updateContext)
        {
            Actors.NPCs.OldRocko rocko = GetActor<Actors.NPCs.OldRocko>(updateContext);
            if (rocko == null)
            {
                return -1;
            }

            switch (currentScenarioStep)
            {
                case (sbyte)Scenarios.OldRocko:
                    updateContext.GameState.dialogue.Clear();
                    rocko.SetState<TalkingState>(updateContext);
                    cameraTarget = rocko;
                    // Rocko says the got-away lines if he escaped earlier, and the entrance lines
                    // otherwise.
                    LevelBehaviour.CueLines(updateContext, rocko, updateContext.GameState.storyProgress.oldRockoEscaped ? new TagSet(Symbols.OldRocko, Symbols.GotAway) : new TagSet(Symbols.OldRocko, Symbols.Entrance));
                    return 1;
                case (sbyte)Scenarios.OldRocko + 1:
                    if (FinishedAllDialogue(updateContext))
                    {
                        // Making Rocko the tag-along also stops BeforeUpdate from spawning him
                        // again, and the flee counter starts over from zero.
                        updateContext.GameState.storyProgress.tagAlong       = TagAlong.KingpinRocko;
                        updateContext.GameState.storyProgress.timesKingpinFled = 0;
                        var oldRockoController = GetStoryControllerFor(rocko);
                        rocko.SetState<Actors.Ambulator.IdleState>(updateContext);
                        oldRockoController.FollowPath(updateContext, rocko, Symbols.Kingpin);
                        return 2;
                    }
                    return (sbyte)Scenarios.OldRocko + 1;
                case (sbyte)Scenarios.OldRocko + 2:
                    var oldRockoController2 = GetStoryControllerFor(rocko);
                    if (oldRockoController2.DidArriveOrFail(updateContext, rocko))
                    {
                        return 3;
                    }
                    return (sbyte)Scenarios.OldRocko + 2;
                case (sbyte)Scenarios.OldRocko + 3:
                    cameraTarget = null;
                    break;
            }

            // Reached from step 3, or from any step value the switch does not match: Rocko leaves
            // the level and the scenario ends.
            rocko.FleeToNearestExit(updateContext);
            return -1;
        }
	}
}
