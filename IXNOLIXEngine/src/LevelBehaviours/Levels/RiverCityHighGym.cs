/*
 * Controls the gym's Rudy rescue. On entry while gangs are hostile, BeginLevel spawns a friendly
 * Rudy if no player is Rudy and some player still lacks him. Once the level is cleared and a
 * player comes within 100, BeforeUpdate starts SavedRudy. That scenario plays two sets of lines,
 * then unlocks Rudy, warps on and autosaves. If Rudy is hit at any waiting step, StartBossFight
 * turns him into an evil boss instead. rudySceneTriggered feeds the spawn and teleport overrides.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighGym : RCHSLevel, IAmActOneContent
	{
		enum Scenarios : sbyte 
		{
			None = -1,
			SavedRudy = 0,
		}

		/// <summary>
		/// Set when SavedRudy starts. It stops dynamic spawns and keeps Rudy from teleporting away.
		/// </summary>
		private bool rudySceneTriggered;

		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSEast;
			}
		}

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			if (!rudySceneTriggered)
			{
				base.DynamicSpawnTick(updateContext);
			}
		}

		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			// Before gangs are hostile, the lobby door is shut to players.
			if (teleporter.TargetLevel == "levels\\rchs-lobby" && !updateContext.GameState.storyProgress.GangsAreHostile)
			{
				return false;
			}
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);
			if (updateContext.GameState.storyProgress.GangsAreHostile)
			{
				// Any Rudy player makes this false. Otherwise it is true if any player has not
				// unlocked Rudy. For example, with player A (locked) then player B as Rudy, A sets
				// it true, B resets it to false and the loop stops.
				bool shouldSpawnRudy = false;
				EnumerablePlayers allPlayers = updateContext.GameState.GetAllPlayers(true);
				foreach (Character player in allPlayers)
				{
					if (player is Rudy)
					{
						shouldSpawnRudy = false;
						break;
					}
					// Each non-Rudy player's controller is cast to PlayerController to read its
					// unlock collection.
					PlayerController playerController = (PlayerController)player.controller;
					if (!playerController.unlockCollection.IsUnlocked(CharacterType.Rudy))
					{
						shouldSpawnRudy = true;
					}
				}
				if (shouldSpawnRudy)
				{
					Position position = updateContext.GameState.currentLevel.positions[Symbols.Rudy][0].position;
					updateContext.Spawn(Rudy.Create(updateContext, position, ControllerType.Combat, Team.Good));
					// Spawn cleanup runs after Rudy is added.
					LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
			// All three story conditions must hold and Rudy must still be present. The flag is set
			// only when the start succeeds, so failed attempts repeat on each update.
			if (updateContext.GameState.storyProgress.GangsAreHostile && !rudySceneTriggered && LevelIsCleared(updateContext))
			{
				Rudy actor = GetActor<Rudy>(updateContext, true);
				if (actor != null && TryStartScenarioIfAnyPlayerWithinXRangeOf<Rudy>(updateContext, 100, (sbyte)0))
				{
					rudySceneTriggered = true;
				}
			}
		}

		public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
		{
			// Once the scene starts, Rudy stays in the gym.
			if (ambulator is Rudy && rudySceneTriggered)
			{
				return false;
			}
			return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
		}

		public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// Only Rudy is scripted, so players keep control during the scene.
			return owner is Rudy && currentScenarioStep != -1;
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0)
			{
				return SavedRudy(updateContext);
			}
			return -1;
		}

		public sbyte SavedRudy(UpdateContext updateContext)
		{
			Rudy rudy = GetActor<Rudy>(updateContext, true);
			if (rudy == null)
			{
				return -1;
			}
			Character player = LevelBehaviour.GetFirstPlayer(updateContext);
			if (player == null)
			{
				return -1;
			}
			// Steps 1 to 3 each advance when Rudy's lines finish, or call StartBossFight if he was
			// interrupted. The interruption is checked first, so a hit always wins over finished
			// dialogue.
			sbyte step = currentScenarioStep;
			switch (step)
			{
				case 0:
				{
					cameraTarget = rudy;
					FacingHelper.FaceClosestPlayerForStory(rudy, updateContext);
					LevelBehaviour.CueLines<Rudy>(updateContext, rudy, new TagSet(new[]
					{
						Symbols.UnlockRudy,
						Symbols.One
					}), null, true);
					if (!(rudy.CurrentState is Character.StandingOnSomeoneState))
					{
						rudy.SetState<Character.StandingState>(updateContext, false);
					}
					return 1;
				}
				case 1:
				{
					if (LevelBehaviour.FinishedMyDialogue(rudy, updateContext) || LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
					{
						if (LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
						{
							StartBossFight(rudy, updateContext);
							return -1;
						}
						FacingHelper.FaceClosestPlayerForStory(rudy, updateContext);
						rudy.SetState<Character.FakeTauntFailState>(updateContext, false);
						// Jumps to the last frame of the fake taunt fail animation, so the pose is
						// shown already finished.
						rudy.currentAnimation.frame = rudy.currentAnimation.animation.FrameCount - 1;
						return 2;
					}
					return 1;
				}
				case 2:
				{
					// Rudy holds that pose until WaitFor(180) reports done, unless he is hit
					// first.
					if (WaitFor(180) || LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
					{
						if (LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
						{
							StartBossFight(rudy, updateContext);
							return -1;
						}
						FacingHelper.FaceClosestPlayerForStory(rudy, updateContext);
						LevelBehaviour.CueLines<Rudy>(updateContext, rudy, new TagSet(new[]
						{
							Symbols.UnlockRudy,
							Symbols.Two
						}), null, true);
						if (!(rudy.CurrentState is Character.StandingOnSomeoneState))
						{
							rudy.SetState<Character.StandingState>(updateContext, false);
						}
						return 3;
					}
					return 2;
				}
				case 3:
				{
					if (LevelBehaviour.FinishedMyDialogue(rudy, updateContext) || LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
					{
						if (LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
						{
							StartBossFight(rudy, updateContext);
							return -1;
						}
						// On the success path the NPC Rudy is removed and the character is
						// unlocked for every player with a stats boost. The level is then left and
						// the game saved, and the break leads to the -1 return.
						updateContext.Destroy(rudy);
						updateContext.GameState.UnlockForEveryoneWithStatsBoost(CharacterType.Rudy);
						StoryProgress.TryUnlockRudyGrappleTaunt(updateContext);
						WarpToNextLevel(updateContext);
						SaveGame.AutoSaveLocallyAfterSavingRudy(updateContext, updateContext.GameState, updateContext.Definitions);
					}
					else
					{
						return 3;
					}
					break;
				}
			}
			return -1;
		}

		/// <summary>
		/// Turns Rudy into a hostile boss. His dialogue and the camera focus are cleared, a combat
		/// controller with all UnlockFlags bits set replaces story control, and he joins Team.Evil.
		/// A hit Rudy does DoInterruptionBlockPush; otherwise he goes idle. The Interrupted lines
		/// are then cued.
		/// </summary>
		private void StartBossFight(Rudy rudy, UpdateContext updateContext)
		{
			LevelBehaviour.ClearMyDialogue(rudy, updateContext);
			cameraTarget = null;
			CombatController combatController = CharacterFactory.BuildCombatController(updateContext, rudy);
			combatController.UnlockFlags = uint.MaxValue;
			rudy.controller = combatController;
			rudy.team = Team.Evil;
			rudy.isABoss = true;
			if (LevelBehaviour.WasInterrupted<Rudy>(rudy, updateContext))
			{
				rudy.DoInterruptionBlockPush(updateContext);
			}
			else
			{
				rudy.SetState<Ambulator.IdleState>(updateContext, true);
			}
			LevelBehaviour.CueLines<Rudy>(updateContext, rudy, new TagSet(new[]
			{
				Symbols.UnlockRudy,
				Symbols.Interrupted
			}), null, true);
		}
	}
}
