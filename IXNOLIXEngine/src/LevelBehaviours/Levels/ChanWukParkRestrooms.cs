/*
 * Runs a park level that, at night once the level is cleared, spawns a Me actor and plays a
 * scripted exchange before starting its boss fight. BeforeUpdate holds the level's one-shot
 * checks: two story lines triggered near the meteor marker, the range trigger for the scenario,
 * and the spawn itself. ScenarioTick then steps MeBossFight once per tick. Each case returns the
 * step to run next, so returning the current step waits and returning None ends the scenario. The
 * bool fields are latches on this behaviour instance, so each event fires at most once while it
 * lives.
 */
#define VERBOSE
#define VERBOSE_PLANS

using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using System;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class ChanWukParkRestrooms : LevelBehaviour, IAmActOneContent
	{
		enum Scenarios : sbyte
		{
			None = -1,
			MeBossFight = 0,
		}

		/// <summary>
		/// Horizontal range passed to the scenario trigger in BeforeUpdate.
		/// </summary>
		const int meActionRangeX = 150;

		bool meAppeared = false;
		bool meTriggered = false;
		bool saidThingAboutSubwaysUnblocked = false;
		bool saidThingAboutMeteor = false;

		public override MapDistrict District { get { return MapDistrict.SticksvilleWest; } }

		public override bool IsOutdoors { get { return true; } }

		public override bool HasSquirrels { get { return true; } }

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			bool isActTwoStart = false;

			// From act two on, the meteor actor is taken out of the actor list on every entry.
			// This stops the meteor line in BeforeUpdate, which needs the meteor present, and
			// allows the subway line, which needs it absent.
			if (isActTwoStart || updateContext.GameState.storyProgress.Act > 1)
			{
				// remove the downed meteor
				Meteor meteor = GetActor<Meteor>(updateContext, true);
				if (meteor != null)
					updateContext.GameState.actors.Remove(meteor);
			}
		}

		public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
		{
			// The boss check gets the meDefeated flag and can veto the teleport first; only when
			// it allows it does the base rule decide.
			if (!BossWantsToTeleport<Me>(ambulator, updateContext.GameState.storyProgress.meDefeated, teleporter, updateContext))
				return false;

			return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// True while the forest-entrance story flag is still false. The subway branch below
			// sets that flag, which also ends this meteor line for good.
			bool arrivedAtFE = updateContext.GameState.storyProgress.arrivedAtForestEntrance == false;

			if (!saidThingAboutMeteor && arrivedAtFE)
			{
				// Reads the first Meteor position marker, so the level must define at least one;
				// the range of 75 is measured from this marker, not from the meteor actor.
				Position meteorLoc = updateContext.GameState.currentLevel.positions[Symbols.Meteor][0].position;

				if (NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, meteorLoc, 75))
				{
					Meteor meteor = GetActor<Meteor>(updateContext, true);

					if (meteor != null)
					{
						CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.ChanWukPark, Symbols.Meteor));
						saidThingAboutMeteor = true;
					}
				}
			}

			// Needs act two or later, the auto shop interior visited in act two, and the forest
			// entrance not yet reached; the last condition flips once this branch fires.
			bool actTwoMilestone = updateContext.GameState.storyProgress.Act >= 2 &&
				updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct2 && 
				updateContext.GameState.storyProgress.arrivedAtForestEntrance == false;

			if (!saidThingAboutSubwaysUnblocked && actTwoMilestone)
			{
				Position meteorLoc = updateContext.GameState.currentLevel.positions[Symbols.Meteor][0].position;

				if (NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, meteorLoc, 75))
				{
					Meteor meteor = GetActor<Meteor>(updateContext, true);

					if (meteor == null)
					{
						CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.ChanWukPark, Symbols.Entrance));
						updateContext.GameState.storyProgress.arrivedAtForestEntrance = true;
						saidThingAboutSubwaysUnblocked = true;
					}
				}
			}

			bool shouldApearSoon = updateContext.GameState.storyProgress.clock.IsNight &&
				updateContext.GameState.storyProgress.ShouldMeAppear;

			// Latched so the scenario is attempted only until one attempt succeeds; later ticks
			// skip the range test.
			if (!meTriggered && TryStartScenarioIfAnyPlayerWithinXRangeOf<Me>(updateContext, meActionRangeX, (sbyte)Scenarios.MeBossFight))
				meTriggered = true;
			
			if (!meAppeared)
			{
				// Night, ShouldMeAppear and a cleared level must all hold on the same tick. Until
				// then the spawn is retried each update, and afterwards meAppeared stops further
				// spawns.
				if (shouldApearSoon && LevelIsCleared(updateContext))
				{
					Position meLoc = updateContext.GameState.currentLevel.positions[Symbols.Me][0].position;

					Me me = Me.CreateBoss(updateContext, meLoc, Team.Evil);
					updateContext.GameState.actors.Add(me);
					FacingHelper.FaceBestCombatTarget(me, updateContext);

					meAppeared = true;
				}
			}
		}

		public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// Only a Me actor is held in story mode, and only while some scenario step other than
			// None is active.
			return owner is Me && currentScenarioStep != (sbyte)Scenarios.None;
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= (sbyte)Scenarios.MeBossFight)
				return MeBossFight(updateContext);

			return (sbyte)Scenarios.None;
		}

		public sbyte MeBossFight(UpdateContext updateContext)
		{
			Me me = GetActor<Me>(updateContext, true);
			if (me == null)
				return (sbyte)Scenarios.None;

			Character firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return (sbyte)Scenarios.None;

			// An interruption skips the remaining dialogue and starts the fight at once.
			if (WasInterrupted<Me>(me, updateContext))
			{
				FightHelper.StartBossFight(this, me, updateContext);
				return (sbyte)Scenarios.None;
			}

			switch (currentScenarioStep)
			{
				// On a first encounter the player speaks first and the camera follows Me. On a
				// rematch, step 0 only sets the talking state and step 1 cues the CurtainCall
				// line. Steps 2 to 4 cue nothing and pass once the dialogue checks report
				// finished, and step 5 starts the fight.
				case 0:
					if (!updateContext.GameState.storyProgress.meDefeated)
						cameraTarget = me;

					me.SetState<MortalHost.TalkingState>(updateContext, false);

					// If first encounter
					if (!updateContext.GameState.storyProgress.meDefeated)
					{
						// Let me finish set-up dialog before join
						CueLines(updateContext, firstPlayer, new TagSet(Symbols.Me, Symbols.Entrance, Symbols.One, Symbols.Player),
							 me);
					}
					return (sbyte)1;

				case 1:
					if (FinishedMyDialogue(firstPlayer, updateContext))
					{
						if (!updateContext.GameState.storyProgress.meDefeated)
							cameraTarget = null;

						CueLines(updateContext, me, updateContext.GameState.storyProgress.meDefeated ?
							new TagSet(Symbols.Me, Symbols.CurtainCall): new TagSet(Symbols.Me, Symbols.Entrance, Symbols.One, Symbols.Reply),
							 firstPlayer);
						return (sbyte)2;
					}
					else
						return (sbyte)1;

				case 2:
					if (FinishedMyDialogue(me, updateContext))
					{
						if (!updateContext.GameState.storyProgress.meDefeated)
						{
							// Let player have last word
							CueLines(updateContext, firstPlayer,
								new TagSet(Symbols.Me, Symbols.Entrance, Symbols.Two, Symbols.Player),
								me);
						}
						return (sbyte)3;
					}
					else
						return (sbyte)2;

				case 3:
					if (FinishedMyDialogue(firstPlayer, updateContext))
					{
						if (!updateContext.GameState.storyProgress.meDefeated)
						{
							CueLines(updateContext, me,
								new TagSet(Symbols.Me, Symbols.Entrance, Symbols.Two, Symbols.Reply),
								firstPlayer);

							// Each loop stops at its first match, so at most one Provie line and
							// one Wrench line are cued per encounter, for whichever player comes
							// first in updateContext.players.
							foreach (Character character in updateContext.players)
							{
								// Provie presence achievement
								if (character is Provie)
								{
									CueLines(updateContext, character, new TagSet(Symbols.Me, Symbols.Provie), me);

									// With no tracker the bonus line is still cued; only the
									// registration is skipped.
									if (updateContext.achievementTracker != null)
										updateContext.achievementTracker.RegisterCharacterStoryBonus(character.GetPlayerIndex(), me.Type);
									break;
								}
							}

							foreach (Character character in updateContext.players)
							{
								// Wrench (Wrench the Fist) achievement
								if (character.HeldActor is Wrench)
								{
									CueLines(updateContext, character, new TagSet(Symbols.Me, Symbols.Weapon), me);

									if (updateContext.achievementTracker != null)
										updateContext.achievementTracker.RegisterWeaponStoryBonus(character.GetPlayerIndex(), me.Type);
									break;
								}
							}
						}
						return (sbyte)4;
					}
					else
						return (sbyte)3;

				case 4:
					// Waits on all dialogue rather than one speaker, so the bonus lines cued in
					// step 3 must also end before moving on.
					if (FinishedAllDialogue(updateContext))
					{
						if (!updateContext.GameState.storyProgress.meDefeated)
						{
							// Let player have last word
							CueLines(updateContext, firstPlayer,
								new TagSet(Symbols.Me, Symbols.Entrance, Symbols.Three, Symbols.Player),
								me);
						}
						return (sbyte)5;
					}
					else
						return (sbyte)4;

				case 5:
					if (FinishedAllDialogue(updateContext))
					{
						FightHelper.StartBossFight(this, me, updateContext);
						return (sbyte)Scenarios.None;
					}
					else
						return (sbyte)5;
				
				default:
					return (sbyte)Scenarios.None;
			}
		}
	}
}
