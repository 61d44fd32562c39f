/*
 * Answers whether one team will target or damage another, using two fixed 12-by-12 directed bit
 * matrices indexed by the teams' byte values and built once in the static constructor. Lookups are
 * one-way: an edge from A to B says nothing about B to A. Further helpers classify teams as
 * hostile, arena, or one-attacker-at-a-time.
 */
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
	public static class TeamHelpers
	{
		static uint[] targetBits;
		static uint[] damageBits;

		static TeamHelpers()
		{
			// Teams 8 to 11 target each other and teams 6 and 7. Team 7 targets 8 to 11 back, but
			// team 6 has no outgoing edge.
			targetBits = EdgeBits.Create(12);
			EdgeBits.SetEdge(targetBits, 12, 1, 2);					// Evil targets good
			EdgeBits.SetEdge(targetBits, 12, 2, 1);					// Good targets evil
			EdgeBits.SetEdge(targetBits, 12, 8, 9);					// Arenas target each other...
			EdgeBits.SetEdge(targetBits, 12, 8, 10);
			EdgeBits.SetEdge(targetBits, 12, 8, 11);
			EdgeBits.SetEdge(targetBits, 12, 8, 7);
			EdgeBits.SetEdge(targetBits, 12, 8, 6);
			EdgeBits.SetEdge(targetBits, 12, 9, 8);
			EdgeBits.SetEdge(targetBits, 12, 9, 10);
			EdgeBits.SetEdge(targetBits, 12, 9, 11);
			EdgeBits.SetEdge(targetBits, 12, 9, 7);
			EdgeBits.SetEdge(targetBits, 12, 9, 6);
			EdgeBits.SetEdge(targetBits, 12, 10, 8);
			EdgeBits.SetEdge(targetBits, 12, 10, 9);
			EdgeBits.SetEdge(targetBits, 12, 10, 11);
			EdgeBits.SetEdge(targetBits, 12, 10, 7);
			EdgeBits.SetEdge(targetBits, 12, 10, 6);
			EdgeBits.SetEdge(targetBits, 12, 11, 8);
			EdgeBits.SetEdge(targetBits, 12, 11, 9);
			EdgeBits.SetEdge(targetBits, 12, 11, 10);
			EdgeBits.SetEdge(targetBits, 12, 11, 7);
			EdgeBits.SetEdge(targetBits, 12, 11, 6);
			EdgeBits.SetEdge(targetBits, 12, 7, 8);
			EdgeBits.SetEdge(targetBits, 12, 7, 9);
			EdgeBits.SetEdge(targetBits, 12, 7, 10);
			EdgeBits.SetEdge(targetBits, 12, 7, 11);
			
			damageBits = EdgeBits.Create(12);
			// Damage reaches further than targeting. Evil can also hit EvilButLazy, Hazard and
			// NPC, and EvilButLazy hits Evil back, while Hazard and NPC damage nothing through
			// this table.
			EdgeBits.SetEdge(damageBits, 12, 1, 2);					// Evil, Good
			EdgeBits.SetEdge(damageBits, 12, 1, 3);					// Evil, EvilButLazy
			EdgeBits.SetEdge(damageBits, 12, 1, 4);					// Evil, Hazard
			EdgeBits.SetEdge(damageBits, 12, 1, 6);					// Evil, NPC
			EdgeBits.SetEdge(damageBits, 12, 2, 1);					// Good, Evil
			EdgeBits.SetEdge(damageBits, 12, 3, 1);					// EvilButLazy, Evil
			EdgeBits.SetEdge(damageBits, 12, 8, 9);					// Arenas target each other...
			EdgeBits.SetEdge(damageBits, 12, 8, 10);
			EdgeBits.SetEdge(damageBits, 12, 8, 11);
			EdgeBits.SetEdge(damageBits, 12, 8, 7);
			EdgeBits.SetEdge(damageBits, 12, 8, 6);
			EdgeBits.SetEdge(damageBits, 12, 9, 8);
			EdgeBits.SetEdge(damageBits, 12, 9, 10);
			EdgeBits.SetEdge(damageBits, 12, 9, 11);
			EdgeBits.SetEdge(damageBits, 12, 9, 7);
			EdgeBits.SetEdge(damageBits, 12, 9, 6);
			EdgeBits.SetEdge(damageBits, 12, 10, 8);
			EdgeBits.SetEdge(damageBits, 12, 10, 9);
			EdgeBits.SetEdge(damageBits, 12, 10, 11);
			EdgeBits.SetEdge(damageBits, 12, 10, 7);
			EdgeBits.SetEdge(damageBits, 12, 10, 6);
			EdgeBits.SetEdge(damageBits, 12, 11, 8);
			EdgeBits.SetEdge(damageBits, 12, 11, 9);
			EdgeBits.SetEdge(damageBits, 12, 11, 10);
			EdgeBits.SetEdge(damageBits, 12, 11, 7);
			EdgeBits.SetEdge(damageBits, 12, 11, 6);
			EdgeBits.SetEdge(damageBits, 12, 7, 8);
			EdgeBits.SetEdge(damageBits, 12, 7, 9);
			EdgeBits.SetEdge(damageBits, 12, 7, 10);
			EdgeBits.SetEdge(damageBits, 12, 7, 11);
		}
		
		public static bool WillTarget(this Team from, Team to)
		{
			return EdgeBits.GetEdgeBit(targetBits, 12, (byte)from, (byte)to) != 0;
		}

		public static bool WillDamage(this Team from, Team to)
		{
			// The edge is read as (from, to): Evil to Hazard is set, while Hazard to Evil is not.
			return EdgeBits.GetEdgeBit(damageBits, 12, (byte)from, (byte)to) != 0;
		}
		
		public static bool WillDamageExtended(this Team from, Team to, bool friendlyFire)
		{
			// A None attacker hits anything, and Good hits Good only with friendly fire on. Every
			// other pair falls back to the damage table.
			if(from == Team.None)	// No team is always damaging
				return true;
			
			if (friendlyFire && from == Team.Good && to == Team.Good)
				return true;

			return from.WillDamage(to);
		}

		public static bool IsOnePrimaryAttackerAtATime(this Team team)
		{
			return team == Team.Evil || team == Team.Good;
		}

		public static bool IsArena(this Team team)
		{
			return team >= Team.Arena1 && team <= Team.Arena4;
		}

		public static int ArenaIndex(this Team team)
		{
			if(!team.IsArena()) return -1;

			// The result is the offset from Arena1, so Arena1 gives 0; non-arena teams get -1
			// above.
			return (byte)team - (byte)Team.Arena1;
		}
		
		public static bool IsHostile(this Team team)
		{
			return team == Team.Evil || team == Team.EvilButLazy || team == Team.Hazard;
		}
	}
}
