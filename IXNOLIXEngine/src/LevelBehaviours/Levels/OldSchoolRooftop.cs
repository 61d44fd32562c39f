/*
 * Runs the outdoor old school rooftop, built on OldSchool, where the Slick boss can appear. On
 * entry in Act 2 of the non-beta game, before arrivedAtAutoShopInsideInAct2 is set, three
 * GoBackToAutoShopAfterSlick lines are cued to random players. BeforeUpdate spawns Slick at the
 * first Slick marker once the level is cleared, provided the story calls for him and no last Slick
 * location is recorded. It then starts the Slick boss scenario when a player is within 150 on X of
 * Slick.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine; 
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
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

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class OldSchoolRooftop : OldSchool, IAmActOneContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.OldRCHSWest; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}

		

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// Respond to Liv on rooftop:
			if (!updateContext.GameState.beta && updateContext.GameState.storyProgress.Act == 2)
			{
				// The three lines are cued in order One, Two, Three, with no speaking target.
				if (!updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct2)
				{
					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.GoBackToAutoShopAfterSlick, Symbols.One), null, true);
					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.GoBackToAutoShopAfterSlick, Symbols.Two), null, true);
					CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.GoBackToAutoShopAfterSlick, Symbols.Three), null, true);
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			var hasSlickBoss = updateContext.GameState.storyProgress.ShouldSlickAppear;

			// A non-blank lastSlickLocation overrides ShouldSlickAppear and keeps Slick from
			// spawning here.
			if (!string.IsNullOrWhiteSpace(updateContext.GameState.storyProgress.lastSlickLocation))
			{
				hasSlickBoss = false;
			}

			// slickAppeared makes the spawn and the switch to Slick's theme music happen only
			// once. The music changes just before Slick is added to the actor list.
			if (!slickAppeared)
			{
				if (hasSlickBoss)
				{
					if (LevelIsCleared(updateContext))
					{
						updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.slick, true, this);
						var slick = Slick.CreateBoss(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Slick][0].position, Team.Evil);
						updateContext.GameState.actors.Add(slick);
						slickAppeared = true;
					}
				}
			}

			if (!slickTriggered)
			{
				// slickTriggered latches after the scenario starts, so the scenario is not started
				// again on later updates.
				if (TryStartScenarioIfAnyPlayerWithinXRangeOf<Slick>(updateContext, 150, (sbyte)Scenarios.SlickBossFight))
				{
					slickTriggered = true;
				}
			}
		}

		public override void AfterUpdate(UpdateContext updateContext)
		{
			// The pit teleport runs only on levels flagged isAPitLevel.
			if (updateContext.GameState.currentLevel.isAPitLevel)
			{
				PitTeleportTick(updateContext, true);
			}
		}
	}
}
