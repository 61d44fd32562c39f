/*
 * Abstract base for versus arenas, marked as content for every act and excluded from automatic
 * enemy spawns. Joining players get arena stats, full meters and a team slot in arenaState.
 * BeginLevel then places CPU fighters into slots marked 2, assigns every fighter's arena team,
 * grounds the fighters and may hand out random weapons. On a level change, player connections are
 * broken and non-player actors are removed. DynamicSpawnTick spawns gang waves when the arena has
 * enemies.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Ambulator;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
	internal abstract class VersusLevel : LevelBehaviour, IDoNotAutoSpawnEnemies, IAmUniversalContent, IAmActZeroContent, IAmActOneContent, IAmActTwoContent, IAmActThreeContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.Unknown; }
		}

		public virtual bool HasReliableGround
		{
			get { return true; }
		}

		public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
		{
			base.LevelWillChange(updateContext, nextLevelBehaviour);

			// Players can be reconnected by the next level.
			foreach (Character player in updateContext.players)
			{
				player.ExternalBreakIncomingConnection(updateContext);
				player.ExternalBreakOutgoingConnection(updateContext);
			}

			updateContext.GameState.DisconnectAllTeleportingAndDeleteNonPlayerActors(updateContext);
		}

		public override void PlayerDidJoin(UpdateContext updateContext, int playerIndex)
		{
			EnumerablePlayers players = updateContext.GameState.GetAllPlayers(true);
			Character newCharacter = players[playerIndex];
			// Nothing happens if the slot holds no character.
			if (newCharacter == null)
			{
				return;
			}

			// scale the player's stats
			newCharacter.SetStatsForArena(updateContext.Definitions, 20);

			// refill meters
			LevelBehaviour.RefillArenaMeters(newCharacter);

			if (arenaState != null)
			{
				// Auto-join to the team with fewest members
				if (newCharacter.team == Team.Good)
				{
					newCharacter.team = arenaState.GetTeamWithLeastNumberOfMembers();
				}

				// Slot state becomes 1 on join, while PopulateArenaFighters only fills slots in
				// state 2. Teams Arena1 to Arena4 map to indices 0 to 3; any other team leaves
				// teamIndices unchanged.
				arenaState.slotStates[playerIndex] = 1;
				switch (newCharacter.team)
				{
					case Team.Arena1:
						arenaState.teamIndices[playerIndex] = 0;
						break;
					case Team.Arena2:
						arenaState.teamIndices[playerIndex] = 1;
						break;
					case Team.Arena3:
						arenaState.teamIndices[playerIndex] = 2;
						break;
					case Team.Arena4:
						arenaState.teamIndices[playerIndex] = 3;
						break;
				}
			}
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// Records only the first arena level and keeps any earlier value.
			if (updateContext.GameState.lastArenaLevel == null)
			{
				updateContext.GameState.lastArenaLevel = updateContext.GameState.currentLevel;
			}

			if (IsArena)
			{
				SetArenaTitles(updateContext);

				PopulateArenaFighters(updateContext);

				if (arenaState.modifiers.HasValue && arenaState.modifiers.Value.HasFlag(ArenaModifiers.Weapons))
				{
					foreach (Actor a in updateContext.GameState.actors)
					{
						Character c = a as Character;
						if (c == null || !TeamHelpers.IsArena(c.team))
						{
							continue;
						}

						// Each arena-team character gets one weapon picked by random index from
						// Commons.
						WeaponType w = Commons[updateContext.random.Next() % Commons.Length];
						c.EquipWeapon(updateContext, w, true);
					}
				}
			}
		}

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			if (ArenaHasEnemies)
			{
				// Turf arenas use their own wave cooldown. SpawnEnemy regions are passed only when
				// the level defines them, and null is passed otherwise.
				int waveCooldown = isTurf ? TurfWaveCooldown : DefaultWaveCooldown;
				SpawnFactory.SpawnGangsDuringLevel(updateContext,
					SpawnPositionStrategy.ArenaAuthoredPosition,
					waveCooldown,
					updateContext.GameState.currentLevel.regions.ContainsKey(Symbols.SpawnEnemy) ? Symbols.SpawnEnemy : null);
			}
		}

		#region Arena match state

		public void PopulateArenaFighters(UpdateContext updateContext)
		{
			Character[] npcsForSlots = new Character[4];

			// CPU fighters for all state-2 slots are chosen before any is placed, using skin 0
			// when the slot has no animation set.
			for (int slotIndex = 0; slotIndex < 4; slotIndex++)
			{
				if (this.arenaState.slotStates[slotIndex] != 2)
				{
					continue;
				}
				var animationSet = this.arenaState.arenaPlayers[slotIndex].animationSet;
				if (animationSet == null)
				{
					animationSet = updateContext.Definitions.GetAnimationSet(this.arenaState.arenaPlayers[slotIndex].characterType, new UnsanitizedSkinIndex(0));
				}
				npcsForSlots[slotIndex] = LevelBehaviour.PickUnlockedCpuPlayer(updateContext, animationSet, updateContext.GameState.language);
			}

			EnumerablePlayers players = updateContext.GameState.GetAllPlayers(true);
			for (int slotIndex = 0; slotIndex < 4; slotIndex++)
			{
				if (this.arenaState.slotStates[slotIndex] != 2)
				{
					continue;
				}
				Character npc = npcsForSlots[slotIndex];
				// Each CPU fighter takes the DefaultSpawn position at its slot index, is written
				// into that player slot with a matching cpuPlayerIndex, and is added to the actor
				// list.
				npc.position = updateContext.GameState.currentLevel.playerSpawns[Symbols.DefaultSpawn][slotIndex];
				RPG.SetEnemyStaminaAndEnergy(updateContext, npc);
				players[slotIndex] = npc;
				players[slotIndex].cpuPlayerIndex = (sbyte)slotIndex;
				updateContext.GameState.actors.Add(players[slotIndex]);

				if (this.HasReliableGround)
				{
					while (!(npc.MoveTryFallToGround(updateContext)))
					{
						// Work forever to get to the ground.
					}
				}
				npc.SetState<IdleState>(updateContext);
			}

			for (int slotIndex = 0; slotIndex < 4; slotIndex++)
			{
				Character arenaFighter = players[slotIndex];
				if (arenaFighter != null)
				{
					// This is the inverse of the switch in PlayerDidJoin: teamIndices 2 gives
					// Team.Arena1 + 2. The loop covers human and CPU slots alike.
					Team arenaFighterTeam = (Team)((byte)Team.Arena1 + this.arenaState.teamIndices[slotIndex]);
					arenaFighter.team = arenaFighterTeam;
					if (this.HasReliableGround)
					{
						while (!(arenaFighter.MoveTryFallToGround(updateContext)))
						{
							// Work forever to get to the ground.
						}
					}
					arenaFighter.SetState<IdleState>(updateContext);
				}
			}

			// Runs last, once every fighter is placed and has its team, and turns each Character
			// toward its best combat target.
			foreach (Actor actor in updateContext.GameState.actors)
			{
				Character character = actor as Character;
				if (character != null)
				{
					character.FaceBestCombatTarget(updateContext);
				}
			}
		}
		#endregion
	}
}
