/*
 * Base behaviour for the high-school levels, switching on whether the gangs are hostile. Peaceful
 * gangs spawn on patrol as EvilButLazy, and hostile gangs spawn in combat as Evil. While gangs are
 * hostile and the act 1 auto shop interior has not been reached, base cop spawning is skipped and
 * BeginLevel places idle cops at the level's cop markers. BeforeUpdate then arms any cop a player
 * comes near, and it also runs the study break countdown sounds.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using YamlDotNet.Serialization;
using Pixel3D.Physics;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	abstract class RCHSLevel : LevelBehaviour, IAmActOneContent, IDontReportCrime
	{
		protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
		{
			ControllerType aiControllerType =  updateContext.GameState.storyProgress.GangsAreHostile ? ControllerType.Combat : ControllerType.Patrol;
			Team gangTeam = updateContext.GameState.storyProgress.GangsAreHostile ? Team.Evil : Team.EvilButLazy;
			SpawnFactory.SpawnGangsAtBeginningOfLevel(updateContext, this, gangChoices, aiControllerType, gangTeam, SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable, avoidRegion: avoidRegion);
		}

		/// <summary>
		/// True means this class places cops itself, so SpawnCops skips the base spawn.
		/// </summary>
		bool ShouldManuallySpawnCops(UpdateContext updateContext)
		{
			return updateContext.GameState.storyProgress.GangsAreHostile && !updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1;
		}

		protected override void SpawnCops(UpdateContext updateContext)
		{
			if(ShouldManuallySpawnCops(updateContext))
				return;

			base.SpawnCops(updateContext);
		}

		public override void BeginLevel ( UpdateContext updateContext, Level previousLevel, string targetSpawn )
		{
			base.BeginLevel ( updateContext, previousLevel, targetSpawn );

			if (ShouldManuallySpawnCops(updateContext))
			{
				// Positions are grouped by symbol. Each marker in a cop group yields one cop with
				// no controller on team EvilButLazy, added straight to the actor list.
				foreach (var symbolGrouping in updateContext.GameState.currentLevel.positions)
				{
					if (symbolGrouping.Key == Symbols.FistCop || symbolGrouping.Key == Symbols.ShieldCop)
					{
						foreach(var desc in symbolGrouping)
						{
							bool shielded = symbolGrouping.Key == Symbols.ShieldCop;
							shielded = false;
							var fistCop = FistCop.Create (updateContext, desc.position, ControllerType.None, Team.EvilButLazy, shielded );

							// Fist and shield markers both create a FistCop. It faces the nearest
							// living human player, or faces left when there is none and its X is
							// negative.
							var player = NavigationHelpers.GetClosestAliveHumanPlayer ( fistCop, updateContext );
							if ( player != null)
							{
								NavigationHelpers.Face ( fistCop, player );
							}
							else
							{
								fistCop.facingLeft = desc.position.X < 0;
							}

							updateContext.GameState.actors.Add(fistCop);

							if(fistCop.hasShield)
							{
								fistCop.SetState<Ambulator.IdleState>(updateContext);
							}
						}
					}
					else if(symbolGrouping.Key == Symbols.BatonCop)
					{
						foreach(var desc in symbolGrouping)
						{
							var batonCop = BatonCop.Create (updateContext, desc.position, ControllerType.None, Team.EvilButLazy );
							// Baton and gas cops face by position only: left when X is negative.
							batonCop.facingLeft = desc.position.X < 0;
							updateContext.GameState.actors.Add(batonCop);
						}
					}
					else if(symbolGrouping.Key == Symbols.GasCop)
					{
						foreach(var desc in symbolGrouping)
						{
							var gasCop = GasCop.Create (updateContext, desc.position, ControllerType.None, Team.EvilButLazy );
							gasCop.facingLeft = desc.position.X < 0;
							updateContext.GameState.actors.Add(gasCop);
						}
					}
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if(ShouldManuallySpawnCops(updateContext))
			{
				// if A1 gang has been angered, update cop ai to fight
				foreach(var actor in updateContext.GameState.actors)
				{
					var character = actor as Character;
					// A null controller marks a cop that is still waiting. Once armed it has a
					// controller and is skipped, so each cop is converted once.
					if(character!= null && character.controller == null)
					{
						if(character is Cop || character is BatonCop)
						{
							var player = NavigationHelpers.GetClosestAliveOpponent(character, character.position, Team.PlayerTeam, updateContext );
							// Only the X distance to the closest opponent is tested against 70.
							if(player != null && NavigationHelpers.IsWithinXRangeOf ( player.position, character.position, 70 ))
							{
								var controller = CharacterFactory.BuildCombatController(updateContext, character); 
								character.controller = controller;
								character.team = Team.Evil;
							}
						}
					}
				}
			}

            // A value above -1 is the frame the break began. -2 marks a break that has already
            // timed out.
            if (updateContext.GameState.storyProgress.studyBreakStartedAt > -1)
            {
				// For example, a break that started at frame 1000 with class starting after T
				// frames leaves T - 50 frames at frame 1050. The warning loop exists while that
				// remaining time is within the last DefaultWaveCooldown frames.
				int timeRemaining = updateContext.GameState.storyProgress.studyBreakStartedAt + StoryProgress.TimeUntilClassStarts - updateContext.GameState.frameCounter;
				if(0 < timeRemaining && timeRemaining <= DefaultWaveCooldown)
				{
					// The warning sound is created once and kept until the window ends, when it is
					// cleared to null.
					if(countdownAmbientSound == null)
					{
						var cue = updateContext.Definitions.GetCue(CueName.ArenaTimeoutWarningSound, this );
						var sfx = updateContext.Definitions.GetSound(cue, 0);
						countdownAmbientSound = new AmbientSound(sfx, -1, cue.volume, cue.pitch, cue.pan);
					}
				}
				else
				{
					countdownAmbientSound = null;
				}

				if(updateContext.GameState.storyProgress.studyBreakStartedAt > -2 && updateContext.TimeElapsed(updateContext.GameState.storyProgress.studyBreakStartedAt, StoryProgress.TimeUntilClassStarts))
				{
					updateContext.PlayCueGlobal(CueName.ArenaTimeoutSound);
					// Setting -2 fails the outer check, so the timeout cue plays only once.
					updateContext.GameState.storyProgress.studyBreakStartedAt = -2;
				}
            }
		}
	}
}
