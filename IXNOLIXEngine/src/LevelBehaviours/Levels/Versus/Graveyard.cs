/*
 * Versus graveyard arena that moves players standing on spooky pads to a random distant pad and
 * respawns zombies in waves. While no jiggle is pending, each DutyCycle(60) check that finds no
 * non-player zombies adds to calmSeconds. At 20 it starts a 300 jiggle on every tombstone with a
 * single sound. When TimeElapsed reports 120 since that start, SpawnZombies tops up the zombie
 * count and the jiggle marker is cleared.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
	internal class Graveyard : VersusLevel
	{
		/// <summary>
		/// -1 means no jiggle is pending; otherwise this holds the frame counter at which the
		/// tombstones started jiggling.
		/// </summary>
		private int jiggleStartedAt = -1;
		private const int maxZombies = 10;
		private int calmSeconds = 0;

		public override bool IsOutdoors
		{
			get
			{
				return true;
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			bool tombstoneSound = false;

			TeleportTick(updateContext);
			if (jiggleStartedAt == -1 && updateContext.DutyCycle(60))
			{
				// Check if anybody is ALIVE
				if (CountZombies(updateContext) == 0)
				{
					// calmSeconds is only reset on reaching 20, so the calm checks need not be
					// consecutive.
					calmSeconds += 1;
					if (calmSeconds >= 20)
					{
						calmSeconds = 0;
						jiggleStartedAt = updateContext.GameState.frameCounter;
						foreach (Actor a in updateContext.GameState.actors)
						{
							Tombstone t = a as Tombstone;
							if (t != null)
							{
								t.Jiggle(updateContext, 300);
								if (!tombstoneSound)
								{
									updateContext.PlayCueGlobal(t.animationSet.cue, null);
									tombstoneSound = true;
								}
							}
						}
					}
				}
			}

			// Jiggle finished?
			if (updateContext.TimeElapsed(jiggleStartedAt, 120))
			{
				SpawnZombies(updateContext); // after jiggling so player doesn't get beaten up right away
				jiggleStartedAt = -1;
			}
		}

		protected virtual void SpawnZombies(UpdateContext updateContext)
		{
			AnimationSet animationSet = updateContext.Definitions.zombie;

			Level level = updateContext.GameState.currentLevel;
			Microsoft.Xna.Framework.Rectangle levelBounds = level.Walkable.Bounds;

			var spawnRegions = level.regions.ContainsKey(Symbols.SpawnRegion) ? level.regions[Symbols.SpawnRegion] : null;

			int numZombies = CountZombies(updateContext);

			int attempts = 0;
			string zombieCue = null;
			// Stops at maxZombies or after 40 tries, whichever comes first. With 7 zombies alive
			// at most 3 spawn, and rejected spots still use up tries.
			while (numZombies < maxZombies && attempts < 40)
			{
				attempts += 1;

				int spawnX = updateContext.random.Next(levelBounds.Left, levelBounds.Right);
				int spawnZ = updateContext.random.Next(levelBounds.WorldBottom(), levelBounds.WorldTop());

				// Ground height is taken across the zombie's physics X span at spawnZ; spots whose
				// ground is higher than maxZombies (10) are rejected.
				int spawnY = updateContext.physics.GetGroundHeightInXRange(
					spawnX + animationSet.physicsStartX, spawnX + animationSet.physicsEndX, spawnZ,
					10000, 10000);
				if (spawnY > maxZombies)
				{
					continue;
				}

				// When the level defines spawn regions, the spot must lie in one of them by X and
				// Z; without them, any spot in the walkable bounds passes.
				if (spawnRegions != null)
				{
					bool inSpawnRegion = false;
					foreach (Region r in spawnRegions)
					{
						if (r.ContainsXZ(spawnX, spawnZ))
						{
							inSpawnRegion = true;
							break;
						}
					}
					if (!inSpawnRegion)
					{
						continue;
					}
				}

				Zombie zombie = Zombie.CreateForArena(updateContext, new Position(spawnX, spawnY, spawnZ));
				updateContext.Spawn(zombie);
				zombieCue = zombie.currentAnimation.animation.cue;
				numZombies += 1;
			}

			// A single cue plays after the loop, taken from the last zombie spawned; nothing plays
			// if none spawned.
			if (zombieCue != null)
			{
				updateContext.PlayCueGlobal(zombieCue, null);
			}
		}

		private static int CountZombies(UpdateContext updateContext)
		{
			var numberAlive = 0;
			foreach (var a in updateContext.GameState.actors)
			{
				if (!(a is Zombie))
				{
					continue;
				}
				// Player-controlled zombies are not counted, so they neither stop the calm count
				// nor fill the 10 slots.
				if (a.IsPlayer)
				{
					continue;
				}
				numberAlive += 1;
			}
			return numberAlive;
		}

		private static void TeleportTick(UpdateContext updateContext)
		{
			var regions = updateContext.GameState.currentLevel.regions[Symbols.SpookyPad];
			var positions = updateContext.GameState.currentLevel.positions[Symbols.SpookyPad];
			foreach (var teleporterRegion in regions)
			{
				foreach (var player in updateContext.players)
				{
					if (player.OnGround && player.position.Y == 0 && player.OnGround && teleporterRegion.Contains(player))
					{
						// Random SpookyPad positions are drawn until one lies at least 25 units
						// from the player in X.
						var newPositionIndex = updateContext.random.Next() % positions.Count;
						var newPosition = positions[newPositionIndex];
						while (System.Math.Abs(newPosition.position.X - player.position.X) < 25)
						{
							newPositionIndex = updateContext.random.Next() % positions.Count;
							newPosition = positions[newPositionIndex];
						}
						player.position = newPosition.position;
					}
				}
			}
		}
	}
}
