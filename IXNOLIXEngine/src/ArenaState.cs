/*
 * Holds the setup and running totals of an arena match for four slots: each slot's team, state and
 * player mapping, the team win counts, the time limit and per-player statistics. NewMatch
 * allocates the per-slot arrays that the other members index, so an instance built by the
 * constructor alone leaves teamIndices, slotStates and teamWins null. The reset methods clear
 * per-fight or per-match values between rounds. The statistics helpers pick leaders among the
 * players present and keep ties, and the team helpers count non-closed slots per team. Static
 * helpers walk the level list to find neighbouring arena levels, wrapping around at either end.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// The values held in ArenaState.slotStates.
	/// </summary>
	public enum ArenaSlotState : byte
	{
		Closed,
		Open,
		AI,
	}

	public class ArenaState
	{
		/// <summary>
		/// Team number for each slot. The team helpers count only the values 0 to 3, which map to
		/// Arena1 to Arena4.
		/// </summary>
		public byte[] teamIndices;

		// SlotState: management of players inside a team.
		//(0 = closed, 1 = open, 2 = AI)
		public byte[] slotStates;
		/// <summary>
		/// Starts as the identity mapping, so slot n refers to player n until it is reassigned.
		/// </summary>
		public byte[] playerIndices;
		public int? timeLimit;
		public int? timeRemaining;
		public byte requiredTeamWins;
		public byte[] teamWins;
		/// <summary>
		/// -1 means that no team has won the current fight yet. ResetForNextFight restores this
		/// value.
		/// </summary>
		public sbyte winningTeamIndex = -1;
		/// <summary>
		/// Four default entries, one per slot, all starting as Squid.
		/// </summary>
		public ArenaPlayerInfo[] arenaPlayers = new ArenaPlayerInfo[4]
		{
			new ArenaPlayerInfo{ characterType = CharacterType.Squid, },
			new ArenaPlayerInfo{ characterType = CharacterType.Squid, },
			new ArenaPlayerInfo{ characterType = CharacterType.Squid, },
			new ArenaPlayerInfo{ characterType = CharacterType.Squid, },
		};

		/// <summary>
		/// Per-player statistics indexed 0 to 3. The arrays are readonly, so they are cleared in
		/// place between matches rather than replaced.
		/// </summary>
		public readonly int[] damageDealt = new int[4];
		public readonly int[] combosLanded = new int[4];
		public readonly int[] specialsLanded = new int[4];
		public readonly int[] damageTaken = new int[4];
		public readonly int[] willpowerUsed = new int[4];

		public readonly short[] knockDowns = new short[4];
		public readonly short[] blocks = new short[4];
		public readonly short[] escapes = new short[4];

		public ArenaMode mode;
		public Actor target;
		public ArenaModifiers? modifiers;
		public Difficulty difficulty;

		public ArenaState()
		{
			playerIndices = new byte[4] { 0, 1, 2, 3 };
		}

		#region Match state management

		public void ResetForNextMatch()
		{
			// The per-fight reset runs first, then the match-wide counters are zeroed. teamWins
			// must already be allocated, as NewMatch does, or the clear fails.
			ResetForNextFight();
			// Won't reset player states

			System.Array.Clear(teamWins, 0, teamWins.Length);
			System.Array.Clear(damageDealt, 0, damageDealt.Length);
			System.Array.Clear(combosLanded, 0, combosLanded.Length);
			System.Array.Clear(specialsLanded, 0, specialsLanded.Length);
			System.Array.Clear(damageTaken, 0, damageTaken.Length);
			System.Array.Clear(willpowerUsed, 0, willpowerUsed.Length);
			System.Array.Clear(knockDowns, 0, knockDowns.Length);
			System.Array.Clear(blocks, 0, blocks.Length);
			System.Array.Clear(escapes, 0, escapes.Length);
		}

		public void ResetForNextFight()
		{
			winningTeamIndex = -1;
			// Copies the configured limit. When timeLimit is null, as after NewMatch,
			// timeRemaining becomes null as well.
			timeRemaining = timeLimit; // Reset timeRemaining count.
		}

		public void ResetPlayer(int playerIndex)
		{
			// Only the slot state is reset. The slot's team, player mapping and statistics stay as
			// they were.
			slotStates[playerIndex] = (byte)ArenaSlotState.Closed;
		}

		#endregion

		#region Statistics Helpers

		public EnumerablePlayers MostDamageDealt(EnumerablePlayers players, out int value)
		{
			return PlayersWithMost(damageDealt, players, out value);
		}
		public EnumerablePlayers MostCombosLanded(EnumerablePlayers players, out int value)
		{
			return PlayersWithMost(combosLanded, players, out value);
		}
		public EnumerablePlayers MostSpecialsLanded(EnumerablePlayers players, out int value)
		{
			return PlayersWithMost(specialsLanded, players, out value);
		}
		public EnumerablePlayers MostWillpowerUsed(EnumerablePlayers players, out int value)
		{
			return PlayersWithMost(willpowerUsed, players, out value);
		}
		public EnumerablePlayers LeastDamageTaken(EnumerablePlayers players, out int value)
		{
			return PlayerWithLeast(damageTaken, players, out value);
		}
		public EnumerablePlayers MostEscapes(EnumerablePlayers players, out short value)
		{
			return PlayersWithMost(escapes, players, out value);
		}
		public EnumerablePlayers MostKnockDowns(EnumerablePlayers players, out short value)
		{
			return PlayersWithMost(knockDowns, players, out value);
		}
		public EnumerablePlayers MostBlocks(EnumerablePlayers players, out short value)
		{
			return PlayersWithMost(blocks, players, out value);
		}

		// By default ties are included in the result.

		private static EnumerablePlayers PlayersWithMost(int[] array, EnumerablePlayers players, out int most)
		{
			var result = new EnumerablePlayers();
			byte playerIndexWithHighest = 0;
			most = int.MinValue;
			if (players.p1 != null)
			{
				var v1 = array[0];
				// Strict greater-than keeps the lowest index among equal values as the reference.
				// The ties are added afterwards by the equality checks below.
				if (v1 > most)
				{
					playerIndexWithHighest = 0;;
					most = v1;
				}
			}
			if (players.p2 != null)
			{
				var v2 = array[1];
				if (v2 > most)
				{
					playerIndexWithHighest = 1;
					most = v2;
				}
			}
			if (players.p3 != null)
			{
				var v3 = array[2];
				if (v3 > most)
				{
					playerIndexWithHighest = 2;
					most = v3;
				}
			}
			if (players.p4 != null)
			{
				var v4 = array[3];
				if (v4 > most)
				{
					playerIndexWithHighest = 3;
					most = v4;
				}
			}

			if (array[0] == array[playerIndexWithHighest])
			{
				result[0] = players[0];
			}
			if (array[1] == array[playerIndexWithHighest])
			{
				result[1] = players[1];
			}
			if (array[2] == array[playerIndexWithHighest])
			{
				result[2] = players[2];
			}
			if (array[3] == array[playerIndexWithHighest])
			{
				result[3] = players[3];
			}

			return result;
		}

		/// <summary>
		/// Short-valued copy of the int version, used for the knockdown, block and escape counts.
		/// Its sentinel is short.MinValue.
		/// </summary>
		private static EnumerablePlayers PlayersWithMost(short[] array, EnumerablePlayers players, out short most)
		{
			var result = new EnumerablePlayers();
			byte playerIndexWithHighest = 0;
			most = short.MinValue;
			if (players.p1 != null)
			{
				var v1 = array[0];
				if (v1 > most)
				{
					playerIndexWithHighest = 0; ;
					most = v1;
				}
			}
			if (players.p2 != null)
			{
				var v2 = array[1];
				if (v2 > most)
				{
					playerIndexWithHighest = 1;
					most = v2;
				}
			}
			if (players.p3 != null)
			{
				var v3 = array[2];
				if (v3 > most)
				{
					playerIndexWithHighest = 2;
					most = v3;
				}
			}
			if (players.p4 != null)
			{
				var v4 = array[3];
				if (v4 > most)
				{
					playerIndexWithHighest = 3;
					most = v4;
				}
			}

			if (array[0] == array[playerIndexWithHighest])
			{
				result[0] = players[0];
			}
			if (array[1] == array[playerIndexWithHighest])
			{
				result[1] = players[1];
			}
			if (array[2] == array[playerIndexWithHighest])
			{
				result[2] = players[2];
			}
			if (array[3] == array[playerIndexWithHighest])
			{
				result[3] = players[3];
			}

			return result;
		}
		/// <summary>
		/// Mirror of PlayersWithMost that finds the minimum instead. For example, damage taken
		/// {30,10,10,40} gives least 10 and returns slots 1 and 2. With no player present, least
		/// stays int.MaxValue.
		/// </summary>
		private static EnumerablePlayers PlayerWithLeast(int[] array, EnumerablePlayers players, out int least)
		{
			var result = new EnumerablePlayers();
			byte playerIndexWithLeast = 0;
			least = int.MaxValue;
			if (players.p1 != null)
			{
				var v1 = array[0];
				if (v1 < least)
				{
					playerIndexWithLeast = 0;
					least = v1;
				}
			}
			if (players.p2 != null)
			{
				var v2 = array[1];
				if (v2 < least)
				{
					playerIndexWithLeast = 1;
					least = v2;
				}
			}
			if (players.p3 != null)
			{
				var v3 = array[2];
				if (v3 < least)
				{
					playerIndexWithLeast = 2;
					least = v3;
				}
			}
			if (players.p4 != null)
			{
				var v4 = array[3];
				if (v4 < least)
				{
					playerIndexWithLeast = 3;
					least = v4;
				}
			}

			if (array[0] == array[playerIndexWithLeast])
			{
				result[0] = players[0];
			}
			if (array[1] == array[playerIndexWithLeast])
			{
				result[1] = players[1];
			}
			if (array[2] == array[playerIndexWithLeast])
			{
				result[2] = players[2];
			}
			if (array[3] == array[playerIndexWithLeast])
			{
				result[3] = players[3];
			}

			return result;
		}
		#endregion

		#region Team state helpers

		/// <summary>
		/// Counts the first playerCount slots assigned to teamIndex. Slot state is not consulted,
		/// so closed slots within that range are counted too.
		/// </summary>
		public byte PlayerCount(int teamIndex, int playerCount)
		{
			byte result = 0;

			for (int i = 0; i < playerCount; i++)
			{
				if (teamIndices[i] == teamIndex)
				{
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// Counts the non-closed slots on each team, finds the smallest non-zero count, and returns
		/// the first team whose count is at or below it. Empty teams have count 0, which is always
		/// at or below that minimum, so they are chosen before any populated team. For example,
		/// counts {2,0,1,0} give min 1 and return Arena2. If every team is empty, min stays 255 and
		/// Arena1 is returned.
		/// </summary>
		public Team GetTeamWithLeastNumberOfMembers()
		{
			byte arena1 = 0;
			byte arena2 = 0;
			byte arena3 = 0;
			byte arena4 = 0;

			for (int i = 0; i < teamIndices.Length; i++)
			{
				byte state = slotStates[i];
				if (state != 0 /* ArenaSlotState.Closed */)
				{
					byte index = teamIndices[i];
					switch(index)
					{
						case 0:
							arena1++;
							break;
						case 1:
							arena2++;
							break;
						case 2:
							arena3++;
							break;
						case 3:
							arena4++;
							break;
					}
				}
			}

			byte min = 255;
			if (arena1 > 0 && arena1 < min)
			{
				min = arena1;
			}
			if (arena2 > 0 && arena2 < min)
			{
				min = arena2;
			}
			if (arena3 > 0 && arena3 < min)
			{
				min = arena3;
			}
			if (arena4 > 0 && arena4 < min)
			{
				min = arena4;
			}

			if (arena1 <= min)
			{
				return Team.Arena1;
			}
			if (arena2 <= min)
			{
				return Team.Arena2;
			}
			if (arena3 <= min)
			{
				return Team.Arena3;
			}
			if (arena4 <= min)
			{
				return Team.Arena4;
			}

			return Team.Arena1;
		}

		/// <summary>
		/// Number of teams with at least one non-closed slot. Team numbers outside 0 to 3 are
		/// ignored.
		/// </summary>
		public byte GetTeamCount()
		{
			byte arena1 = 0;
			byte arena2 = 0;
			byte arena3 = 0;
			byte arena4 = 0;

			for (int i = 0; i < teamIndices.Length; i++)
			{
				byte state = slotStates[i];
				if (state != 0 /* ArenaSlotState.Closed */)
				{
					byte index = teamIndices[i];
					switch (index)
					{
						case 0:
							arena1++;
							break;
						case 1:
							arena2++;
							break;
						case 2:
							arena3++;
							break;
						case 3:
							arena4++;
							break;
					}
				}
			}

			byte result = 0;
			if (arena1 > 0)
			{
				result++;
			}
			if (arena2 > 0)
			{
				result++;
			}
			if (arena3 > 0)
			{
				result++;
			}
			if (arena4 > 0)
			{
				result++;
			}
			return result;
		}
		#endregion

		/// <summary>
		/// True as soon as any team's win count reaches requiredTeamWins. With the NewMatch default
		/// of 1, a single fight win ends the match.
		/// </summary>
		public bool ShouldTransitionToMatchSummary
		{
			get
			{
				for (int i = 0; i < teamWins.Length; i++)
				{
					byte vs = teamWins[i];
					if (vs >= requiredTeamWins)
					{
						return true;
					}
				}
				return false;
			}
		}

		#region Other functions

		/// <summary>
		/// Builds a four-slot match in Manual mode. Every slot starts as Closed on team 0 with no
		/// wins, and the match has no time limit.
		/// </summary>
		public static ArenaState NewMatch()
		{
			var state = new ArenaState();
			state.teamIndices = new byte[4];
			state.slotStates = new byte[4];
			state.teamWins = new byte[4];
			state.mode = ArenaMode.Manual;
			state.requiredTeamWins = 1;
			state.timeRemaining = null; // Will go until K.O. / Elimination.
			state.difficulty = Difficulty.ArenaNormal;
			return state;
		}

		/// <summary>
		/// Scans forward from the current level, or from startAt, for the next level marked as an
		/// arena. If the end of the list is reached, startAt becomes -1 so the next pass scans from
		/// index 0. Each extra position recurses from the level just found. For example, with
		/// arenas at indices 2 and 5, a current level of 5 and positions of 2, the first step wraps
		/// to 2 and the second step returns 5.
		/// </summary>
		public static Levels.Level NextArena(IReadOnlyContext updateContext, int startAt = -1, int positions = 1)
		{
			var levels = updateContext.Definitions.levelsList;
			if (startAt == -1)
			{
				startAt = levels.IndexOf(updateContext.GameState.currentLevel); //plus 1
			}

			Level nextArena;
			int usedIndex;
			do
			{
				nextArena = null;
				usedIndex = startAt + 1;
				for (int i = usedIndex; i < levels.Count; i++)
				{
					var level = levels[i];
					if (level.IsDefinedAsAnArena)
					{
						nextArena = level;
						usedIndex = i;
						break;
					}
				}
				if (nextArena != null)
				{
					break;
				}
				startAt = -1;
			} while (true);

			positions--;
			if (positions != 0)
			{
				return NextArena(updateContext, usedIndex, positions);
			}

			return nextArena;
		}

		/// <summary>
		/// Backward counterpart of NextArena. When a scan passes index 0, startAt becomes
		/// levels.Count so the next pass starts at the last level. It returns the behaviourName of
		/// the arena found rather than the Level itself.
		/// </summary>
		public static string PreviousArena(IReadOnlyContext updateContext, int startAt = -1, int positions = 1)
		{
			var levels = updateContext.Definitions.levelsList;
			if (startAt == -1)
			{
				startAt = levels.IndexOf(updateContext.GameState.currentLevel); //minus 1
			}

			Level previousArena;
			int usedIndex;
			do
			{
				previousArena = null;
				usedIndex = startAt - 1;
				// The scan runs down to index 0.
				for (int i = usedIndex; i >= 0; i--)
				{
					var level = levels[i];
					if (level.IsDefinedAsAnArena)
					{
						previousArena = level;
						usedIndex = i;
						break;
					}
				}
				if (previousArena != null)
				{
					break;
				}
				startAt = levels.Count;
			} while (true);

			positions--;
			if (positions != 0)
			{
				return PreviousArena(updateContext, usedIndex, positions);
			}

			return previousArena.behaviourName;
		}

		public Character GetCpuPlayer(IXNOLIXGameState gameState, int i)
		{
			// The slot state is read from the arena state of the game's current level behaviour,
			// not from this instance. The method then returns the first ambulator whose
			// cpuPlayerIndex matches the slot, or null if the slot is not AI or no such actor
			// exists.
			if (gameState.currentLevelBehaviour.arenaState.slotStates[i] == (byte)ArenaSlotState.AI)
			{
				foreach (var actor in gameState.actors)
				{
					Ambulator ambulator = actor as Ambulator;
					if (ambulator != null)
					{
						if (ambulator.cpuPlayerIndex == i)
						{
							return (Character)ambulator;
						}
					}
				}
			}
			return null;
		}

		public int GetCpuPlayersCount()
		{
			int cpu = 0;
			foreach (byte state in slotStates)
			{
				if (state == (byte)ArenaSlotState.AI)
				{
					cpu++;
				}
			}
			return cpu;
		}

		/// <summary>
		/// Adds the count returned by GetAllPlayers(true) to the number of AI slots in this state.
		/// </summary>
		public int GetTotalPlayersCount(UpdateContext updateContext)
		{
			return updateContext.GameState.GetAllPlayers(true).Count + GetCpuPlayersCount();
		}
		#endregion
	}
}
