/*
 * Shared behaviour for the Kruger office levels: enemy waves, a keycard that gates the office
 * door, and timed Harrier strikes. BeforeUpdate holds the door nearly shut until
 * playersHaveKeycard is set, marks defeatedInitialSpawns once all enemies are down, and drives the
 * Harrier timer. After that, CharacterWasDefeated drops a keycard where the last evil character
 * falls, and DynamicSpawnTick sends new batches while the level stays cleared.
 */
using System;
using System.Linq;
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
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	abstract class KrugerOfficeLevel : LevelBehaviour, IAmActTwoContent, IDontReportCrime
	{
		/// <summary>
		/// Frame of the last Harrier spawn. It is set at level start, so the first strike waits 600
		/// frames.
		/// </summary>
		protected int lastHarrierAppearedAt = -1;

		public bool playersHaveKeycard = false;

		/// <summary>
		/// Frames to wait after the level is cleared before a batch spawns. It resets to 60
		/// whenever enemies remain.
		/// </summary>
		protected byte dynamicSpawnCountdown = 60;
		protected bool defeatedInitialSpawns = false;

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			if(LevelIsCleared(updateContext))
			{
				if(dynamicSpawnCountdown > 0)
				{
					dynamicSpawnCountdown--;
					return;
				}

				// Batch size by player count: 1 player gives 2, 2 give 4, 3 give 5 and 4 give 6.
				// Any other count keeps 2.
				int badGuysGetTwoPlayers = 2;
				switch(updateContext.players.Count)
				{
					case 1: badGuysGetTwoPlayers = 2;
						break;
					case 2: badGuysGetTwoPlayers = 4;
						break;
					case 3: badGuysGetTwoPlayers = 5;
						break;
					case 4: badGuysGetTwoPlayers = 6;
						break;
				}
				
				var gangs = GetGangChoices(updateContext, updateContext.GameState.currentLevel);
				SpawnFactory.SpawnBatch(updateContext, gangs, ControllerType.Combat, Team.Evil, SpawnPositionStrategy.PlayerNearestTeleporter, null, badGuysGetTwoPlayers, null, 20 );
			}
			else
			{
				dynamicSpawnCountdown = 60;
			}
		}

		public override void BeginLevel ( UpdateContext updateContext, Level previousLevel, string targetSpawn )
		{
			base.BeginLevel ( updateContext, previousLevel, targetSpawn );
			this.lastHarrierAppearedAt = updateContext.GameState.frameCounter;
		}

		public override void CharacterWasDefeated(UpdateContext updateContext, Character character)
		{
			base.CharacterWasDefeated(updateContext, character);
			if(!defeatedInitialSpawns)
				return;

			// An existing Keycard, or any evil character not in DefeatedState, ends the scan with
			// no drop. So no new keycard appears while one already exists.
			foreach(var gameObj in updateContext.GameState.actors)
			{
				if(ReferenceEquals(character, this))
					continue;

				if(gameObj is Keycard)
					return;

				var otherChar = gameObj as Character;
				if(otherChar != null 
					&& !(otherChar.CurrentState is Character.DefeatedState) 
					&& otherChar.team == Team.Evil)
					return;
			}

			// ok they're all dead, and this is the first kill
			// drop the keycard
			updateContext.Spawn( Keycard.Create ( updateContext , character.position ) );
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if(!playersHaveKeycard)
			{
				// prevent the players from running into the office and stabbing harrier

				foreach(var gameObj in updateContext.GameState.actors)
				{
					var door = gameObj as KrugerOfficeDoor;
					if(door!= null)
					{
						// Caps the door's hold-open timer at 10 frames.
						if(door.holdOpenCountdown >  10)
							door.holdOpenCountdown = 10;
					}

				}
			}
			
			if(AllEnemiesDefeated(updateContext))
				defeatedInitialSpawns = true;

			// harrier pokes the players
			HarrierStrafeTick(updateContext);
		}

		private void HarrierStrafeTick(UpdateContext updateContext)
		{
			if(this is KrugerOfficeC && !updateContext.GameState.storyProgress.harrierAppearedOnLevelC)
			{
				return;
			}
			
			// Harrier appears only when no scenario step is running, and at most once per 600
			// frames.
			if(this.currentScenarioStep == -1)
			{
				if(updateContext.TimeElapsed(lastHarrierAppearedAt, 600))
				{
					TrySpawnHarrier ( updateContext );
				}
			}
		}

		void TrySpawnHarrier ( UpdateContext updateContext )
		{
			Position position;
			int backDepth = 150;
			if(this is KrugerOfficeC)
			{
				// weirdly positioned from A and B
				var depth = updateContext.random.Next(-130, -85);
				depth += 200;

				backDepth -= 200;
				
				bool? leftOfKruger = null;
				foreach(var player in updateContext.players)
				{
					// The last listed player outside the band decides the side. X < -197 means
					// left.
					if(player.position.X < -197 || player.position.X > 203)
						leftOfKruger = (player.position.X <= 203); 
				}

				// With no player outside the band, the method returns without resetting the timer,
				// so the attempt repeats on later ticks.
				if(leftOfKruger == null)
					return;

				if(leftOfKruger.Value)
				{
					var x = updateContext.random.Next(updateContext.GameState.currentLevel.cameraBounds.Left + 50, -197);
					position = new Position(x, depth, backDepth);
				}
				else
				{
					var x = updateContext.random.Next( 203,  updateContext.GameState.currentLevel.cameraBounds.Right - 50);
					position = new Position(x, depth, backDepth);
				}
			}
			else
			{
				var leftEdge = updateContext.GameState.currentLevel.cameraBounds.Left + 50;
				var rightEdge = updateContext.GameState.currentLevel.cameraBounds.Right - 50;
				var depth = updateContext.random.Next(-130, -85);

				var target = GetRandomAlivePlayer(updateContext);
				if(target == null)
					return;

				// Harrier spawns within 10 pixels of a random living player, clamped 50 pixels
				// inside the camera bounds. A target at X = 40 gives roughly 30 to 50.
				var x = updateContext.random.Next(target.position.X - 10, target.position.X + 10);
				x = Math.Min(Math.Max(x, leftEdge), rightEdge);
				position = new Position(x, depth, backDepth);
			}

			var harrier = Harrier.Create ( updateContext, position );
			updateContext.Spawn ( harrier );
			lastHarrierAppearedAt = updateContext.GameState.frameCounter;
		}
	}
}
