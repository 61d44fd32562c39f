/*
 * Defines an Act Two outdoor level in Rollingwood Central that is a helicopter zone, where players
 * meet Derrick. Entering registers a trespassing crime unless Derrick is due to appear. Each
 * update can start the Derrick dialogue scenario when a player comes within 150 of him. Once the
 * level is cleared and Derrick should appear, it also spawns him as a boss at his marked position.
 * ScenarioTick then runs a numbered dialogue sequence that ends in the boss fight, or cuts
 * straight to the fight if Derrick is interrupted.
 */
using System;
using System.Linq;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class BravoFort : LevelBehaviour, IAmActTwoContent
	{
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RollingwoodCentral;
			}
		}

		public override bool IsOutdoors
		{
			get
			{
				return true;
			}
		}

		public override bool IsHelicopterZone
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The scenario id is passed to the base class as an sbyte; -1 stands for no scenario.
		/// </summary>
		private enum Scenarios : sbyte
		{
			None = -1,
			DerrickBossFight
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			if (!updateContext.GameState.storyProgress.ShouldDerrickAppear)
				updateContext.GameState.RegisterCrime(updateContext, null, WantedFor.Trespassing);
		}

		/// <summary>
		/// One-shot flags held by this behaviour instance, so each trigger fires at most once while
		/// it lives.
		/// </summary>
		bool derrickTriggered = false;
		bool derrickAppeared = false;

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			bool shouldBeHere = updateContext.GameState.storyProgress.ShouldDerrickAppear;
			if (!derrickTriggered)
			{
				// Derrick!
				if (this.TryStartScenarioIfAnyPlayerWithinXRangeOf<Derrick>(updateContext, 150, (sbyte)Scenarios.DerrickBossFight))
				{
					derrickTriggered = true;
				}
			}

			if (!derrickAppeared)
			{
				// Derrick afterwards.
				if (shouldBeHere && LevelIsCleared(updateContext))
				{
					// Assumes the level defines at least one Derrick position; only the first one
					// is used.
					var pos = updateContext.GameState.currentLevel.positions[Symbols.Derrick][0].position;
					var derrick = Derrick.CreateBoss(updateContext, pos, Team.Evil);

					updateContext.GameState.actors.Add(derrick);
					FacingHelper.FaceBestCombatTarget(derrick, updateContext);
					derrickAppeared = true;
				}
			}
		}

		public override bool IsInStoryMode(UpdateContext updateContext, Controllers.IController controller, Actors.Ambulator owner)
		{
			// Only Derrick is held in story mode, and only while a scenario step is running.
			return owner is Derrick && currentScenarioStep != -1;
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			// Only one scenario exists, so any step of 0 or more runs the Derrick sequence; the
			// returned value is the next step, and -1 ends it.
			if (currentScenarioStep >= 0)
				return DerrickBossFight(updateContext);
			return -1;
		}

		/// <summary>
		/// Steps 0 to 4 cue the lines in turn, each waiting for the previous speaker; a missing
		/// Derrick or player ends the scenario at once.
		/// </summary>
		public sbyte DerrickBossFight(UpdateContext updateContext)
		{
			var derrick = GetActor<Derrick>(updateContext);
			if (derrick == null) return -1;
			var player = GetFirstPlayer(updateContext);
			if (player == null) return -1;

			switch (currentScenarioStep)
			{
				case 0:
					// the call is coming from inside the house
					if (!updateContext.GameState.storyProgress.backerDerrickDefeated)
						cameraTarget = derrick;
					derrick.SetState<Actors.MortalHost.TalkingState>(updateContext, false);
					updateContext.GameState.dialogue.Clear();

					// With backerDerrickDefeated set, Derrick opens with the curtain-call lines
					// and the camera is not moved onto him.
					if (updateContext.GameState.storyProgress.backerDerrickDefeated)
					{
						CueLines(updateContext, derrick, new TagSet(Symbols.Adam, Symbols.CurtainCall), player, true);
						return 1;
					}
					else
					{
						if (!updateContext.GameState.storyProgress.backerDerrickDefeated)
							CueLines(updateContext, player, new TagSet(Symbols.Derrick, Symbols.Entrance, Symbols.One, Symbols.Player), derrick, true);

						return 1;
					}
				case 1:
					if (FinishedMyDialogue(player, updateContext) || WasInterrupted<Derrick>(derrick, updateContext))
					{
						// An interruption during any waiting step skips the remaining lines and
						// starts the fight.
						if (WasInterrupted<Derrick>(derrick, updateContext))
						{
							StartBossFight(derrick, updateContext);
							return -1;
						}

						if (updateContext.GameState.storyProgress.backerDerrickDefeated)
							cameraTarget = null;
						// Derrick's reply is the curtain-call line when backerDerrickDefeated is
						// set, and the first entrance reply otherwise.
						var tags = updateContext.GameState.storyProgress.backerDerrickDefeated ? new TagSet(Symbols.Derrick, Symbols.CurtainCall) : new TagSet(Symbols.Derrick, Symbols.Entrance, Symbols.One, Symbols.Reply);
						CueLines(updateContext, derrick, tags, player, true);

						return 2;
					}
					else
						return 1;
				case 2:
					if (FinishedMyDialogue(derrick, updateContext) || WasInterrupted<Derrick>(derrick, updateContext))
					{
						if (WasInterrupted<Derrick>(derrick, updateContext))
						{
							StartBossFight(derrick, updateContext);
							return -1;
						}

						if (!updateContext.GameState.storyProgress.backerDerrickDefeated)
							CueLines(updateContext, player, new TagSet(Symbols.Derrick, Symbols.Entrance, Symbols.Two, Symbols.Player), derrick, true);
						// else: Derrick should fade out in ShouldDerrickAppear currently.

						return 3;
					}
					else
						return 2;
				case 3:
					if (FinishedMyDialogue(player, updateContext) || WasInterrupted<Derrick>(derrick, updateContext))
					{
						if (WasInterrupted<Derrick>(derrick, updateContext))
						{
							StartBossFight(derrick, updateContext);
							return -1;
						}

						if (!updateContext.GameState.storyProgress.backerDerrickDefeated)
						{
							CueLines(updateContext, derrick, new TagSet(Symbols.Derrick, Symbols.Entrance, Symbols.Two, Symbols.Reply), player, true);

							// :3
							foreach (var pl in updateContext.players)
							{
								// Only the first Glen among the players gets the extra line and
								// the story bonus, because of the break.
								if (pl is Actors.Heroes.Glen)
								{
									CueLines(updateContext, pl, new TagSet(Symbols.Derrick, Symbols.Glen), derrick, true);

									if (updateContext.achievementTracker != null)
										updateContext.achievementTracker.RegisterCharacterStoryBonus(pl.GetPlayerIndex(), derrick.Type);

									break;
								}
							}

							// :3!
							foreach (var pl in updateContext.players)
							{
								// Likewise, only the first player holding a Snowball gets the
								// weapon line and bonus.
								if (pl.HeldActor is Actors.Weapons.Snowball)
								{
									CueLines(updateContext, pl, new TagSet(Symbols.Derrick, Symbols.Weapon), derrick, true);

									if (updateContext.achievementTracker != null)
										updateContext.achievementTracker.RegisterWeaponStoryBonus(pl.GetPlayerIndex(), derrick.Type);

									break;
								}
							}
						}
						// else: Derrick should fade out in ShouldDerrickAppear currently.

						return 4;
					}
					else
						return 3;
				case 4:
					// Waits for all dialogue, since step 3 can cue several lines from different
					// speakers.
					if (FinishedAllDialogue(updateContext) || WasInterrupted<Derrick>(derrick, updateContext))
					{
						StartBossFight(derrick, updateContext);
						return -1;
					}
					else
						return 4;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Clears Derrick's lines and frees the camera, then either pushes back after an
		/// interruption or enters the taunt-attempt state.
		/// </summary>
		void StartBossFight(Derrick derrick, UpdateContext updateContext)
		{
			ClearMyDialogue(derrick, updateContext);
			cameraTarget = null;

			if (WasInterrupted<Derrick>(derrick, updateContext))
				derrick.DoInterruptionBlockPush(updateContext);
			else
				derrick.SetState<Actors.Character.TauntAttemptState>(updateContext);
		}
	}
}
