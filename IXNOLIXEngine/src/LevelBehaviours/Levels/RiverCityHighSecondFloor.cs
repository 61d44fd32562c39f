/*
 * Runs the story and trigger logic for a second-floor level as a state machine driven by the
 * inherited currentScenarioStep. Each frame, BeforeUpdate checks story-progress flags and where
 * the players are. From that it starts a scenario, warps players through an open locker, or spawns
 * Proto once the level is cleared. ScenarioTick sends each step to the handler whose range in
 * Scenarios contains it, and the handler returns the next step or -1 to stop. IsInStoryMode and
 * GetStoryModeControl use the same ranges to decide which actors are scripted. BeginLevel caches
 * the locker that BeforeUpdate and the handlers share, and the Proto flags guard against spawning
 * or triggering him twice.
 */
using System.Linq;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Doors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighSecondFloor : RCHSLevel, IAmActOneContent, IRumbleLevel
	{
		/// <summary>
		/// Cached in BeginLevel and null when the level has no Locker actor; BeforeUpdate,
		/// TriggerLockerHint, LockerHint and Epilogue all read it.
		/// </summary>
		private Locker locker;
		/// <summary>
		/// Set in BeforeUpdate once Proto has been spawned here, so he is spawned at most once per
		/// behaviour instance; it also enables the boss-fight trigger checks. It is held on this
		/// instance, not in storyProgress.
		/// </summary>
		bool protoAppeared;
		/// <summary>
		/// Set on the first ProtoBossFight tick so that BeforeUpdate stops trying to start the
		/// fight again while it is running.
		/// </summary>
		private bool protoTriggered;

		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSCentral;
			}
		}

		/// <summary>
		/// After the game has been won no enemies spawn here; otherwise the base spawning runs
		/// unchanged.
		/// </summary>
		protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
		{
			if (updateContext.GameState.storyProgress.WonTheGame)
			{
				return;
			}
			base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			var aboboSmash = GetActor<AboboSmash>(updateContext);
			aboboSmash.active = false; // just as a precaution - make sure Proto isn't pummelled to death needlessly

			locker = GetActor<Locker>(updateContext);
			// The won-game branch is checked first, so after winning the locker is open and empty
			// even if protoDefeated is also set; both branches stop once lastCutscenePlayed is
			// true.
			if (locker != null && updateContext.GameState.storyProgress.WonTheGame && !updateContext.GameState.storyProgress.lastCutscenePlayed)
			{
				locker.SetAsOpenAndEmpty(updateContext);
			}
			else if (locker != null && updateContext.GameState.storyProgress.protoDefeated && !updateContext.GameState.storyProgress.lastCutscenePlayed)
			{
				locker.SetAsOpened(updateContext);
			}
		}

		protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
			base.BeginLevelStoryTriggers(updateContext);

			// Entering after the win starts the epilogue at step 12, and it keeps doing so on each
			// entry until lastCutscenePlayed is set.
			if (updateContext.GameState.storyProgress.WonTheGame && !updateContext.GameState.storyProgress.lastCutscenePlayed)
			{
				SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Epilogue);
			}
		}

		/// <summary>
		/// Each value is the first step of a block, and the numbers between values are that block's
		/// sub-steps: ProtoBossFight 0–3, LockerHint 4–5, LockerScene 6–9, ClassroomHint 10–11, and
		/// Epilogue 12 upward (Epilogue uses up to 12 + 17 = 29). A value of -1 means no scenario
		/// is running.
		/// </summary>
		private enum Scenarios : sbyte
		{
			None = -1,
			ProtoBossFight = 0,
			LockerHint = 4,
			LockerScene = 6,
			ClassroomHint = 10,
			Epilogue = 12
		}

		public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
		{
			// For Proto, BossWantsToTeleport decides using protoDefeated; when it refuses, the
			// base check is never consulted.
			if (!BossWantsToTeleport<Proto>(ambulator, updateContext.GameState.storyProgress.protoDefeated, teleporter, updateContext))
			{
				return false;
			}

			return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// First time scene that fires immediately:
			if (!updateContext.GameState.storyProgress.WonTheGame && !updateContext.GameState.storyProgress.firstTimeClassroomDoorHint && !updateContext.GameState.storyProgress.firstTimeClassroomDoorHint &&
				!updateContext.GameState.storyProgress.GangsAreHostile)
			{
				// This check runs every frame until the final ClassroomHint step sets
				// firstTimeClassroomDoorHint; the scene never starts once gangs are hostile or the
				// game is won.
				SetScenarioIfNotStarted(updateContext, (int)Scenarios.ClassroomHint);
			}

			// locker area triggers
			if (currentScenarioStep == -1 && !updateContext.GameState.storyProgress.WonTheGame && !updateContext.GameState.storyProgress.firstTimeLockerDoorScene &&
				updateContext.GameState.storyProgress.protoDefeated && NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, locker.position, 50))
			{
				// Starts only when no scenario is running, Proto has been defeated, the scene has
				// not been seen and a player is within 50 units of the locker on the X axis.
				SetScenarioIfNotStarted(updateContext, (int)Scenarios.LockerScene); //fire lockerdoor scene
			}

			// The warp takes priority over the Proto logic below; returning here skips the rest of
			// this frame's checks.
			if (currentScenarioStep == -1 && locker != null && locker.IsOpen && PlayersInLockerArea(updateContext)) // need to check if at least one player exists in the trigger zone, with 'locker' in the name, that's defined in Rectangles.x2d
			{
				WarpToNextLevel(updateContext);
				return;
			}

			bool shouldRespawnProto = updateContext.GameState.storyProgress.ShouldProtoAppearAgain; // check this before we make it always show

			// Proto boss trigger
			if (protoAppeared && !protoTriggered)
			{
				// Any player within 150 units of Proto starts the boss intro at step 0.
				TryStartScenarioIfAnyPlayerWithinXRangeOf<Proto>(updateContext, 150, (sbyte)Scenarios.ProtoBossFight);
			}

			if (protoAppeared && !protoTriggered)
			{
				var proto = GetActor<Proto>(updateContext, true);

				// If Proto reports being interrupted before anyone came close, the fight scenario
				// starts anyway, and ProtoBossFight then jumps straight to the fight.
				if (proto != null && LevelBehaviour.WasInterrupted(proto, updateContext))
				{
					SetScenarioIfNotStarted(updateContext, (int)Scenarios.ProtoBossFight);
				}
			}

			// Non-boss proto appearance:
			if (!protoAppeared)
			{
				if (shouldRespawnProto && LevelIsCleared(updateContext))
				{
					// Proto is placed at the first Proto position of the level, created through
					// CreateBoss on Team.Evil, then turned toward the best combat target.
					Position protoPosition = updateContext.GameState.currentLevel.positions[Symbols.Proto][0].position;

					var protoNonBoss = Proto.CreateBoss(updateContext, protoPosition, team: Team.Evil);

					updateContext.GameState.actors.Add(protoNonBoss);
					FacingHelper.FaceBestCombatTarget(protoNonBoss, updateContext);

					protoAppeared = true;
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any player is inside any region tagged LockerTeleport; with no
		/// players or no such regions it returns false.
		/// </summary>
		protected bool PlayersInLockerArea(UpdateContext updateContext)
		{
			foreach (Character player in updateContext.players)
			{
				if (updateContext.GameState.currentLevel.regions.TryGetValue(Symbols.LockerTeleport, out var regions))
				{
					foreach (Region region in regions)
					{
						if (region.Contains(player)) return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the locker and starts the LockerHint scenario; does nothing when the level has no
		/// locker.
		/// </summary>
		public void TriggerLockerHint(UpdateContext updateContext)
		{
			if (locker != null)
			{
				locker.Open(updateContext);
				this.SetScenarioIfNotStarted(updateContext, (int)Scenarios.LockerHint);
			}
		}

		/// <summary>
		/// Part of IRumbleLevel; the epilogue sets it to 0.6 at its first step.
		/// </summary>
		public float Rumble { get; set; }

		/// <summary>
		/// The returned value becomes the next step. For example, step 7 lies in [6, 10), so
		/// LockerScene handles it. Any negative step falls through to -1.
		/// </summary>
		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= (sbyte)Scenarios.ProtoBossFight &&
				currentScenarioStep < (sbyte)Scenarios.LockerHint)
			{
				return ProtoBossFight(updateContext);
			}
			if (currentScenarioStep >= (sbyte)Scenarios.LockerHint &&
				currentScenarioStep < (sbyte)Scenarios.LockerScene)
			{
				return LockerHint(updateContext);
			}
			if (currentScenarioStep >= (sbyte)Scenarios.LockerScene &&
				currentScenarioStep < (sbyte)Scenarios.ClassroomHint)
			{
				return LockerScene(updateContext);
			}
			if (currentScenarioStep >= (sbyte)Scenarios.ClassroomHint &&
				currentScenarioStep < (sbyte)Scenarios.Epilogue)
			{
				return ClassroomHint(updateContext);
			}
			if (currentScenarioStep >= (sbyte)Scenarios.Epilogue)
			{
				return Epilogue(updateContext);
			}
			return -1;
		}

		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			// During the classroom hint (steps 10–11) every player-owned actor gets an empty input
			// state, which holds players still while the gangs flee.
			if (currentScenarioStep >= (sbyte)Scenarios.ClassroomHint && currentScenarioStep < (sbyte)Scenarios.Epilogue && owner.IsPlayer)
			{
				nextInputState = 0;
				return true;
			}
			return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}

		#region classroom stuff

		/// <summary>
		/// Step 10 points the camera at the classroom door, sends the docile gangs fleeing and cues
		/// the hint lines. Step 11 repeats until no fleeing gang member remains. Cleanup then
		/// clears the camera and marks the hint as seen.
		/// </summary>
		public sbyte ClassroomHint(UpdateContext updateContext)
		{
			var player1 = GetFirstPlayer(updateContext);
			if (player1 == null) return -1;

			switch (currentScenarioStep)
			{
				case (sbyte)Scenarios.ClassroomHint:
					cameraTarget = GetActor<ClassroomDoor>(updateContext, true);

					// GANGS FLEE TO CLASSROOM
					GangsFleeToClass(player1, updateContext);

					// The Many tag is used when there is more than one player; otherwise Single is
					// used.
					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.ClassroomHint, updateContext.players.Count > 1 ? Symbols.Many : Symbols.Single));
					return (sbyte)Scenarios.ClassroomHint + 1;

				case (sbyte)Scenarios.ClassroomHint + 1:
					var npcs = GangsAreStillFleeing(updateContext);
					if (npcs) return (sbyte)Scenarios.ClassroomHint + 1;
					else break;


				default:
					break;
			}

			// Reached when step 11 sees no fleeing gangs, or on an unexpected step; either way the
			// scenario ends.
			cameraTarget = null;
			updateContext.GameState.storyProgress.firstTimeClassroomDoorHint = true; //lets this scenario be skipped next time the player enters via teleporter.
			return -1;
		}

		/// <summary>
		/// Every ambulator on Team.EvilButLazy that has a DocileController is sent to the
		/// teleporter navigation target furthest from the given player's position.
		/// </summary>
		private static void GangsFleeToClass(Actor player, UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				var ambulator = (actor as Ambulator);
				if (ambulator != null && ambulator.team == Team.EvilButLazy && ambulator.controller is DocileController)
				{
					// look for a place for the gangs to flee to
					NavigationHelpers.TryGetFurthestTeleporterNavigationTarget(updateContext, player.position, out Position position);
					((DocileController)ambulator.controller).FleeTo(updateContext, position);
				}
			}
		}

		/// <summary>
		/// True while any EvilButLazy ambulator still has a DocileController; ClassroomHint stays
		/// on step 11 until this becomes false.
		/// </summary>
		private static bool GangsAreStillFleeing(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				var ambulator = (actor as Ambulator);
				if (ambulator != null && ambulator.team == Team.EvilButLazy && ambulator.controller is DocileController)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Step 4 repeats every tick while a Proto actor still exists. Step 5 keeps the camera on
		/// the locker until WaitFor(180) reports done, then the camera is released.
		/// </summary>
		public sbyte LockerHint(UpdateContext updateContext)
		{
			var player1 = GetFirstPlayer(updateContext);
			if (player1 == null) return -1;
			Proto proto;

			switch (currentScenarioStep)
			{
				// wait until Proto runs off screen before letting the player muff up his timing
				case (sbyte)Scenarios.LockerHint:
					proto = GetActor<Proto>(updateContext, true);
					if (proto == null) return (sbyte)Scenarios.LockerHint + 1;

					// artificial wait
					return (sbyte)Scenarios.LockerHint;

				// show the locker with a significant pause.
				case (sbyte)Scenarios.LockerHint + 1:
					cameraTarget = locker;
					if (!WaitFor(180)) return (sbyte)Scenarios.LockerHint + 1;
					break;

				default:
					break;
			}

			cameraTarget = null;
			return -1;
		}

		/// <summary>
		/// If Chris exists and reports being interrupted, every step is skipped and cleanup runs at
		/// once. Step 6 walks Chris to his position, steps 7–8 cue two exchanges of lines, and step
		/// 9 waits for the dialogue to end. Cleanup removes a non-player Chris and marks the scene
		/// as seen.
		/// </summary>
		public sbyte LockerScene(UpdateContext updateContext)
		{
			var player1 = GetFirstPlayer(updateContext);
			if (player1 == null) return -1;

			var chris = GetActor<Chris>(updateContext, false);

			if (chris != null && LevelBehaviour.WasInterrupted(chris, updateContext))
			{
				// done
			}
			else
			{
				switch (currentScenarioStep)
				{
					// have Chris walk across the screen so the player knows he's there
					case (sbyte)Scenarios.LockerScene:
						// Reuses a Chris already in the game, including a player playing Chris, or
						// spawns a story Chris.
						chris = SpawnChrisIfNotInGame(updateContext);
						cameraTarget = chris;
						FacingHelper.FaceClosestPlayerForStory(chris, updateContext);

						// grab story controller
						Position destinationPos = updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position;
						var storyController = GetStoryControllerFor(chris);
						storyController.MoveTo(updateContext, chris, destinationPos);

						// MoveTo is issued again on every tick that stays on step 6, until the
						// story controller reports arrival.
						if (!storyController.DidArriveGuaranteed(updateContext, chris))
							return (sbyte)Scenarios.LockerScene;
						else return (sbyte)Scenarios.LockerScene + 1;

					// ask player what they're doing here
					case (sbyte)Scenarios.LockerScene + 1:
						chris = GetActor<Chris>(updateContext, false);

						if (chris != null)
						{
							FacingHelper.FaceClosestPlayerForStory(chris, updateContext);

							// The player lines are skipped only when there is a single player and
							// that player is the Chris actor, so Chris never talks to himself.
							if (updateContext.players.Count != 1 || player1 != chris)
							{
								CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.LockerScene, Symbols.Player, Symbols.One), chris);
							}

							CueLines(updateContext, chris, new TagSet(Symbols.LockerScene, Symbols.Chris, Symbols.One), player1);

							return (sbyte)Scenarios.LockerScene + 2;
						}
						// If Chris has disappeared by step 7, the scene ends through the cleanup
						// below.
						break;

					// Chris says they're unauthorized and he wonders how I got in.
					case (sbyte)Scenarios.LockerScene + 2:
						if (FinishedAllDialogue(updateContext))
						{
							chris = GetActor<Chris>(updateContext, false);

							if (chris != null)
							{
								FacingHelper.FaceClosestPlayerForStory(chris, updateContext);

								// player says he was about to ask you how you got in
								if (updateContext.players.Count != 1 || player1 != chris)
								{
									CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.LockerScene, Symbols.Player, Symbols.Two), chris);
								}

								// Chris says they're unsure
								CueLines(updateContext, chris, new TagSet(Symbols.LockerScene, Symbols.Chris, Symbols.Two), player1);

								return (sbyte)Scenarios.LockerScene + 3;
							}
							break;
						}
						return (sbyte)Scenarios.LockerScene + 2;

					// wrap it up
					case (sbyte)Scenarios.LockerScene + 3:
						if (!FinishedAllDialogue(updateContext)) return (sbyte)Scenarios.LockerScene + 3;
						break;

					default:
						break;
				}
			}

			cameraTarget = null;

			RemoveChrisIfNotAPlayer(updateContext);
			updateContext.GameState.storyProgress.firstTimeLockerDoorScene = true; //lets this scenario be skipped next time the player enters via teleporter.
			return -1; //stop scenario
		}

		public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// Proto alone is scripted during the boss intro, Chris during the locker scene,
			// player-controlled actors during the classroom hint, and every actor during the
			// epilogue. The LockerHint range and the idle state fall through to the base class.
			if (currentScenarioStep >= (sbyte)Scenarios.ProtoBossFight && currentScenarioStep < (sbyte)Scenarios.LockerHint)
			{
				return owner is Proto;
			}

			if (currentScenarioStep >= (sbyte)Scenarios.LockerScene && currentScenarioStep < (sbyte)Scenarios.ClassroomHint)
			{
				return owner is Chris;
			}
			if (currentScenarioStep >= (sbyte)Scenarios.ClassroomHint && currentScenarioStep < (sbyte)Scenarios.Epilogue)
			{
				return controller is PlayerController; //Player can't move in this one.
			}
			if (currentScenarioStep >= (sbyte)Scenarios.Epilogue)
			{
				return true;
			}
			return base.IsInStoryMode(updateContext, controller, owner);
		}

		/// <summary>
		/// Runs the ending as steps 12–29. It gathers everyone at set positions, plays the locker
		/// explosion, restores music and dialogue, and brings in the Abobo and Kim sequence. Most
		/// steps return their own number to wait for arrival, dialogue, WaitFor or an animation.
		/// When the last step ends, a win achievement may be registered and the game warps to the
		/// win level.
		/// </summary>
		public sbyte Epilogue(UpdateContext updateContext)
		{
			var player1 = GetFirstPlayer(updateContext);
			if (player1 == null) return -1;

			// check for self destruct
			SelfDestructTick(updateContext);

			switch (currentScenarioStep)
			{
				case (sbyte)Scenarios.Epilogue:
					Chris chris = SpawnChrisIfNotInGame(updateContext);
					cameraTarget = chris;
					chris.facingLeft = false;
					Rumble = 0.6f;
					updateContext.GameState.SetMusicToOff();
					MovePlayersToEndGame(updateContext, player1, chris);

					// MovePlayersToEndGame is issued again each tick on step 12 until Chris and
					// every other story-controlled actor have arrived.
					if (!WaitForPlayersToArrive(updateContext, chris))
						return (sbyte)Scenarios.Epilogue;
					else return (sbyte)Scenarios.Epilogue + 1;

				case (sbyte)Scenarios.Epilogue + 1:

					locker.Exploding(updateContext);

					// face everyone in the scene towards Proto's position
					Position protoPosition = updateContext.GameState.currentLevel.positions[Symbols.Proto][0].position;

					// storyControllers holds the actors currently under story control, which
					// includes Chris and the players moved at step 12.
					foreach (var ambulator in storyControllers.Keys)
					{
						NavigationHelpers.Face(ambulator, protoPosition);
					}

					chris = GetActor<Chris>(updateContext, false);
					chris.SetState<Character.StoryCrouchingState>(updateContext, false);
					foreach (Character playerRammer in updateContext.players)
					{
						playerRammer.SetState<Character.StoryCrouchingState>(updateContext, false);
					}

					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Epilogue, Symbols.Player, Symbols.One));
					if (updateContext.players.Count > 1)
					{
						// Extra group lines are cued only with more than one player.
						CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Epilogue, Symbols.Player, Symbols.One, Symbols.Chris));
					}
					return (sbyte)Scenarios.Epilogue + 2;
				case (sbyte)Scenarios.Epilogue + 2:
					if (!FinishedAllDialogue(updateContext)) return (sbyte)Scenarios.Epilogue + 2;
					return (sbyte)Scenarios.Epilogue + 3;
				case (sbyte)Scenarios.Epilogue + 3:
					if (!WaitFor(180)) return (sbyte)Scenarios.Epilogue + 3;
					return (sbyte)Scenarios.Epilogue + 4;
				case (sbyte)Scenarios.Epilogue + 4:
					locker.Explode(updateContext);
					return (sbyte)Scenarios.Epilogue + 5;
				case (sbyte)Scenarios.Epilogue + 5:
					if (!WaitFor(240)) return (sbyte)Scenarios.Epilogue + 5;
					return (sbyte)Scenarios.Epilogue + 6;
				// Step 18 waits for the explosion animation started at step 16, which follows a
				// pause of WaitFor(240) at step 17.
				case (sbyte)Scenarios.Epilogue + 6:
					// wait for the locker explosion to finish.
					if (!locker.currentAnimation.Done)
						return (sbyte)Scenarios.Epilogue + 6;

					chris = GetActor<Chris>(updateContext, false);
					chris.GoToGeneralStateOnGround(updateContext);

					// Get all players in a proper state
					foreach (var playerRammer in updateContext.players)
					{
						playerRammer.GoToGeneralStateOnGround(updateContext);
					}

					// start music!
					updateContext.GameState.SetMusicToLevelTheme(updateContext);

					CueLines(updateContext, player1, new TagSet(Symbols.Epilogue, Symbols.Player, Symbols.Two), chris);
					CueLines(updateContext, chris, new TagSet(Symbols.Epilogue, Symbols.Chris, Symbols.One), player1);

					// Same rule as in the locker scene: the second exchange is skipped only when a
					// lone player is Chris.
					if (updateContext.players.Count != 1 || player1 != chris)
					{
						CueLines(updateContext, player1, new TagSet(Symbols.Epilogue, Symbols.Player, Symbols.Three), chris);
						CueLines(updateContext, chris, new TagSet(Symbols.Epilogue, Symbols.Chris, Symbols.Two), player1);
					}

					return (sbyte)Scenarios.Epilogue + 7;

				case (sbyte)Scenarios.Epilogue + 7:
					if (FinishedAllDialogue(updateContext))
					{
						// Reactivate his ability to hit things!
						AboboSmash aboboSmash = GetActor<AboboSmash>(updateContext, true);
						// Resets AboboSmash to its start state facing left; every player and Chris
						// then turn toward it and show an exclamation charm.
						aboboSmash.facingLeft = true;
						aboboSmash.SetState<AboboSmash.StartState>(updateContext, false);

						cameraTarget = aboboSmash;

						foreach (var character in updateContext.players)
						{
							NavigationHelpers.Face(character, aboboSmash);
							character.SpawnCharm(updateContext, CharmType.Exclamation);
						}

						var chris2 = GetActor<Chris>(updateContext, true);
						if (chris2 != null)
						{
							NavigationHelpers.Face(chris2, aboboSmash);

							chris2.SpawnCharm(updateContext, CharmType.Exclamation);
						}

						return (sbyte)Scenarios.Epilogue + 8;
					}
					return (sbyte)Scenarios.Epilogue + 7;

				case (sbyte)Scenarios.Epilogue + 8:
					// Step 20 polls until an Abobo actor exists, then clears his controller so the
					// story controller can move him at step 22.
					var abobo = GetActor<Abobo>(updateContext, true);
					if (abobo != null)
					{
						abobo.controller = null; // free up so he can be moved.
						cameraTarget = abobo;

						return (sbyte)Scenarios.Epilogue + 9;
					}
					return (sbyte)Scenarios.Epilogue + 8;

				case (sbyte)Scenarios.Epilogue + 9:
					abobo = GetActor<Abobo>(updateContext, true);
					abobo.SetState<Ambulator.WalkingState>(updateContext, false);

					CueLines(updateContext, abobo, new TagSet(Symbols.Epilogue, Symbols.Abobo, Symbols.One), player1);
					return (sbyte)Scenarios.Epilogue + 10;

				// walk Abobo to his spot
				case (sbyte)Scenarios.Epilogue + 10:
					abobo = GetActor<Abobo>(updateContext, true);
					StoryController storyController = GetStoryControllerFor(abobo);

					// The move is issued again every tick, and the step advances only after both
					// arrival and the end of all dialogue.
					storyController.MoveTo(updateContext, abobo, updateContext.GameState.currentLevel.positions[Symbols.Abobo][0].position);

					if (!storyController.DidArriveGuaranteed(updateContext, abobo))
						return (sbyte)Scenarios.Epilogue + 10;

					if (!FinishedAllDialogue(updateContext)) return (sbyte)Scenarios.Epilogue + 10;

					CueLines(updateContext, player1, new TagSet(Symbols.Epilogue, Symbols.Player, Symbols.Four), abobo);
					return (sbyte)Scenarios.Epilogue + 11;


				case (sbyte)Scenarios.Epilogue + 11:
					if (FinishedAllDialogue(updateContext))
					{
						// Spawn Kim
						Kim kim = new Kim(updateContext.GameState.definitions.kim);
						// Kim is spawned at the first Kim position, facing left and already
						// walking.
						kim.position = updateContext.GameState.currentLevel.positions[Symbols.Kim][0].position;
						kim.facingLeft = true;
						kim.SetState<Kim.WalkingState>(updateContext, false);

						updateContext.Spawn(kim);
						return (sbyte)Scenarios.Epilogue + 12;
					}

					return (sbyte)Scenarios.Epilogue + 11;


				case (sbyte)Scenarios.Epilogue + 12:
					abobo = GetActor<Abobo>(updateContext, true);
					Kim kim1 = GetActor<Kim>(updateContext, true);

					if (kim1 != null)
					{
						cameraTarget = kim1;
					}

					// Kim stops once her X is at most Abobo's X + 30. With Abobo at X = 200, step
					// 24 moves on when Kim's X is 230 or less.
					int kimAboboStoppingMargin = 30;
					if (kim1 != null && kim1.position.X <= abobo.position.X + kimAboboStoppingMargin)
					{
						return (sbyte)Scenarios.Epilogue + 13;
					}

					return (sbyte)Scenarios.Epilogue + 12;

				case (sbyte)Scenarios.Epilogue + 13:
					kim1 = GetActor<Kim>(updateContext, true);
					kim1.SetState<Kim.StandState>(updateContext, false);
					kim1.SpawnCharm(updateContext, CharmType.Music);

					abobo = GetActor<Abobo>(updateContext, true);
					abobo.facingLeft = false;

					return (sbyte)Scenarios.Epilogue + 14;

				case (sbyte)Scenarios.Epilogue + 14:
					// Steps 26 and 27 each wait WaitFor(180) to pass the music charm from Kim to
					// Abobo, then to dismiss it and cue Abobo's last line.
					if (WaitFor(180))
					{
						kim1 = GetActor<Kim>(updateContext, true);
						kim1.DismissCharms(updateContext);

						abobo = GetActor<Abobo>(updateContext, true);
						abobo.SpawnCharm(updateContext, CharmType.Music);
						return (sbyte)Scenarios.Epilogue + 15;
					}
					return (sbyte)Scenarios.Epilogue + 14;

				case (sbyte)Scenarios.Epilogue + 15:
					if (WaitFor(180))
					{
						abobo = GetActor<Abobo>(updateContext, true);
						abobo.facingLeft = true;
						abobo.DismissCharms(updateContext);

						CueLines(updateContext, abobo, new TagSet(Symbols.Epilogue, Symbols.Abobo, Symbols.Two), player1);
						return (sbyte)Scenarios.Epilogue + 16;
					}
					return (sbyte)Scenarios.Epilogue + 15;

				case (sbyte)Scenarios.Epilogue + 16:
					if (FinishedAllDialogue(updateContext))
					{
						var aboboForKill = GetActor<Abobo>(updateContext, true);
						// Abobo is destroyed only after his final dialogue has finished, and Kim
						// then switches to her punch state.
						if (aboboForKill != null) updateContext.Destroy(aboboForKill);

						kim1 = GetActor<Kim>(updateContext, true);
						kim1.SetState<Kim.PunchState>(updateContext, false);

						return (sbyte)Scenarios.Epilogue + 17;
					}
					return (sbyte)Scenarios.Epilogue + 16;

				case (sbyte)Scenarios.Epilogue + 17:

					// wait for Kim to be off-screen for proper dramatic effect
					kim1 = GetActor<Kim>(updateContext, true);
					// Step 29 repeats until Kim's X is at least 540, and only then does the
					// epilogue end.
					if (kim1.position.X < 540) return (sbyte)Scenarios.Epilogue + 17;


					break;

				default:
					break;
			}

			CharacterType winnerType;
			// The win is registered only when doctorDFinalFormDefeatedBy is set, an achievement
			// tracker exists and a winner character type can be resolved.
			if (updateContext.GameState.storyProgress.doctorDFinalFormDefeatedBy != null &&
				updateContext.achievementTracker != null &&
				updateContext.GameState.storyProgress.TryGetCharacterTypeForGameWinner(out winnerType))
			{
				updateContext.achievementTracker.RegisterWonTheGame(winnerType);
			}

			WarpToLevel(updateContext, Symbols.WinNextLevel, Symbols.WinNextLevelSpawn); // make way for the winner's level!
			return -1;
		}

		/// <summary>
		/// While baseDestructStartedAt is above -1, the inherited countdownAmbientSound is created
		/// from the arena timeout warning cue the first time it is null and is then kept. Otherwise
		/// it is set back to null.
		/// </summary>
		public void SelfDestructTick(UpdateContext updateContext)
		{
			if (updateContext.GameState.storyProgress.baseDestructStartedAt > -1)
			{
				if (countdownAmbientSound == null)
				{
					var cue = updateContext.Definitions.GetCue(CueName.ArenaTimeoutWarningSound, this);
					var definition = updateContext.Definitions.GetSound(cue, 0);
					countdownAmbientSound = new AmbientSound(definition, -1, cue.volume, cue.pitch, cue.pan);
				}
			}
			else
			{
				countdownAmbientSound = null;
			}
		}



		#region story triggering methods
		/// <summary>
		/// Reissues Chris's move, then checks every other story controller without stopping early.
		/// It returns true only when Chris and each controlled actor report arrival.
		/// </summary>
		bool WaitForPlayersToArrive(UpdateContext updateContext, Chris chris)
		{
			// check each player to see if they are in their position
			bool arrived = true;
			Position destinationPos = updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position;
			var storyController = GetStoryControllerFor(chris);
			storyController.MoveTo(updateContext, chris, destinationPos);

			if (!storyController.DidArriveGuaranteed(updateContext, chris))
			{
				arrived = false;
			}

			foreach (var kvPair in storyControllers)
			{
				StoryController controller = kvPair.Value;
				if (controller != storyController && !controller.DidArriveGuaranteed(updateContext, kvPair.Key)) arrived = false;
			}

			return arrived;
		}

		/// <summary>
		/// Chris goes to the first Chris position and players[0..3] go to Player positions 0..3;
		/// any player who is the Chris actor is left in place. With one player only player1 moves.
		/// The level needs at least as many Player positions as there are players.
		/// </summary>
		void MovePlayersToEndGame(UpdateContext updateContext, Character player1, Chris chris)
		{
			// place Chris
			Position destinationPos = updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position;
			var storyController = GetStoryControllerFor(chris);
			storyController.MoveTo(updateContext, chris, destinationPos);

			var storyLocations = updateContext.GameState.currentLevel.positions[Symbols.Player];

			// place player 1
			var story1 = GetStoryControllerFor(player1);

			if (player1 != chris) story1.MoveTo(updateContext, player1, storyLocations[0].position);

			switch (updateContext.players.Count)
			{
				case 2:
					var player2 = updateContext.players[1];
					var story2 = GetStoryControllerFor(player2);
					if (player2 != chris) story2.MoveTo(updateContext, player2, storyLocations[1].position);
					break;

				case 3:
					var player3 = updateContext.players[1];
					story2 = GetStoryControllerFor(player3);
					if (player3 != chris) story2.MoveTo(updateContext, player3, storyLocations[1].position);

					var player4 = updateContext.players[2];
					StoryController story3 = GetStoryControllerFor(player4);
					if (player4 != chris) story3.MoveTo(updateContext, player4, storyLocations[2].position);
					break;

				case 4:
					var player5 = updateContext.players[1];
					story2 = GetStoryControllerFor(player5);
					if (player5 != chris) story2.MoveTo(updateContext, player5, storyLocations[1].position);

					var player6 = updateContext.players[2];
					story3 = GetStoryControllerFor(player6);
					if (player6 != chris) story3.MoveTo(updateContext, player6, storyLocations[2].position);

					var player7 = updateContext.players[3];
					StoryController story4 = GetStoryControllerFor(player7);
					if (player7 != chris) story4.MoveTo(updateContext, player7, storyLocations[3].position);
					break;
			}
		}

		#endregion

		public sbyte ProtoBossFight(UpdateContext updateContext)
		{
			// Set before the null checks, so BeforeUpdate stops re-triggering even if this tick
			// then ends the scenario.
			protoTriggered = true;

			Proto proto = GetActor<Proto>(updateContext, true);
			if (proto == null) return -1;

			Character player = GetFirstPlayer(updateContext);
			if (player == null) return -1;

			// An interruption at any step skips the remaining dialogue and starts the fight at
			// once.
			if (LevelBehaviour.WasInterrupted(proto, updateContext)) // skip to end if interrupted.
			{
				FightHelper.StartBossFight(this, proto, updateContext);
				return -1;
			}


			switch (currentScenarioStep)
			{
				case 0:
					// SCENARIO START
					cameraTarget = proto;
					proto.SetState<MortalHost.TalkingState>(updateContext, false);

					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Proto, Symbols.Entrance, Symbols.One, Symbols.Player, Symbols.Single), proto);
					// A second set of entrance lines tagged Many is cued only when there is more
					// than one player.
					if (updateContext.players.Count > 1) CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Proto, Symbols.Entrance, Symbols.One, Symbols.Player, Symbols.Many), proto);

					return 1;

				case 1:
					if (LevelBehaviour.FinishedMyDialogue(player, updateContext))
					{
						cameraTarget = null;

						TagSet replyTags = new TagSet(Symbols.Proto, Symbols.Entrance, Symbols.One, Symbols.Reply);
						CueLines(updateContext, proto, replyTags, player);

						bool cuedAnyOtherDialogue = false;
						// Only the first player who is Chris triggers Proto's Chris line and the
						// character story bonus, because the loop breaks after it; the weapon loop
						// below does the same for the first player holding a Rock.
						foreach (var cuePlayer in updateContext.players)
						{
							if (cuePlayer is Chris)
							{
								CueLines(updateContext, proto, new TagSet(Symbols.Proto, Symbols.Chris), cuePlayer);
								cuedAnyOtherDialogue = true;
								if (updateContext.achievementTracker != null)
									updateContext.achievementTracker.RegisterCharacterStoryBonus(cuePlayer.GetPlayerIndex(), proto.Type);
								break;
							}
						}

						foreach (var cuePlayer in updateContext.players)
						{
							if (cuePlayer.HeldActor is Rock)
							{
								CueLines(updateContext, proto, new TagSet(Symbols.Proto, Symbols.Weapon), cuePlayer);
								cuedAnyOtherDialogue = true;
								if (updateContext.achievementTracker != null)
									updateContext.achievementTracker.RegisterWeaponStoryBonus(cuePlayer.GetPlayerIndex(), proto.Type);
								break;
							}
						}

						// The player replies only if Proto said something extra.
						if (cuedAnyOtherDialogue) CueLines(updateContext, player, new TagSet(Symbols.Proto, Symbols.Reply));
						return 2;
					}
					return 1;

				case 2:
					if (FinishedAllDialogue(updateContext))
					{
						CueLines(updateContext, player, new TagSet(Symbols.Proto, Symbols.Entrance, Symbols.Two, Symbols.Player), proto);
						return 3;
					}
					return 2;

				case 3:
					if (FinishedAllDialogue(updateContext))
					{
						FightHelper.StartBossFight(this, proto, updateContext);
						return -1;
					}
					return 3;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Checks deferredSpawn first so that a Chris queued earlier in the same tick is not
		/// spawned twice, then checks live actors. Only if neither has a Chris does it create a
		/// docile story Chris on the good team at the first Chris position, with 4 white flash
		/// frames.
		/// </summary>
		static Chris SpawnChrisIfNotInGame(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.deferredSpawn)
			{
				if (actor is Chris) return actor as Chris;
			}
			foreach (var actor in updateContext.GameState.actors)
			{
				var chris = actor as Chris;
				if (chris != null) return chris;
			}
			Chris chrisNPC = Chris.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position, Chris.ChrisType.Story, ControllerType.Docile, Team.Good);
			chrisNPC.whiteFlashFrames = 4;
			updateContext.Spawn(chrisNPC);
			return chrisNPC;
		}

		/// <summary>
		/// Only non-player Chris actors are candidates, and if there are several only the last one
		/// found flashes out; a player playing Chris always stays.
		/// </summary>
		static void RemoveChrisIfNotAPlayer(UpdateContext updateContext)
		{
			Chris unnecessaryChris = null;

			foreach (var actor in updateContext.GameState.actors)
			{
				var chris = actor as Chris;
				if (chris != null && !chris.IsPlayer) unnecessaryChris = chris;
			}

			// clean up.
			if (unnecessaryChris != null)
			{
				unnecessaryChris.FlashOut(updateContext);
			}
		}
	}
}
