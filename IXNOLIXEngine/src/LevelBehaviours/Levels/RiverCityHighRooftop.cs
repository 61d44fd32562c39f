/*
 * Runs a night-time Old Ivan scene on this rooftop. Once the level is cleared and the story
 * conditions hold, Ivan is spawned at the first Kingpin position. When a player comes within 40 of
 * him on X, the OldIvan scenario starts. ScenarioTick then steps through dialogue, making him the
 * tag-along, and waiting on his story controller, and it ends with a rolling jump toward the Jump
 * position.
 */
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RiverCityHighRooftop : RCHSLevel, IAmActOneContent
	{
		enum Scenarios : sbyte
		{
			None = -1,
			OldIvan = 0
		}
		/// <summary>
		/// Set once when Ivan is spawned and once when the scene starts; nothing here clears them,
		/// so each happens at most once per instance.
		/// </summary>
		bool oldIvanAppeared, oldIvanTriggered;

		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
			// Making Ivan the tag-along in step 1 turns this false, so he is not offered again.
			bool oldIvan = updateContext.GameState.storyProgress.clock.IsNight && updateContext.GameState.storyProgress.ShouldOldIvanAppear && updateContext.GameState.storyProgress.tagAlong != TagAlong.KingpinIvan;
			// Runs before the spawn check, so the scene can start no earlier than the update after
			// Ivan appears.
			if (!oldIvanTriggered && oldIvanAppeared)
			{
				OldIvan ivan = GetActor<OldIvan>(updateContext, true);
				if (ivan != null && NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, ivan.position, 40))
				{
					SetScenario(updateContext, (int)Scenarios.OldIvan);
					oldIvanTriggered = true;
				}
			}
			if (!oldIvanAppeared)
			{
				if (oldIvan && LevelIsCleared(updateContext))
				{
					var bottomHalfPlayerPosition = updateContext.GameState.currentLevel.positions[Symbols.Kingpin][0].position;
					var ivan = OldIvan.Create(updateContext, bottomHalfPlayerPosition);
					FacingHelper.FaceClosestPlayerForStory(ivan, updateContext);
					ivan.canBeCaught = false;
					updateContext.GameState.actors.Add(ivan);
					GetStoryControllerFor(ivan);
					oldIvanAppeared = true;
				}
			}
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			// OldIvan is the only scenario, so any non-negative step goes to OldIvanKingpin. The
			// returned value is the next step, and None (-1) ends the scene.
			if (currentScenarioStep >= 0)
			{
				return OldIvanKingpin(updateContext);
			}
			else
			{
				return (sbyte)Scenarios.None;
			}
		}

		public override bool GetStoryModeControl(UpdateContext updateContext, Controllers.IController controller, Actors.Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
		{
			// Good-team ambulators get an empty input and are reported as handled; all others
			// defer to the base.
			if (owner.team == Team.Good)
			{
				nextInputState = fwd.rollback.InputState.None;
				return true;
			}
			else
				return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}

		public sbyte OldIvanKingpin(UpdateContext updateContext)
		{
			OldIvan ivan = GetActor<OldIvan>(updateContext, true);
			if (ivan == null)
				return (sbyte)Scenarios.None;
			// A missing Ivan ends the scenario at once. Step 0 picks the GotAway or Entrance
			// lines, depending on whether he was defeated before.
			switch (currentScenarioStep)
			{
				case 0:
					updateContext.GameState.dialogue.Clear();
					ivan.SetState<Actors.MortalHost.TalkingState>(updateContext);
					cameraTarget = ivan;
					CueLines(updateContext, ivan, updateContext.GameState.storyProgress.oldIvanDefeated ?
						new Pixel3D.TagSet(Symbols.OldIvan, Symbols.GotAway) : new Pixel3D.TagSet(Symbols.OldIvan, Symbols.Entrance));
					return (sbyte)(currentScenarioStep + 1);
				// Holds on this step until all dialogue is finished, then records Ivan as the
				// tag-along and resets the flee count.
				case 1:
					if (FinishedAllDialogue(updateContext))
					{
						updateContext.GameState.storyProgress.tagAlong = TagAlong.KingpinIvan;
						updateContext.GameState.storyProgress.timesKingpinFled = 0;
						ivan.SetState<Ambulator.IdleState>(updateContext);
						return (sbyte)(currentScenarioStep + 1);
					}
					return (sbyte)(currentScenarioStep);
				case 2:
					var storyController = GetStoryControllerFor(ivan);
					if (storyController.DidArriveOrFail(updateContext, ivan))
					{
						return (sbyte)(currentScenarioStep + 1);
					}
					return (sbyte)(currentScenarioStep);
				// Step 3, like any step outside 0 to 2, leaves the switch and ends in the flee and
				// jump below, returning None.
				case 3:
					cameraTarget = null;
					break;
			}
			var pos = updateContext.GameState.currentLevel.positions[Symbols.Jump][0].position;
			ivan.facingLeft = true;
			ivan.FleeToNearestExit(updateContext);
			DoubleJumpTo(ivan, pos, updateContext);
			return (sbyte)Scenarios.None;
		}

		private void DoubleJumpTo(Kingpin kingpin, Pixel3D.Position targetPosition, UpdateContext updateContext)
		{
			// The state is set before the velocities are written, so the roll uses this launch
			// vector.
			var toTarget = Ballistics.GetVelocityToHit(kingpin.position, targetPosition, 100, -46);
			kingpin.SetState<Kingpin.BallisticNoBounceForceRollState>(updateContext);
			kingpin.SetAnimation(new Pixel3D.TagSet(Symbols.Rolling), updateContext);
			kingpin.velocityX = toTarget.X;
			kingpin.velocityY = toTarget.Y;
			kingpin.velocityZ = toTarget.Z;
			updateContext.PlayCueWorld(CueName.JumpSound, kingpin);
		}
	}
}
