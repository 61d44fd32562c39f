/*
 * Runs the Slick encounter on old-school levels, plus a gallery variant built on them. When a
 * level starts, Slick is spawned if the story progress names this level's concrete class as his
 * last location. Each update then checks for his rooftop defeat. The first time it is seen, play
 * jumps to a cutscene level. If the fight was triggered here and Slick is gone, the defeat
 * scenario starts instead. ScenarioTick sends the shared step counter to one of two step methods,
 * which return the next step, the same step to wait, or -1 to end. AboboGallery adds setup,
 * teardown and a stricter clear check over the gallery's actors.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Navigation;
using Ambulator = IXNOLIX.Engine.Actors.Ambulator;
using Blaive = IXNOLIX.Engine.Actors.Blaive;
using IdleState = IXNOLIX.Engine.Actors.Ambulator.IdleState;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	abstract class OldSchool : LevelBehaviour, IAmActOneContent
	{
		/// <summary>
		/// Set once BeginLevel has spawned Slick in this level.
		/// </summary>
		protected bool slickAppeared;
		/// <summary>
		/// One of the conditions BeforeUpdate needs before it starts the defeat scenario.
		/// </summary>
		protected bool slickTriggered;
		
		/// <summary>
		/// Latches once the defeat scenario has been started, so BeforeUpdate starts it only once
		/// per level instance.
		/// </summary>
		private bool dueForPostlude = false;

		/// <summary>
		/// Scenario IDs; the step counter runs 0 to 4 for the boss fight and 5 and up for the
		/// defeat, as routed by ScenarioTick.
		/// </summary>
		protected enum Scenarios : sbyte
		{
			None = -1,
			SlickBossFight = 0,
			SlickDefeated
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);
			
			if(!string.IsNullOrWhiteSpace(updateContext.GameState.storyProgress.lastSlickLocation))
			{
				// GetType().Name gives the concrete subclass name, not OldSchool, so the subclass
				// name is what must match the stored location.
				if(updateContext.GameState.storyProgress.lastSlickLocation == this.GetType().Name)
				{
					updateContext.GameState.SetMusicToCharacterTheme(updateContext, 
					                                                 updateContext.Definitions.slick, 
					                                                 true, 
					                                                 this);

					// Slick is placed at the fail-safe spawn position, created on the Evil team
					// and put into idle before he joins the actor list.
					Position slickSpawn = SpawnHelpers.GetSpawnPositionFailSafe(updateContext);
					var slick = Slick.CreateBoss(updateContext, slickSpawn, Team.Evil);
					slick.SetState<IdleState>(updateContext, false);
					
					updateContext.GameState.actors.Add(slick);
					
					slickAppeared = true;
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
			
			// The cutscene flag is checked first, so the jump to the cutscene level and the
			// autosave happen only once per save.
			var slickDef = !updateContext.GameState.storyProgress.slickDefeatedCutscenePlayed;
			if(slickDef && updateContext.GameState.storyProgress.slickDefeatedOnRooftop)
			{
				var slickVideoPath = "cutscenes\\slick-prison";
				// Beta builds swap the cutscene path for a different level entry.
				if(updateContext.GameState.beta)
					slickVideoPath = "cutscenes\\beta-over";
				
				var level = updateContext.Definitions.levels[slickVideoPath];
				updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
				updateContext.GameState.storyProgress.slickDefeatedCutscenePlayed = true;
				SaveGame.AutoSaveLocallyAfterSlick(updateContext, updateContext.GameState, updateContext.Definitions);
			}

			// The defeat scenario waits until Slick's actor has left the level; while he still
			// exists, this check repeats every update.
			if(!dueForPostlude && slickTriggered && updateContext.GameState.storyProgress.slickDefeatedOnRooftop)
			{
				var slick = this.GetActor<Slick>(updateContext);
				if(slick == null)
				{
					// 1 matches Scenarios.SlickDefeated, the same number given in the ID comment
					// above SlickDefeated.
					SetScenario(updateContext, 1);
					dueForPostlude = true;
				}
			}
		}
		
		public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// Only Slick is driven by the scenario, and only while a step is active (-1 means
			// none).
			return owner is Slick
				&& this.currentScenarioStep != -1;
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			// Steps 0 to 4 belong to the boss-fight intro and 5 and up to the defeat lines; a
			// negative step returns -1 without calling either.
			if(this.currentScenarioStep >= 0 && this.currentScenarioStep < 5)
				return SlickBossFight(updateContext);

			if(this.currentScenarioStep >= 5)
				return SlickDefeated(updateContext);
			
			return -1;
		}
		
		#region SlickDefeated
		
		// ID 1
		public sbyte SlickDefeated(UpdateContext updateContext)
		{
			// With no first player the scenario ends at once.
			var player1 = GetFirstPlayer(updateContext);
			if(player1 == null) return -1;
			
			// With several players the hurt lines go to random players; otherwise they go to
			// player 1.
			var multipleSinners = updateContext.players.Count > 1;
			switch(this.currentScenarioStep)
			{
				case 5:
				{
					var yamlPath = new TagSet(Symbols.Slick, Symbols.Hurt, Symbols.Three, 
					                          Symbols.Player);
					
					if(multipleSinners)
						this.CueLinesToRandomPlayers(updateContext,
						                                  yamlPath);
					else
						CueLines(updateContext, player1, yamlPath,
						         null, 
						         true);

					
					return 6;
				}
				case 6:
				{
					// Step 6 repeats until every queued line has finished, then ends the scenario.
					if(this.FinishedAllDialogue(updateContext)) return -1;
					return 6;
				}
			}
			
			return -1;
		}
		
		#endregion SlickDefeated

		#region SlickBossFight

		public sbyte SlickBossFight(UpdateContext updateContext)
		{
			// A missing Slick or a missing first player ends the intro.
			var slick = this.GetActor<Slick>(updateContext);
			if(slick == null) return -1;
			
			var player1 = GetFirstPlayer(updateContext);
			if(player1 == null) return -1;
			
			// If the intro was interrupted, the fight starts at once and the remaining dialogue
			// steps are skipped.
			if(WasInterrupted(slick, updateContext))
			{
				FightHelper.StartBossFight(this, slick, updateContext);
				return -1;
			}
			
			var multipleSinners = updateContext.players.Count > 1;
			switch(this.currentScenarioStep)
			{
				case 0:
				{
					// Step 0 points the camera at Slick, clears any existing dialogue, and has him
					// deliver his entrance lines to player 1.
					this.cameraTarget = slick;
					
					updateContext.GameState.dialogue.Clear();
					slick.SetState<TalkingState>(updateContext, false);
					
					CueLines(updateContext, slick,
					         new TagSet(Symbols.Slick, Symbols.Entrance), player1);
					return 1;
				}
				case 1:
				{
					// This waits only for Slick's own lines. The reply comes from the first Alex
					// found among the players; otherwise it goes to random players or to player 1,
					// depending on player count.
					if(FinishedMyDialogue(slick, updateContext))
					{
						Alex alex = null;
						foreach(var sinner in updateContext.players)
						{
							alex = sinner as Alex;
							if(alex != null) 
								break;
						}
						
						if(alex != null)
						{
							CueLines(updateContext, alex,
							         new TagSet(Symbols.Slick, Symbols.Entrance, Symbols.Alex));
						}
						else
						{
							if(multipleSinners)
								CueLinesToRandomPlayers(updateContext,
								                        new TagSet(Symbols.Slick, Symbols.Entrance, Symbols.Many), null, true);
							else
								CueLine(updateContext, player1, 
								        new TagSet(Symbols.Slick, Symbols.Entrance, Symbols.Single));
						}
						
						return 2;
					}
					
					return 1;
				}
				case 2:
				{
					// If Alex is in the party, he and Slick trade lines, and a character story
					// bonus is registered when an achievement tracker exists; without Alex this
					// step just advances.
					if(this.FinishedAllDialogue(updateContext))
					{
						Alex alex = null;
						foreach(var sinner in updateContext.players)
						{
							if((alex = sinner as Alex) != null) 
								break;
						}
						
						if(alex != null)
						{
							// Slick next
							CueLines(updateContext, slick,
							         new TagSet(Symbols.Slick, Symbols.Entrance, Symbols.Two, Symbols.Alex), 
							         alex);
							
							// Player responds
							CueLines(updateContext, alex,
							         new TagSet(Symbols.Slick, Symbols.Entrance, Symbols.Two, Symbols.Alex, Symbols.Player), 
							         slick);

							if(updateContext.achievementTracker != null)
								updateContext.achievementTracker.RegisterCharacterStoryBonus(alex.GetPlayerIndex(), slick.Type);
						}
							
						return 3;
					}
					
					return 2;
				}
				case 3:
				{
					if(this.FinishedAllDialogue(updateContext))
					{
						// Slick reacts to a player holding a Blaive
						if(!updateContext.GameState.storyProgress.slickDefeatedOnRooftop)
						{
							Character blaiveHolder = null;
							foreach(var sinner in updateContext.players)
							{
								if(sinner.HeldActor is Blaive)
								{
									blaiveHolder = sinner;
									break;
								}
							}
							
							if(blaiveHolder != null)
							{
								CueLines(updateContext, slick,
								         new TagSet(Symbols.Slick, Symbols.Weapon), blaiveHolder);
								if(updateContext.achievementTracker != null)
									updateContext.achievementTracker.RegisterWeaponStoryBonus(blaiveHolder.GetPlayerIndex(), slick.Type);
							}
						}
						
						// Player 1's closing lines are cued in every case, after any weapon taunt.
						CueLines(updateContext, player1,
						         new TagSet(Symbols.Slick, Symbols.Entrance, Symbols.Two),
						         slick);
						
						return 4;
					}
					
					return 3;
				}
				case 4:
				{
					// Once all dialogue is done, the boss fight starts and the scenario ends.
					if(this.FinishedAllDialogue(updateContext))
					{
						FightHelper.StartBossFight(this, slick, updateContext);
						
						return -1;
					}
					
					return 4;
				}
			}
			
			return -1;
		}
		#endregion SlickBossFight
	}

	abstract class AboboGallery : OldSchool, IAmActOneContent
	{
		/// <summary>
		/// Ties up every Teacher and activates every AboboSmash in the current actor list.
		/// </summary>
		public void SetUpGallery(UpdateContext updateContext)
		{
			foreach(var actor in updateContext.GameState.actors)
			{
				var teacher = actor as Teacher;
				if(teacher != null)
					teacher.SetState<Teacher.TiedUpState>(updateContext, false);
				
				var aboboSmash = actor as AboboSmash;
				if(aboboSmash != null)
					aboboSmash.active = true;
			}
		}
		
		/// <summary>
		/// Destroys rubble and teachers and tells each AboboSmash it already happened.
		/// </summary>
		public void ClearGallery(UpdateContext updateContext)
		{
			foreach(var actor in updateContext.GameState.actors)
			{
				var rubble = actor as Rubble;
				if(rubble != null)
					updateContext.Destroy(rubble);
				
				var aboboSmash = actor as AboboSmash;
				if(aboboSmash != null)
					aboboSmash.AlreadyHappened(updateContext);
				
				var teacher = actor as Teacher;
				if(teacher != null)
					updateContext.Destroy(teacher);
			}
		}
		
		/// <summary>
		/// On top of the base conditions, the level stays uncleared while any AboboSmash is active
		/// or any Teacher remains.
		/// </summary>
		public override bool LevelIsCleared(UpdateContext updateContext)
		{
			if(!base.LevelIsCleared(updateContext)) return false;
			
			foreach(var actor in updateContext.GameState.actors)
			{
				var aboboSmash = actor as AboboSmash;
				if(aboboSmash != null && aboboSmash.active)
					return false;
				
				var teacher = actor as Teacher;
				if(teacher != null)
					return false;
			}
			
			return true;
		}
	}
}
