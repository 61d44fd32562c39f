/*
 * Runs the football field's coach encounter. Each update first checks whether the coach should
 * spawn, then whether a nearby player or an early hit should start the CoachBossFight scenario.
 * ScenarioTick then steps through the dialogue, keyed on currentScenarioStep, until the boss fight
 * begins. The two flags make the spawn and the trigger happen once per instance of this behaviour.
 * The teleport override lets BossWantsToTeleport, fed the coachDefeated story flag, veto the
 * coach's moves.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighFootballField : RCHSLevel, IAmActOneContent
	{
		enum Scenarios : sbyte 
		{
			None = -1,
			CoachBossFight = 0,
		}
		
		/// <summary>
		/// Set once the coach has been spawned, so BeforeUpdate never adds a second one.
		/// </summary>
		bool coachAppeared;
		/// <summary>
		/// Set on the first scenario tick, not when a start is attempted, so BeforeUpdate keeps
		/// trying to start the scenario until it actually runs.
		/// </summary>
		bool coachTriggered;
		
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSWest;
			}
		}

		public override bool IsOutdoors
		{
			get
			{
				return true;
			}
		}

		public override bool HasSquirrels
		{
			get
			{
				return true;
			}
		}

		public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
		{
			if (!BossWantsToTeleport<Coach>(ambulator, updateContext.GameState.storyProgress.coachDefeated, teleporter, updateContext))
			{
				return false;
			}
			return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			StoryProgress storyProgress = updateContext.GameState.storyProgress;
			// The coach needs daytime, story permission and a cleared level. At night nothing
			// spawns even on an empty field.
			bool complete = storyProgress.clock.IsDay && storyProgress.ShouldCoachAppear;
			if (!coachAppeared && (complete && LevelIsCleared(updateContext)))
			{
				// The coach spawns at the first position tagged Coach in the level data.
				Position position = updateContext.GameState.currentLevel.positions[Symbols.Coach][0].position;
				Coach coach = Coach.CreateBoss(updateContext, position, Team.Evil);
				updateContext.GameState.actors.Add(coach);
				FacingHelper.FaceBestCombatTarget(coach, updateContext);
				coachAppeared = true;
			}
			if (!coachTriggered)
			{
				// Scenario 0 is CoachBossFight, started once any player is within 150 of the
				// coach. The result is ignored because coachTriggered is set by the scenario
				// itself.
				TryStartScenarioIfAnyPlayerWithinXRangeOf<Coach>(updateContext, 150, (sbyte)0);
			}
			if (coachAppeared && !coachTriggered)
			{
				Coach actor = GetActor<Coach>(updateContext, true);
				if (actor != null)
				{
					// If the coach is hit before anyone walks close, the scenario starts anyway,
					// so its first tick sees the interruption and starts the fight at once.
					if (LevelBehaviour.WasInterrupted<Coach>(actor, updateContext))
					{
						SetScenarioIfNotStarted(updateContext, 0);
					}
				}
			}
			base.BeforeUpdate(updateContext);
		}

		public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// Only the coach is held in story mode while a step is active, so players keep
			// control.
			return owner is Coach && currentScenarioStep != -1;
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0)
			{
				return CoachBossFight(updateContext);
			}
			return -1;
		}

		/// <summary>
		/// Step 0 cues the opening lines and step 1 waits for them. Step 2 adds optional lines for
		/// a Rudy player or a bowling ball, and step 3 waits and then starts the fight. Each return
		/// value is the next step, and -1 ends the scenario. An interruption at any step jumps
		/// straight to the fight.
		/// </summary>
		public sbyte CoachBossFight(UpdateContext updateContext)
		{
			coachTriggered = true;
			Coach coach = GetActor<Coach>(updateContext, true);
			if (coach == null)
			{
				return -1;
			}
			if (LevelBehaviour.WasInterrupted<Coach>(coach, updateContext))
			{
				FightHelper.StartBossFight(this, coach, updateContext);
				return -1;
			}
			switch (currentScenarioStep)
			{
			case 0:
			{
				cameraTarget = coach;
				updateContext.GameState.dialogue.Clear();
				// A coach who has already been beaten gets the curtain-call lines instead of the
				// entrance lines.
				TagSet curtainOrEntrance = updateContext.GameState.storyProgress.coachDefeated ? new TagSet(new[]
				{
					Symbols.Coach,
					Symbols.CurtainCall
				}) : new TagSet(new[]
				{
					Symbols.Coach,
					Symbols.Entrance
				});
				LevelBehaviour.CueLines<Coach>(updateContext, coach, curtainOrEntrance, null, true);
				return 1;
			}
			case 1:
			{
				if (LevelBehaviour.FinishedMyDialogue(coach, updateContext))
				{
					return 2;
				}
				return 1;
			}
			case 2:
			{
				if (!updateContext.GameState.storyProgress.coachDefeated)
				{
					foreach (Character player in updateContext.players)
					{
						if (player is Rudy)
						{
							LevelBehaviour.CueLines<Coach>(updateContext, coach, new TagSet(new[]
							{
								Symbols.Coach,
								Symbols.Rudy
							}), player, true);
							if (updateContext.achievementTracker != null)
							{
								updateContext.achievementTracker.RegisterCharacterStoryBonus(player.GetPlayerIndex(), coach.Type);
							}
							break;
						}
					}
					foreach (Character player2 in updateContext.players)
					{
						if (player2.HeldActor is BowlingBall)
						{
							LevelBehaviour.CueLines<Coach>(updateContext, coach, new TagSet(new[]
							{
								Symbols.Coach,
								Symbols.Weapon
							}), null, true);
							if (updateContext.achievementTracker != null)
							{
								updateContext.achievementTracker.RegisterWeaponStoryBonus(player2.GetPlayerIndex(), coach.Type);
							}
							break;
						}
					}
				}
				// Step 3 is reached even when no extra lines were cued; it then waits only on
				// whatever the coach still has to say.
				return 3;
			}
			case 3:
			{
				if (LevelBehaviour.FinishedMyDialogue(coach, updateContext))
				{
					FightHelper.StartBossFight(this, coach, updateContext);
					return -1;
				}
				return 3;
			}
			default:
			{
				return -1;
			}
			}
		}
	}
}
