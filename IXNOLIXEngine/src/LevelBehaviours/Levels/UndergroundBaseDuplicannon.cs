/*
 * Holds the Duplicannon fight back until the room is cleared. While the story has no Duplicannon
 * defeat, teleports to two levels are refused until the computer is gone or broken and the level
 * is cleared. Once cleared, and if Doctor D is also undefeated, Doctor D is spawned, and
 * BeforeUpdate tries to start the scenario when a player comes within an X range of 75 of him.
 * ScenarioTick then runs a step machine of dialogue, Chris walking in and Doctor D leaving through
 * a teleporter, and ends by making the computer vulnerable and starting the Duplicannon.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using fwd.rollback;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Props;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class UndergroundBaseDuplicannon : UndergroundBaseLevel, IAmActThreeContent
	{
		/// <summary>
		/// Stored as sbyte so the value can be cast and passed as the scenario id to
		/// TryStartScenarioIfAnyPlayerWithinXRangeOf.
		/// </summary>
		enum Scenarios : sbyte 
		{
			None = -1,
			Duplicannon = 0
		}

		/// <summary>
		/// Set once Doctor D is created, so BeforeUpdate does not spawn him again on later ticks.
		/// </summary>
		bool doctorDSpawned;
		/// <summary>
		/// Set by the first scenario tick that finds Doctor D, after which BeforeUpdate stops
		/// trying to start the scenario.
		/// </summary>
		bool doctorDShowdownTriggered;
		/// <summary>
		/// Captured only in BeginLevel, so a defeat during this visit does not switch dynamic
		/// spawning on until the level is entered again.
		/// </summary>
		bool enterLevelWithDuplicannonDefeated;

		public override MapDistrict District
		{
			get { return MapDistrict.RCHSCentral; }
		}

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			// Dynamic spawns are off for the whole visit unless the Duplicannon was already beaten
			// on entry.
			if (enterLevelWithDuplicannonDefeated) base.DynamicSpawnTick(updateContext);
		}

		protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices,
			Rectangle? avoidRegion)
		{
			// Unlike DynamicSpawnTick, this reads the live story flag, so enemies can spawn as
			// soon as the defeat is recorded.
			if (updateContext.GameState.storyProgress.duplicannonDefeated)
			{
				base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
			}
		}

		public override bool PlayerWantsToTeleport(Actors.Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			// Only exits to these two levels are gated; every other teleporter goes straight to
			// the base rule.
			if (teleporter.TargetLevel == "levels\\underground-base-hallway-b" || teleporter.TargetLevel == "levels\\underground-base-storage")
			{
				if (!updateContext.GameState.storyProgress.duplicannonDefeated)
				{
					// The computer counts as passed when it is absent or broken; even then the
					// level must be cleared before the player may leave.
					Computer computer = GetActor<Computer>(updateContext, true);
					if (computer != null && !computer.IsBroken)
					{
						return false;
					}
					else if (!LevelIsCleared(updateContext))
					{
						return false;
					}
				}
			}
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel (updateContext, previousLevel, targetSpawn);
			// Runs before the defeat check, so cleanup happens whether or not the fight is already
			// done.
			BeginLevelSpawnCleanup(updateContext);

			if(updateContext.GameState.storyProgress.duplicannonDefeated)
			{
				enterLevelWithDuplicannonDefeated = true;

				//make the destroyed computer
				var computer = GetActor<Computer>(updateContext, true);
				if (computer != null)
				{
					// Zero hits remaining keeps the computer in its broken condition.
					computer.hitsBeforeBreaking = 0;
					// The spawn phase of an actor must first run, because the broken state is skipped if spawned at this point
					computer.SetState<Prop.BrokenState>(updateContext, false);
					// Jumps to the last frame so the computer shows its wrecked pose at once. For
					// example, with 6 frames the frame becomes 5, and the break animation is never
					// played.
					computer.currentAnimation.frame = computer.currentAnimation.animation.FrameCount-1;
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// Doctor D appears only before both the Duplicannon and Doctor D have been beaten.
			var canSpawnDoctorD = (!updateContext.GameState.storyProgress.duplicannonDefeated && !updateContext.GameState.storyProgress.doctorDDefeated);
			if (canSpawnDoctorD && !doctorDSpawned && LevelIsCleared(updateContext))
			{
				//spawn dr dimento in the level
				Position doctorDSpawnPosition = updateContext.GameState.currentLevel.positions[Symbols.DoctorD][0].position;
				DoctorD doctorD = DoctorD.CreateBoss(updateContext, doctorDSpawnPosition, Team.Evil);
				updateContext.Spawn(doctorD);
				doctorD.whiteFlashFrames = 4;
				doctorDSpawned = true;
			}
			if (doctorDSpawned && !doctorDShowdownTriggered) {
				TryStartScenarioIfAnyPlayerWithinXRangeOf<DoctorD>(updateContext, 75, (sbyte)Scenarios.Duplicannon);
			}

		}

		/// <summary>
		/// Newly joined players are also passed to the computer, when it exists, before the base
		/// handling runs.
		/// </summary>
		public override void PlayerDidJoin (UpdateContext updateContext, int playerIndex)
		{
			Computer computer = GetActor<Computer> (updateContext, true);
			if (computer != null) {
				computer.PlayerDidJoin (updateContext);
			}

			base.PlayerDidJoin (updateContext, playerIndex);
		}

		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			// A negative step means no scenario is running, so -1 is returned without touching any
			// actor.
			if (currentScenarioStep >= 0) {
				return Duplicannon (updateContext);
			}
			return -1;//No scenario or scenario complete

		}

		public sbyte Duplicannon(UpdateContext updateContext) {
			DoctorD doctorD = GetActor<DoctorD> (updateContext, true);
			// With Doctor D gone and the scenario not yet past step 0, it ends quietly. At a later
			// step, control falls through to the fight start at the end.
			if (doctorD == null) {
				if (currentScenarioStep <= 0) {
					return -1;
				}
			} else {
				Character firstPlayer = GetFirstPlayer (updateContext);
				if (firstPlayer == null) {
					return -1;
				}
				Chris chris = GetActor<Chris> (updateContext, false);
				// A Chris who is a player but not under story control is taken over and walked to
				// his story position.
				if (chris!=null && chris.IsPlayer && !(chris.controller is StoryController)) {
	            	Position position = updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position;
					var controller = GetStoryControllerFor(chris);
					controller.MoveTo(updateContext, chris, position);
					controller.DidArriveGuaranteed(updateContext, chris);
				}

				doctorDShowdownTriggered = true;
				// If the doctor was interrupted before starting his speech, cancel the scenario
				if (WasInterrupted(doctorD, updateContext) && !(doctorD.CurrentState is DoctorD.StoryLaughState) && !(doctorD.CurrentState is DoctorD.InterruptibleEntranceState) && currentScenarioStep <9) {
					return 9;
				}

				// Each case returns the next step, or its own number to wait another tick. A break
				// leaves the switch and runs the closing block below, which starts the fight.
				switch (currentScenarioStep) {
					case 0:
						updateContext.GameState.dialogue.Clear();
						cameraTarget = doctorD;
						NavigationHelpers.Face(firstPlayer, doctorD);
						CueLines(updateContext, firstPlayer, new TagSet(new string[] { Symbols.DoctorDShowdown, Symbols.Player, Symbols.One }), doctorD, true);
						return 1;
					case 1:
						if (FinishedAllDialogue(updateContext)) {
							updateContext.PlayCueWorld(CueName.WhooshSound, doctorD);
							CueLines(updateContext, doctorD, new TagSet(new string[] { Symbols.DoctorDShowdown, Symbols.Reply, Symbols.One }), firstPlayer, true);
							return 2;
						}
						return 1;
					case 2:
						if (FinishedAllDialogue(updateContext)) {
							return 3;							
						}
						return 2;
					case 3:
						// Reuses a Chris already queued in deferredSpawn or present among the
						// actors, and only creates one when neither exists.
						chris = SpawnChrisIfNotInGame (updateContext);
						cameraTarget = doctorD;
						FacingHelper.FaceClosestPlayerForStory(chris, updateContext);
						Position position = updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position;
						var controller = GetStoryControllerFor(chris);
						controller.MoveTo(updateContext, chris, position);
						// Stays on step 3 until Chris is confirmed at his position.
						if (!controller.DidArriveGuaranteed (updateContext, chris)) {
							return 3;
						}
						return 4;
                    case 4:
						chris = GetActor<Chris> (updateContext, false);
						if (chris != null) {
							NavigationHelpers.Face (chris, doctorD);
							CueLines (updateContext, chris, new TagSet(new string[] { Symbols.DoctorDShowdown, Symbols.Chris, Symbols.One }), doctorD, true);
							return 5;
						}
						// If Chris has vanished, the dialogue is abandoned and the fight starts.
						break;
                    case 5:
                        if (FinishedAllDialogue(updateContext))
                        {
							chris = GetActor<Chris> (updateContext, false);
							if (chris != null) {
								NavigationHelpers.Face (doctorD, chris);
							}
							doctorD.SetState<DoctorD.StoryLaughState>(updateContext, false);
                            return 6;
                        }
                        return 5;
                    case 6:
                        // Waits for the laugh state to end before Doctor D speaks again.
                        if (doctorD.CurrentState is DoctorD.StoryLaughState) {
							return 6;
						}
						chris = GetActor<Chris> (updateContext, false);
						if (chris != null) {
							NavigationHelpers.Face (doctorD, chris);
							CueLines (updateContext, doctorD, new TagSet(new string[] { Symbols.DoctorDShowdown, Symbols.Reply, Symbols.Two }), chris, true);
							return 7;
						}
						break;
                    case 7:
                        if (FinishedAllDialogue(updateContext))
                        {
							CueLines (updateContext, doctorD, new TagSet(new string[] { Symbols.DoctorDShowdown, Symbols.Reply, Symbols.Three }), firstPlayer, true);
							doctorD.SetState<DoctorD.StoryLaughState>(updateContext, false);
                            return 8;
                        }
                        return 7;
                    case 8:
                        if (FinishedAllDialogue(updateContext))
                        {
                            return 9;
                        }
                        return 8;
                    case 9:
                        {
							doctorD = GetActor<DoctorD> (updateContext, true);
							doctorD.SetState<Ambulator.WalkingState>(updateContext, false);
							var doctorDController = GetStoryControllerFor(doctorD);
                            // Doctor D walks the path named by his own symbol.
                            doctorDController.FollowPath(updateContext, doctorD, Symbols.DoctorD);
                            return 10;
                        }
                    case 10:
                        {
							doctorD = GetActor<DoctorD> (updateContext, true);
							var doctorDController = GetStoryControllerFor (doctorD);
							if (doctorDController.DidArriveGuaranteed (updateContext, doctorD)) {
								// Once the path is done, Doctor D heads for the nearest teleporter
								// navigation target.
								NavigationHelpers.TryGetNearestTeleporterNavigationTarget (updateContext, doctorD.position, out Position targetTeleportPos);
								doctorDController.MoveTo (updateContext, doctorD, targetTeleportPos);
								return 11;
							}
                            return 10;
                        }
                    case 11:
						doctorD = GetActor<DoctorD> (updateContext, true);
						if (doctorD != null) {
							// Forces Doctor D to face right while he walks to the teleporter.
							doctorD.facingLeft = false;
							var doctorDController = GetStoryControllerFor (doctorD);
							if (doctorDController.DidArriveGuaranteed (updateContext, doctorD)) {
								// Doctor D leaves the level on arrival, and the break runs the
								// closing block.
								updateContext.Destroy (doctorD);
								break;
							}
							return 11;
						}
						break;
                }
            }
            // Reached when the steps finish or break, or when Doctor D is missing after step 0. It
            // frees the camera, removes a non-player Chris and starts the Duplicannon.
            cameraTarget = null;
            RemoveChrisIfNotAPlayer (updateContext);
			Computer computer = GetActor<Computer>(updateContext, true);
			computer.vulnerable = true;
			Duplicannon duplicannon = GetActor<Duplicannon>(updateContext, true);
			duplicannon.Start(updateContext);
            return -1;
        }

		static Chris SpawnChrisIfNotInGame(UpdateContext updateContext) {
			// Deferred spawns are checked first, so a Chris queued this tick and not yet among the
			// actors is not created twice.
			foreach (Actor actor in updateContext.deferredSpawn) {
				if (actor is Chris) {
					return actor as Chris;
				}
			}
			foreach (Actor actor in updateContext.GameState.actors) {
				Chris chris = actor as Chris;
				if (chris != null) {
					return chris;
				}
			}
			Chris newChris = Chris.Create(
				updateContext, 
				updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position, 
				Chris.ChrisType.Story, 
				ControllerType.Docile, 
				Team.Good
			);
			// The new story Chris flashes in, and RemoveChrisIfNotAPlayer later flashes him out.
			newChris.SetState<MortalHost.FlashInState>(updateContext, false);
			updateContext.Spawn(newChris);
			return newChris;
		}

		static void RemoveChrisIfNotAPlayer(UpdateContext updateContext) {
			Chris chris = null;
			foreach (Actor actor in updateContext.GameState.actors) {
				// Only the last non-player Chris found in the actor list is flashed out. Player
				// Chris characters stay.
				if (actor is Chris && !(actor.IsPlayer)) {
					chris = actor as Chris;
				}
			}
			if (chris != null) {
				chris.FlashOut (updateContext);
			}
		}
	}
}
