/*
 * Spawns Old Tex at the first Kingpin position once the level is cleared, if the story wants him
 * and he is not already the kingpin tag-along. He appears talking and cannot be caught. A player
 * within 40 x-units starts a four-step scenario. Tex speaks, then after the dialogue becomes the
 * tag-along and follows the Kingpin path. After arriving or failing, he releases the camera and
 * flees. While story mode is in control, Team.Good actors receive empty input.
 */
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using GamePhysics = IXNOLIX.Engine.GamePhysics;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class SewerPlant : LevelBehaviour, IAmActOneContent
	{
	    public override MapDistrict District { get { return MapDistrict.SticksvilleWest; } }
		public override bool IsOutdoors { get { return true; } }

        /// <summary>
        /// OldTex is step 0, and the scenario's later steps are that value plus 1 to 3.
        /// </summary>
        enum Scenarios : sbyte
        {
            None = -1,
            OldTex,
        }

        /// <summary>
        /// The first flag is set when Tex spawns and the second when a player gets close; neither
        /// is ever reset.
        /// </summary>
        bool oldTexAppeared;
        bool oldTexTriggered;

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // Tex is not spawned while he is already tagging along as the kingpin.
            bool shouldActuallyOldTexAppear = updateContext.GameState.storyProgress.ShouldOldTexAppear && !(updateContext.GameState.storyProgress.tagAlong == TagAlong.KingpinTex);

            // This check comes before spawning, so the cutscene can trigger on the update after
            // Tex appears at the earliest.
            if(oldTexTriggered == false && oldTexAppeared)
            {
                OldTex tex = GetActor<OldTex>(updateContext);
                if(tex != null)
                {
                    if(NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, tex.position, 40))
                    {
                        //trigger the cutscene
                        SetScenario(updateContext, (sbyte)Scenarios.OldTex);
                        oldTexTriggered = true;
                    }
                }
            }

            if (oldTexAppeared == false)
            {
                if (shouldActuallyOldTexAppear && LevelIsCleared(updateContext))
                {
                    // The level must define at least one Kingpin position, and the first one is
                    // used.
                    Position characterPosition = updateContext.GameState.currentLevel.positions[Symbols.Kingpin][0].position;
                    OldTex tex = OldTex.Create(updateContext, characterPosition);
                    tex.canBeCaught = false;
                    tex.SetState<TalkingState>(updateContext);
                    updateContext.GameState.actors.Add(tex);
                    GetStoryControllerFor(tex);

                    oldTexAppeared = true;
                }
            }
        }

        /// <summary>
        /// A non-negative step runs OldTexKingpin, whose return value becomes the next step; -1
        /// ends the scenario.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= 0)
            {
                return OldTexKingpin(updateContext);
            }
            return -1;
        }

		/// <summary>
		/// Team.Good actors get an empty InputState, which keeps them still while the story runs;
		/// everyone else uses the base behaviour.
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
        /// Steps: 0 cues lines and returns 1. 1 waits for all dialogue, then starts the path and
        /// returns 2. 2 waits until Tex arrives or fails and returns 3. 3 clears the camera target
        /// and falls through to the flee. If Tex is missing, it returns -1.
        /// </summary>
        public sbyte OldTexKingpin(UpdateContext updateContext)
        {
            Actors.NPCs.OldTex tex = GetActor<Actors.NPCs.OldTex>(updateContext);
            if (tex == null)
            {
                return -1;
            }

            switch (currentScenarioStep)
            {
                case (sbyte)Scenarios.OldTex:
                    updateContext.GameState.dialogue.Clear();
                    tex.SetState<TalkingState>(updateContext);
                    cameraTarget = tex;
                    // If Tex escaped before, he uses the got-away lines; otherwise he uses the
                    // entrance lines.
                    LevelBehaviour.CueLines(updateContext, tex, updateContext.GameState.storyProgress.oldTexEscaped ? new TagSet(Symbols.OldTex, Symbols.GotAway) : new TagSet(Symbols.OldTex, Symbols.Entrance));
                    return 1;
                case (sbyte)Scenarios.OldTex + 1:
                    if (FinishedAllDialogue(updateContext))
                    {
                        // Setting the tag-along blocks any respawn in BeforeUpdate, and the flee
                        // counter is reset to zero.
                        updateContext.GameState.storyProgress.tagAlong       = TagAlong.KingpinTex;
                        updateContext.GameState.storyProgress.timesKingpinFled = 0;
                        var oldTexController = GetStoryControllerFor(tex);
                        tex.SetState<Actors.Ambulator.IdleState>(updateContext);
                        oldTexController.FollowPath(updateContext, tex, Symbols.Kingpin);
                        return 2;
                    }
                    return (sbyte)Scenarios.OldTex + 1;
                case (sbyte)Scenarios.OldTex + 2:
                    var oldTexController2 = GetStoryControllerFor(tex);
                    if (oldTexController2.DidArriveOrFail(updateContext, tex))
                    {
                        return 3;
                    }
                    return (sbyte)Scenarios.OldTex + 2;
                case (sbyte)Scenarios.OldTex + 3:
                    cameraTarget = null;
                    break;
            }

            // Runs after step 3 or for any unmatched step: Tex heads for the nearest exit and the
            // scenario ends.
            tex.FleeToNearestExit(updateContext);
            return -1;
        }
	}
}
