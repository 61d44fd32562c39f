/*
 * Drives an outdoor RollingwoodWest neighbourhood with two scripted events: a one-time night
 * zombie spawn and an Alexis boss ambush that fires while Milk is present during one stretch of
 * the story. BeforeUpdate checks story flags and the actor list. Once a player is within 80 on X
 * of the first Alexis marker, it starts the AlexisBossFight scenario and spawns Alexis plus one
 * Vixen per Vixen marker. ScenarioTick then moves AlexisBossFight one step per call through a
 * dialogue chain, and each step hands off to FightHelper.StartBossFight when dialogue ends or an
 * Alexis or Vixen is interrupted. While the ambush conditions hold, normal enemy spawning is held
 * back, and players cannot teleport away from an Evil Alexis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using System;
using System.Linq;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class OceanHeightsNeighborhood : LevelBehaviour, IAmActTwoContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.RollingwoodWest; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override bool HasSquirrels
		{
			get { return true; }
		}

		public override bool IsHelicopterZone
		{
			get { return true; }
		}

		/// <summary>
		/// Set to true once the ambush has spawned and never cleared in this class, so the ambush
		/// happens at most once for each instance.
		/// </summary>
		private bool alexisAppeared = false;

		/// <summary>
		/// Dynamic spawning is skipped only when the story window holds and any Milk actor exists
		/// in the level; otherwise the base spawner runs.
		/// </summary>
		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			if (!ShouldAlexisAppearIgnoresMilk(updateContext) || !HasMilk(updateContext))
			{
				base.DynamicSpawnTick(updateContext);
			}
		}

		/// <summary>
		/// Uses the same gate as DynamicSpawnTick, but it tests whether a player is holding Milk
		/// rather than whether Milk exists anywhere. A dropped Milk therefore stops dynamic spawns
		/// but still lets this path spawn enemies.
		/// </summary>
		protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
		{
			if (!ShouldAlexisAppearIgnoresMilk(updateContext) || !PlayerHasMilk(updateContext))
			{
				base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
			}
		}

		/// <summary>
		/// When the backer quest is active, the tag-along is switched to Backers before
		/// base.BeginLevel runs. It is left as it was when the quest is inactive.
		/// </summary>
		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			if (updateContext.GameState.storyProgress.BackerQuestIsActive)
			{
				updateContext.GameState.storyProgress.tagAlong = TagAlong.Backers;
			}

			base.BeginLevel(updateContext, previousLevel, targetSpawn);
		}

		/// <summary>
		/// After the ambush, any Alexis still on the Evil team blocks every player teleport. Once
		/// she is gone or has changed team, the base rule decides.
		/// </summary>
		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			if (alexisAppeared)
			{
				foreach (Actor actor in updateContext.GameState.actors)
				{
					Alexis alexis = actor as Alexis;
					if (alexis != null && alexis.team == Team.Evil) { return false; }
				}
			}

			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		/// <summary>
		/// Non-player ambulators go through BossWantsToTeleport for Alexis, with the alexisDefeated
		/// flag passed in. A false result vetoes the teleport before the base check runs.
		/// </summary>
		public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
		{
			if (!BossWantsToTeleport<Alexis>(ambulator, updateContext.GameState.storyProgress.alexisDefeated, teleporter, updateContext)) { return false; }
			return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
		}

		/// <summary>
		/// Scenario ids used as sbyte return values. None (-1) ends a scenario, and AlexisBossFight
		/// takes the value 0, which is the id passed when starting the ambush.
		/// </summary>
		private enum Scenarios : sbyte
		{
			None = -1,
			AlexisBossFight,
		}

		/// <summary>
		/// Makes sure the night zombie spawns at most once for each instance.
		/// </summary>
		private bool didTheThingWithTheZombie = false;

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if (!didTheThingWithTheZombie)
			{
				if (!IsArena)
				{
					Clock time = updateContext.GameState.storyProgress.clock;
					if (time.IsNight)
					{
						// At night and outside arena mode, the first Blaive found inside the
						// Zombie region causes one Zombie to spawn at the first Zombie marker. The
						// Zombie's stamina is set to the enemy max power, and the loop stops
						// there.
						foreach (Actor actor in updateContext.GameState.actors)
						{
							if (actor is Blaive)
							{
								if (actor.IsInRegion(updateContext, Symbols.Zombie))
								{
									IXNOLIX.Engine.Actors.Gangs.Zombie zombie = IXNOLIX.Engine.Actors.Gangs.Zombie.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Zombie][0].position, ControllerType.Combat, Team.Evil);
									zombie.stamina = RPG.GetEnemyMaxPower(updateContext.GameState, zombie);
									updateContext.Spawn(zombie);
									didTheThingWithTheZombie = true;
									break;
								}
							}
						}
					}
				}
			}

			// milkOut needs both the story window and any Milk actor in the level, held or not.
			bool milkOut = ShouldAlexisAppearIgnoresMilk(updateContext) && HasMilk(updateContext);
			if (!alexisAppeared)
			{
				if (milkOut)
				{
					Position appearLocation = updateContext.GameState.currentLevel.positions[Symbols.Alexis][0].position;
					// Index 0 of the Alexis markers is both the trigger point and the spawn point,
					// so at least one Alexis marker must exist.
					if (TryStartScenarioIfAnyPlayerWithinXRangeOf(updateContext, appearLocation, 80, (sbyte)Scenarios.AlexisBossFight))
					{
						// Milk is checked again after the scenario has been started. If it is
						// gone, nothing spawns and alexisAppeared stays false, so later updates
						// test the trigger again.
						if (!HasMilk(updateContext)) { return; }

						Alexis alexis = Alexis.CreateBoss(updateContext, appearLocation, Team.Evil);
						alexis.SetState<FlashInState>(updateContext, false);
						updateContext.GameState.actors.Add(alexis);
						FacingHelper.FaceBestCombatTarget(alexis, updateContext);

						foreach (LevelPosition levelPosition in updateContext.GameState.currentLevel.positions[Symbols.Vixen])
						{
							Vixen vixen = IXNOLIX.Engine.Actors.Gangs.Vixen.Create(updateContext, levelPosition.position, ControllerType.Combat, Team.Evil);
							// Each Vixen faces Alexis. facingLeft is true when the Vixen stands to
							// the right of her: a Vixen at X 120 with Alexis at 100 faces left.
							vixen.facingLeft = vixen.position.X > appearLocation.X;

							updateContext.GameState.actors.Add(vixen);
							vixen.SetState<FlashInState>(updateContext, false);
						}

						alexisAppeared = true;
					}
				}
			}
		}

		/// <summary>
		/// True when arrivedAtCyndisHouse and sawAlexisAtMall are both set and deliveredMilk is
		/// not. Milk presence is tested separately by the callers.
		/// </summary>
		private static bool ShouldAlexisAppearIgnoresMilk(UpdateContext updateContext)
		{
			return updateContext.GameState.storyProgress.arrivedAtCyndisHouse && !updateContext.GameState.storyProgress.deliveredMilk && updateContext.GameState.storyProgress.sawAlexisAtMall;
		}

		/// <summary>
		/// Scans every actor and returns true if any Milk exists, whether held or lying in the
		/// level.
		/// </summary>
		private static bool HasMilk(UpdateContext updateContext)
		{
			foreach (Actor actor in updateContext.GameState.actors)
			{
				if (actor is Milk)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True only when some player's held actor is Milk; Milk lying on the ground does not
		/// count.
		/// </summary>
		private static bool PlayerHasMilk(UpdateContext updateContext)
		{
			foreach (Character player in updateContext.players)
			{
				if (player.HeldActor is Milk)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// In story mode, Vixens and Alexis receive a blank InputState, and true is returned to
		/// show they were handled, so they get no movement or attack input.
		/// </summary>
		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			if (owner is Vixen || owner is Alexis)
			{
				nextInputState = new InputState();
				return true;
			}

			return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}

		/// <summary>
		/// Only one scenario exists here, so any active step (0 or more) is routed to
		/// AlexisBossFight. Its return value is the next step, or None to end the scenario.
		/// </summary>
		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0)
			{
				return AlexisBossFight(updateContext);
			}

			return (sbyte)Scenarios.None;
		}

		/// <summary>
		/// Each call runs one step and returns the next one. Step 0 starts Alexis talking. Step 1
		/// waits for the first player, then cues lines to random players. Step 2 adds the optional
		/// Bruno and FishBowl lines and a second Alexis line. Step 3 cues the first player's reply.
		/// Step 4 waits for all dialogue and then starts the fight. If Alexis or every player is
		/// missing, the scenario ends without a fight.
		/// </summary>
		public sbyte AlexisBossFight(UpdateContext updateContext)
		{
			Alexis alexis = GetActor<Alexis>(updateContext);
			if (alexis == null)
			{
				return (sbyte)Scenarios.None;
			}

			Character player = LevelBehaviour.GetFirstPlayer(updateContext);
			if (player == null)
			{
				return (sbyte)Scenarios.None;
			}

			// Interrupting Alexis herself skips the rest of the script and starts the fight at
			// once, from any step.
			if (WasInterrupted<Alexis>(alexis, updateContext))
			{
				FightHelper.StartBossFight(this, alexis, updateContext);
				return (sbyte)Scenarios.None;
			}

			switch (currentScenarioStep)
			{
				case 0:
					{
						cameraTarget = alexis;
						alexis.SetState<TalkingState>(updateContext, false);
						// The intro variant depends on player count: Many when there is more than
						// one player, Single otherwise.
						TagSet tagSet = updateContext.players.Count > 1 ? new TagSet(Symbols.Alexis, Symbols.Entrance, Symbols.One, Symbols.Many) : new TagSet(Symbols.Alexis, Symbols.Entrance, Symbols.One, Symbols.Single);
						LevelBehaviour.CueLines(updateContext, alexis, tagSet, player, true);
						return 1;
					}
				case 1:
					{
						// Step 1 advances once FinishedMyDialogue reports the first player done.
						// An interrupted Alexis or Vixen starts the fight instead.
						if (LevelBehaviour.FinishedMyDialogue(player, updateContext) || WasAnyoneInterrupted(updateContext))
						{
							if (WasAnyoneInterrupted(updateContext))
							{
								FightHelper.StartBossFight(this, alexis, updateContext);
								return (sbyte)Scenarios.None;
							}

							// The camera is released from Alexis before the per-player lines are
							// cued.
							cameraTarget = null;
							CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Alexis, Symbols.Entrance, Symbols.One, Symbols.Player), alexis, true);
							return 2;
						}
						else
						{
							return 1;
						}
					}
				case 2:
					{
						if (LevelBehaviour.FinishedAllPlayerDialogue(updateContext) || WasAnyoneInterrupted(updateContext))
						{
							if (WasAnyoneInterrupted(updateContext))
							{
								FightHelper.StartBossFight(this, alexis, updateContext);
								return (sbyte)Scenarios.None;
							}

							// Bruno spawns Tepid Moon:

							foreach (Character updatePlayer in updateContext.players)
							{
								// Only the first Bruno found gets the TepidMoon charm, the Bruno
								// line and the character bonus; the break keeps this to one.
								if (updatePlayer is Bruno)
								{
									alexis.SpawnCharm(updateContext, CharmType.TepidMoon);
									LevelBehaviour.CueLines(updateContext, alexis, new TagSet(Symbols.Alexis, Symbols.Bruno), updatePlayer, true);
									
									// The achievement tracker may be null, so bonuses are
									// registered only when one exists.
									if (updateContext.achievementTracker != null)
									{
										updateContext.achievementTracker.RegisterCharacterStoryBonus(updatePlayer.GetPlayerIndex(), alexis.Type);
									}
									break;
								}
							}

							foreach(Character updatePlayer in updateContext.players)
							{
								// In the same way, only the first player holding a FishBowl gets
								// the weapon line and the weapon bonus.
								if(updatePlayer.HeldActor is FishBowl)
								{
									LevelBehaviour.CueLines(updateContext, alexis, new TagSet(Symbols.Alexis, Symbols.Weapon), updatePlayer, true);
									if (updateContext.achievementTracker != null)
									{
										updateContext.achievementTracker.RegisterWeaponStoryBonus(updatePlayer.GetPlayerIndex(), alexis.Type);
									}
									break;
								}
							}

							// The second Alexis entrance line is cued only when the story does not
							// yet record her as defeated.
							if (!updateContext.GameState.storyProgress.alexisDefeated)
							{
								LevelBehaviour.CueLines(updateContext, alexis, new TagSet(Symbols.Alexis, Symbols.Entrance, Symbols.Two), player, true);
							}
							return 3;
						}
						else
						{
							return 2;
						}
					}
				case 3:
					{
						if (LevelBehaviour.FinishedMyDialogue(alexis, updateContext) || WasAnyoneInterrupted(updateContext))
						{
							if (WasAnyoneInterrupted(updateContext))
							{
								FightHelper.StartBossFight(this, alexis, updateContext);
								return (sbyte)Scenarios.None;
							}

							// Step 3 waits for Alexis's own dialogue to finish, then cues the
							// first player's answer to her.
							LevelBehaviour.CueLines(updateContext, player, new TagSet(Symbols.Alexis, Symbols.Entrance, Symbols.Two, Symbols.Player), alexis, true);
							return 4;
						}
						else
						{
							return 3;
						}
					}
				case 4:
					{
						// Step 4 always ends in the boss fight, either when all dialogue finishes
						// or on an interruption.
						if (FinishedAllDialogue(updateContext) || WasAnyoneInterrupted(updateContext))
						{
							FightHelper.StartBossFight(this, alexis, updateContext);
							return (sbyte)Scenarios.None;
						}
						else
						{
							return 4;
						}
					}
				default:
					return (sbyte)Scenarios.None;
			}
		}

		/// <summary>
		/// True when any non-player Alexis or Vixen reports an interruption; all other actors are
		/// ignored.
		/// </summary>
		private static bool WasAnyoneInterrupted(UpdateContext updateContext)
		{
			foreach (Actor actor in updateContext.GameState.actors)
			{
				Character character = actor as Character;
				if (character != null && !character.IsPlayer)
				{
					if (character is Alexis || character is Vixen)
					{
						if (WasInterrupted<Character>(character, updateContext))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
