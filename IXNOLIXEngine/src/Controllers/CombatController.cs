/*
 * Runs the combat AI for characters controlled by a CombatController. The static UpdateGlobalAI
 * pass runs once per update over all actors and uses a shared TargetAssignmentWorkingData scratch
 * area. It checks the current targets, records which enemies the players are engaging, and
 * enforces primary and secondary attacker slots. It also moves idle AIs to wait positions near
 * opponents, then scores candidate characters and weapons and hands them out in ascending score
 * order. Per-instance code rolls personality-driven flags, makes weighted random picks of attack
 * and dodge moves from a MoveTable, chooses back-off pseudo moves, tracks dodge states and starts
 * fleeing toward a teleporter.
 */
using System;
using System.Collections.Generic;
using Common;
using Pixel3D;
using IXNOLIX.Engine.Story;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;
using static IXNOLIX.Engine.Actors.Ambulator;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Bosses;
using static IXNOLIX.Engine.Actors.PhysicsActor;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Controllers
{
	public partial class CombatController : IController, IHasNavigator, ICanRespawn, IMoveController
	{
		#region Stuff

		/// <summary>
		/// Computed once at type load from the pathfinding default X speed and 210, times four plus
		/// 30. It is the navigation-distance threshold for a wait spot that is too far from its
		/// opponent, and for deciding whether an AI keeps a nearby target or competes for a new
		/// one.
		/// </summary>
		static int TooFarNavDistance = Pathfinding.DefaultSpeedX.InverseMultiplyTruncate(210) * 4 + 30;

		/// <summary>
		/// Half-open box relative to a character: X in [-190, 190) and Z in [-80, 80).
		/// IsWaitPositionValid uses it to find an opponent, and IsValidTarget uses it for the
		/// player range rule.
		/// </summary>
		public const int TooFarStartX = -190;
		public const int TooFarEndX = 190;
		public const int TooFarStartZ = -80;
		public const int TooFarEndZ = 80;

		/// <summary>
		/// Half-open box relative to a character that is asymmetric in Z: [-37, 27). It lies
		/// entirely inside the TooFar box, so any point outside TooFar is also outside TooClose.
		/// </summary>
		public const int TooCloseStartX = -70;
		public const int TooCloseEndX = 70;
		public const int TooCloseStartZ = -37;
		public const int TooCloseEndZ = 27;

		#endregion

		#region Nested Structures

		/// <summary>
		/// One bit per dodge kind; the eight values fill the byte exactly. availableDodgeClasses
		/// holds a combination of these bits.
		/// </summary>
		[Flags]
		enum DodgeClass : byte
		{
			Walk = 1 << 0,
			Run = 1 << 1,
			JumpInPlace = 1 << 2,
			JumpWalk = 1 << 3,
			JumpRun = 1 << 4,
			Block = 1 << 5,
			DoMove = 1 << 6,
			Flail = 1 << 7,
		}

		/// <summary>
		/// Per-update scratch for UpdateGlobalAI: maps from a target to its primary or secondary
		/// attacker, player engagement records, and a growable pair of parallel arrays holding
		/// candidate assignments and their scores.
		/// </summary>
		public struct TargetAssignmentWorkingData
		{
			const int defaultCapacity = 16;

			public struct TargetAssignment
			{
				public Character from;
				public Actor to;
			}

			public Dictionary<Actor, Character> primaryTargetedBy;
			public Dictionary<Actor, Character> secondaryTargetedBy;
			public Dictionary<Character, Character> playerGuessTarget;
			public List<KeyValuePair<Character, Character>> playerPrimaryTarget;

			public int count;
			public int[] scores;
			public TargetAssignment[] assignments;

			/// <summary>
			/// Appends to the parallel arrays. When full, both arrays double together (16, 32, 64
			/// and so on), so scores[i] always describes assignments[i].
			/// </summary>
			public void AddTargetAssignment(int score, Character from, Actor to)
			{
				#region resize if needed

				if (scores.Length == count)
				{
					int capacity = scores.Length * 2;
					Array.Resize(ref scores, capacity);
					Array.Resize(ref assignments, capacity);
				}

				#endregion

				scores[count] = score;
				assignments[count] = new TargetAssignment { from = from, to = to };
				count++;
			}

			static void Swap<T>(ref T a, ref T b)
			{
				var temp = b;
				b = a;
				a = temp;
			}
			/// <summary>
			/// Sorts ascending, so the lowest score, which is the best candidate, is assigned
			/// first. The comparison is strict, so equal scores keep the order they were added in.
			/// Example: scores 5, 3, 5 become 3, 5, 5, and the first 5 stays ahead of the second.
			/// </summary>
			public void SortTargetAssignments()
			{
				// using insertion sort because number of assignments to process is small
				for (int i = 1; i < count; i++)
				{
					for (int j = i; j > 0 && scores[j - 1] > scores[j]; j--)
					{
						Swap(ref scores[j], ref scores[j - 1]);
						Swap(ref assignments[j], ref assignments[j - 1]);
					}
				}
			}

			/// <summary>
			/// A null scores array marks the first use, which allocates everything. Later calls
			/// clear the collections so they can be reused. The dictionaries compare keys by
			/// reference, so two distinct actors never share an entry.
			/// </summary>
			public void Reset()
			{
				count = 0;

				if (scores != null)
				{
					// clear out any value types
					primaryTargetedBy.Clear();
					secondaryTargetedBy.Clear();
					playerGuessTarget.Clear();

					this.playerPrimaryTarget.Clear();
				}
				else
				{
					scores = new int[defaultCapacity];
					assignments = new TargetAssignment[defaultCapacity];
					primaryTargetedBy = new Dictionary<Actor, Character>(ReferenceEqualityComparer<Actor>.Instance);
					secondaryTargetedBy = new Dictionary<Actor, Character>(ReferenceEqualityComparer<Actor>.Instance);
					playerGuessTarget = new Dictionary<Character, Character>(ReferenceEqualityComparer<Character>.Instance);
					playerPrimaryTarget = new List<KeyValuePair<Character, Character>>();
				}
			}
		}

		#endregion

		/// <summary>
		/// Pseudo-move sentinels occupy the top of the byte range, just above real move indices.
		/// MaximumMoveCount (250) has the same value as SideSwapRightPseudoMove (0xFA).
		/// </summary>
		public const byte NoMoveSelected = 0xFF;
		public const byte AvoidPseudoMove = 0xFE;
		public const byte RunBackPseudoMove = 0xFD;
		public const byte TurtleBlockPseudoMove = 0xFC;
		public const byte SideSwapLeftPseudoMove = 0xFB;
		public const byte SideSwapRightPseudoMove = 0xFA;
		public const int MaximumMoveCount = 250;
		/// <summary>
		/// All bits set, so by default every move with an unlock index from 0 to 31 passes
		/// IsMoveUnlocked.
		/// </summary>
		private uint _unlockFlags = uint.MaxValue;

		public uint UnlockFlags
		{
			get
			{
				return this._unlockFlags;
			}
			set
			{
				this._unlockFlags = value;
			}
		}

		/// <summary>
		/// Adds two tag-specific gates before the bit test. A DownedEscape move needs
		/// CanEvasiveRoll. A DoubleJump move is refused when the owner cannot double jump and
		/// energyDrinkStartedAt is not -1. That check casts the owner's controller to
		/// PlayerController, which throws if the controller is a different type.
		/// </summary>
		public bool IsMoveUnlocked(MoveInfo move, Character owner)
		{
			if (move.drawTag.Equals(new TagSet(Symbols.DownedEscape)) &&
				!owner.CanEvasiveRoll)
				return false;

			if (move.drawTag.Equals(new TagSet(Symbols.DoubleJump)) &&
			!owner.CanDoubleJump && ((PlayerController)owner.controller).energyDrinkStartedAt != -1)
				return false;

			return IsMoveUnlocked(move.unlockIndex);
		}

		/// <summary>
		/// An index of -1 means the move needs no unlock. Otherwise the index selects one bit; C#
		/// masks an int shift count to five bits, so index 32 would test bit 0.
		/// </summary>
		public bool IsMoveUnlocked(int moveIndex)
		{
			return moveIndex == -1 || ((UnlockFlags) & (1 << moveIndex)) != 0;
		}

		// navigator stuff
		private Navigator navigator = new Navigator();
		public Navigator GetNavigator()
		{
			return this.navigator;
		}

		// respawn stuff
		public Position LastSafeRespawnPosition { get; set; }
		/// <summary>
		/// Picks a personality from the collection keyed by the owner's move table name, then rolls
		/// the per-AI flags from it. The constructor calls this, so personality is set before any
		/// other member runs.
		/// </summary>
		public void SetRandomPersonality(UpdateContext updateContext, Character owner)
		{
			var collection = owner.GetMoveTable();
			this.personality = updateContext.GameState.allPersonalities
				.GetPersonalityCollection(collection.ownerName).GetPersonality(updateContext);
			this.InitFromPersonality(updateContext, owner);
		}

		/// <summary>
		/// Each flag is rolled once from personality chances. HardMode forces
		/// willBeSecondaryAttacker on. The reaction offset is clamped to the sbyte range before the
		/// cast so it cannot wrap.
		/// </summary>
		public void InitFromPersonality(UpdateContext updateContext, Character owner)
		{
			this.InitializeFleeFlags(updateContext, owner);
			this.willPickupWeapons = updateContext.random.NextBool255(
				personality.WillPickupWeaponsChance);
			this.willBeSecondaryAttacker =
				updateContext.GameState.HardMode ||
				updateContext.random.NextBool255(personality.WillBeSecondaryAttackerChance);
			this.dangerOffset = (sbyte)updateContext.random.NextFailSafe(
			  personality.DodgeDelayReactionMin, personality.DodgeDelayReactionMax + 1)
			    .Clamp(sbyte.MinValue, sbyte.MaxValue);
		}
		/// <summary>
		/// A spot is valid only if at least one opponent is inside the TooFar box around it and no
		/// character that can damage the owner is inside the TooClose box. A character counts as a
		/// threat only when it is not holding another character. Opponents are players for the Good
		/// team and targetable characters for other teams. Example: an opponent 100 in X and 10 in
		/// Z from the spot makes it valid unless some threat is within 70 in X.
		/// </summary>
		static bool IsWaitPositionValid(
			UpdateContext updateContext, Position waitPosition, Character owner)
		{
			bool noopponents = true;
			foreach (Actor actor in updateContext.GameState.actors)
			{
				if (object.ReferenceEquals(actor, owner))
					continue;

				var character = actor as Character;
				if (character != null)
				{
					var xDifference = waitPosition.X - character.position.X;
					var zDifference = waitPosition.Z - character.position.Z;
					// Once one opponent has been found, later characters skip the opponent test
					// and only get the threat test.
					if (noopponents)
					{
						if (owner.team == Team.Good ? character.IsPlayer : TeamHelpers.WillTarget(owner.team, character.team))
						{
							if (xDifference >= TooFarStartX && xDifference < TooFarEndX &&
                                zDifference >= TooFarStartZ && zDifference < TooFarEndZ)
							{
								noopponents = false;
							}
							else continue;
						}
					}
					if (TeamHelpers.WillDamage(character.team, owner.team) && !(character.HeldActor is Character))
					{
						if (xDifference >= TooCloseStartX && xDifference < TooCloseEndX &&
                            zDifference >= TooCloseStartZ && zDifference < TooCloseEndZ)
						{
							return false;
						}
					}
				}
			}
			return !noopponents;
		}
		/// <summary>
		/// Searches, around each opponent, a rectangular ring clipped to the walkable area, trying
		/// five random candidates per opponent. Each candidate is scored by the owner's estimated
		/// navigation distance, with a 50 bonus for being on the opponent's Z layer, plus four
		/// times its personal-space rating. Candidates that are not navigable, are too far from the
		/// opponent, sit near another threat or get the rejecting rating are dropped. The lowest
		/// score wins. Returns null if no candidate survived.
		/// </summary>
		static Position? GetCombatWaitPosition(UpdateContext updateContext, Character owner)
		{
			var actors = updateContext.GameState.actors;
			var navigation = updateContext.GameState.currentLevel.navigation;

			{
				var sectorToOwner = navigation.sectorMap.GetOrDefault(owner.position.X, owner.position.Z, 0);
			}

			var bestPosition = owner.position;
			var bestNavDistance = int.MaxValue;

			// Despite the names, the outer ring edge comes from tooCloseBounds (340 by 140 around
			// the opponent) and the inner hole from tooFarBounds (180 by 84). The Bounds Y axis
			// holds world Z.
			var tooFarBounds = new Bounds(-90, 90, -47, 37);
			var tooCloseBounds = new Bounds(-170, 170, TooCloseStartX, TooCloseEndX);

			foreach (var actor in actors)
			{
				var opponent = actor as Character;
				if (opponent == null || Object.ReferenceEquals(opponent, owner))
					continue;

				if (owner.team == Team.Good)
				{
					// my guys can't go too close to each other OR to correct players
					// (but it's ok if they go too close to enemy AI).
					if (!opponent.IsPlayer)
						continue;
				}
				else
				{
					if (!IsValidTarget(updateContext, owner, opponent))
						continue;
				}

				var tooFarAreaBounds = tooCloseBounds + new Point(opponent.position.X, opponent.position.Z);
				var tooCloseAreaBounds = tooFarBounds + new Point(opponent.position.X, opponent.position.Z);
				// The outer area is clipped to the level's walkable bounds, and the hole is
				// clipped to the outer area. This keeps the hole inside the outer area, which
				// GenerateRandomWaitPosition needs.
				tooFarAreaBounds = Bounds.Intersection(tooFarAreaBounds, new Bounds(updateContext.GameState.currentLevel.Walkable.Bounds));
				if (tooFarAreaBounds.HasPositiveArea)
				{
					tooCloseAreaBounds = Bounds.Intersection(tooCloseAreaBounds, tooFarAreaBounds);
					if (tooCloseAreaBounds.HasPositiveArea)
					{
						// A positive difference guarantees the random index range passed to
						// GenerateRandomWaitPosition is not empty.
						if (tooFarAreaBounds.Area - tooCloseAreaBounds.Area > 0)
						{
							var sectorToOpponent = navigation.sectorMap.GetOrDefault(opponent.position.X, opponent.position.Z, 0);

							// try a few candidates
							for (int tries = 4; tries >= 0; tries--)
							{
								var relativePosition = GenerateRandomWaitPosition(updateContext, tooFarAreaBounds, tooCloseAreaBounds);
								var candidatePosition = new Position(relativePosition.X, 0, relativePosition.Y);

								int candidateSector = navigation.sectorMap.GetOrDefault(candidatePosition.X, candidatePosition.Z, 0);
								// Sector 0 is how sectorMap reports a position with no navigable
								// sector.
								if (candidateSector == 0)
									continue;

								int navDistance = navigation.GetEstimatedNavDistance(owner.position, candidatePosition);

								// prefer to wait on the same layer as opponent
								if (Math.Abs(candidatePosition.Z - opponent.position.Z) <= 8)
									navDistance -= 50;

								// navDistance is compared here before the mirroring and the
								// personal-space cost, so a candidate already worse than the best
								// is dropped cheaply.
								if (navDistance >= bestNavDistance)
									continue;

								// When the owner and the candidate are both past the same Z edge
								// of the hole, a random roll may flip the candidate to the other X
								// side of the opponent. The flip only happens when the owner is
								// inside the outer area and the mirrored point lands in a real
								// sector. navDistance keeps the value computed for the unmirrored
								// point.
								if ((owner.position.Z > tooCloseAreaBounds.endY && candidatePosition.Z > tooCloseAreaBounds.endY && updateContext.random.NextBool255(192)) ||
									(owner.position.Z < tooCloseAreaBounds.startY - 10 && candidatePosition.Z < tooCloseAreaBounds.startY - 10 && updateContext.random.NextBool255(96)))
								{
									if (tooFarAreaBounds.Contains(owner.position.X, owner.position.Z))
									{
										// mirror to avoid opponent
										var newX = opponent.position.X - (candidatePosition.X - opponent.position.X);
										var mirroredSector = navigation.sectorMap.GetOrDefault(newX, candidatePosition.Z, 0);
										if (mirroredSector != 0)
										{
											candidatePosition.X = newX;
											candidateSector = mirroredSector;
										}
									}
								}

								// don't allow the opponent to have a far navigation distance, but allow the AI to be far.
								if (tries != 0)
								{
									// a high distance is guaranteed if the sectors are not connected, otherwise the tries will work it out
									int estimatedTrueNavDistanceToOpponent = navigation.GetEstimatedNavDistance(candidatePosition, opponent.position);
									if (estimatedTrueNavDistanceToOpponent >= TooFarNavDistance)
										continue;
								}

								// don't place the AI too close to another character (that can damage us) anywhere in its zone
								bool tooCloseToOther = false;
								foreach (var other in actors)
								{
									var otherCharacter = other as Character;

									if (otherCharacter == null || Object.ReferenceEquals(otherCharacter, opponent) || Object.ReferenceEquals(otherCharacter, owner)) continue;

									if (!TeamHelpers.WillDamage(otherCharacter.team, owner.team))
										continue;

									// Every other character that can damage the owner, except this
									// opponent, gets the same 180 by 84 hole around it, and the
									// candidate must lie outside all of them.
									var otherProtectBounds = tooFarBounds + new Point(otherCharacter.position.X, otherCharacter.position.Z);
									if (otherProtectBounds.Contains(candidatePosition.X, candidatePosition.Z))
									{
										tooCloseToOther = true;
										break;
									}
								}
								if (tooCloseToOther)
									continue;

								var opponentDistanceFromCandidate = Math.Max(Math.Abs(candidatePosition.X - opponent.position.X), Math.Abs(candidatePosition.Z - opponent.position.Z));

								int personalSpaceRating = PersonalSpace.GetRating(owner, null, candidatePosition.X, candidatePosition.Z, 50, 0, actors);

								// int.MaxValue is the rating that rejects a position outright. Any
								// other rating is weighted by four below.
								if (personalSpaceRating == int.MaxValue)
								{
									// don't even consider this candidate
									continue;
								}

								navDistance += personalSpaceRating * 4;

								if (navDistance < bestNavDistance)
								{
									// Y is set to the sector's minimum height only for the
									// accepted best candidate.
									candidatePosition.Y = navigation.sectorMinHeight[candidateSector];
									bestPosition = candidatePosition;
									bestNavDistance = navDistance;
								}
							}
						}
					}
				}
			}

			if (bestNavDistance == int.MaxValue)
				return null;

			return bestPosition;
		}
		/// <summary>
		/// Picks a uniformly random integer point in the ring by splitting it into four disjoint
		/// rectangles: the full-width strip below the hole, the strip above it, and the left and
		/// right strips beside it. It then indexes through their areas in order. Example for an
		/// unclipped ring: the areas are 340*23=7820, 340*33=11220, 80*84=6720 and 6720, which sum
		/// to 47600-15120=32480.
		/// </summary>
		static Point GenerateRandomWaitPosition(UpdateContext updateContext, Bounds tooFarBounds, Bounds tooCloseBounds)
		{
			int available = tooFarBounds.Area - tooCloseBounds.Area;
			int index = updateContext.random.Next(available);

			var r1 = new Bounds(tooFarBounds.startX, tooFarBounds.endX, tooFarBounds.startY, tooCloseBounds.startY);
			var r2 = new Bounds(tooFarBounds.startX, tooFarBounds.endX, tooCloseBounds.endY, tooFarBounds.endY);
			var r3 = new Bounds(tooFarBounds.startX, tooCloseBounds.startX, tooCloseBounds.startY, tooCloseBounds.endY);
			var r4 = new Bounds(tooCloseBounds.endX, tooFarBounds.endX, tooCloseBounds.startY, tooCloseBounds.endY);

			int area1 = r1.Area;
			int area2 = r2.Area;
			int area3 = r3.Area;

			if (index < area1)
				return r1.PositionInBoundsByIndex(index);
			
			index -= area1;

			if (index < area2)
				return r2.PositionInBoundsByIndex(index);
			
			index -= area2;

			if (index < area3)
				return r3.PositionInBoundsByIndex(index);

			index -= area3;

			return r4.PositionInBoundsByIndex(index);
		}
		#region Public Fields

		public Personality personality;
		/// <summary>
		/// Holds a real move-table index or one of the pseudo-move sentinels; NoMoveSelected means
		/// nothing is queued.
		/// </summary>
		public byte moveSelectionIndex = NoMoveSelected;
		/// <summary>
		/// Set when a wait-position goal has been given to the navigator and cleared when no wait
		/// position can be found.
		/// </summary>
		public bool waitNearby;

		// AI decides which character this character is allowed to target.
		// Players can have more than 1 target.
		public bool CanHaveTarget => this.currentState != State.Flee;
		public Actor Target { get; private set; }
		public bool IsSecondaryAttacker { get; private set; }

		/// <summary>
		/// Also clears the secondary role and restarts targetFrameCounter. In UpdateGlobalAI a
		/// lower counter wins a contested primary or secondary slot.
		/// </summary>
		public void SetTarget(Actor target)
		{
			this.Target = target;
			this.IsSecondaryAttacker = false;
			this.targetFrameCounter = 0;
		}

		#endregion

		#region Private Fields

		// per-AI random target quasi-permanence things--the character will only be re-assigned when some time has passed (not the exact time---the frame counter is reset to 0 to encourage the AI to keep choosing the same target. This means that an AI that has a target and doesn't move (e.g. the player is using PlayerHoldControls) will more likely retain its target (resulting in more interesting behaviour), but also that a character that doesn't have a target (because its method of movement can't follow the player) will not jitter.
		bool willPickupWeapons;
		bool willBeSecondaryAttacker;
		/// <summary>
		/// Compared against 20 (the minimum hold before reassignment) and 480 (the wait-position
		/// refresh). The casts on its updates wrap at 65535.
		/// </summary>
		ushort targetFrameCounter;

		// per-AI random move decisions
		public byte moveSelectionTimeLeft;
		bool moveRunReady;
		bool jumpingToDoAMove;
		byte sharedRunJumpMoveCountdown;
		int moveExpectedStartX;
		public Aim moveAim;
		bool movePredictedWhileRunning;
		public bool moveBestEffort;

		// back off (used to retreat from an attacking player for a bit before choosing a move)
		byte moveDelayTimer;
		byte backOffCounter;
		/// <summary>
		/// Target X recorded when a back-off pseudo move is chosen.
		/// </summary>
		int backOffCenter;

		// dodging
		public State currentState;
		byte stateTimer;
		public byte dodgeTiredness;
		public byte dodgeReactionTimer;
		/// <summary>
		/// Signed per-AI reaction offset rolled from the personality's dodge delay range.
		/// </summary>
		public sbyte dangerOffset;
		DodgeClass availableDodgeClasses;
		/// <summary>
		/// TakeHitFrom clears this so the available dodge classes are decided again after a hit.
		/// </summary>
		bool hasDecidedAvailableDodgeClasses;

		// flee
		bool willFlee;
		bool willFleeWeapon;

		#endregion

		#region Ctor

		public CombatController(UpdateContext updateContext, Character owner)
		{
			SetRandomPersonality(updateContext, owner);
		}

		#endregion

		#region Target-Like A Nice Dumb Player

		/// <summary>
		/// Rules, in order. For the Good team while players exist, the target must be inside the
		/// TooFar box of some player. A character target must be targetable by team, visible to AI
		/// and pass the flashback level rule. A weapon is only valid when the seeker holds nothing,
		/// the weapon has been picked up before, is not breakable and is idle, and the seeker is
		/// not a Calvin or BatonCop. A MightyLifter is valid only for Calvin. Everything else is
		/// invalid.
		/// </summary>
		static bool IsValidTarget(UpdateContext updateContext, Character from, Actor to)
		{
			// players have a range requirement
			if (from.team == Team.Good && updateContext.players.Count > 0)
			{
				bool inRangeOfPlayer = false;
				foreach (var player in updateContext.players)
				{
					if (
                        to.position.X >= player.position.X + TooFarStartX &&
                        to.position.X < player.position.X + TooFarEndX &&
                        to.position.Z >= player.position.Z + TooFarStartZ &&
                        to.position.Z < player.position.Z + TooFarEndZ
                    )
					{
						inRangeOfPlayer = true;
						break;
					}
				}
				if (!inRangeOfPlayer)
					return false;
			}

			var asCharacter = to as Character;
			if (asCharacter != null)
			{
				if (!TeamHelpers.WillTarget(from.team, asCharacter.team))
				{
					return false;
				}
				if (asCharacter.IsInvisibleToAi)
					return false;

				// apply flashback rule
				{
					var flashbackLevel = updateContext.GameState.currentLevelBehaviour as FlashbackLevel;
					if (flashbackLevel != null && !FlashbackLevel.CustomAiTargetValidRule(
						updateContext, from, asCharacter, flashbackLevel.FlashbackAiEffectHeight))
					{
						return false;
					}
				}

				return true;
			}


			var weapon = to as Weapon;
			if (weapon != null)
			{
				if (from.HeldActor != null)
					return false;

				if (!weapon.wasPickedUp)
					return false;

				if (weapon is BreakableWeapon)
					return false;

				if (from is Calvin)
					return false;

				if (from is BatonCop)
					return false;

				return weapon.CurrentState is PhysicsActor.IdleState;
			}

			if (to is MightyLifter && from is Calvin)
			{
				return true;
			}


			return false;
		}

		/// <summary>
		/// The target must be a character. A personality flag allows either side; otherwise the
		/// secondary must be on the opposite X side of the target from the primary. Example:
		/// primary at 100, target at 150, secondary at 200 gives true and false, which differ, so
		/// it is allowed. Equal X counts as the right side because the comparison is strict.
		/// </summary>
		static bool CanBeSecondaryAttackerHelper(
			Character from, CombatController fromCC, Actor to, Character primary)
		{
			return to is Character && (
				fromCC.personality.SecondaryAttackerAnySide ||
				!(primary.position.X < to.position.X == from.position.X < to.position.X)
			);
		}
		#endregion

		/// <summary>
		/// Runs in stages: drop invalid targets and settle who is primary; record every enemy each
		/// player engages and guess which one the player is focused on; limit each target to one
		/// secondary; refresh wait positions every fourth frame; collect scored candidates; rebuild
		/// the slot maps and hand out targets in ascending score order.
		/// </summary>
		public static void UpdateGlobalAI(UpdateContext updateContext)
		{
			TargetAssignmentWorkingData workingData = updateContext.targetAssignmentWorkingData;
			workingData.Reset();

			var actors = updateContext.GameState.actors;
			var navigation = updateContext.GameState.currentLevel.navigation;

			// Disabling global AI clears every CombatController target and skips all other stages.
			if (updateContext.GameState.disableGlobalAi)
			{
				// nullify all targets
				foreach (var a in actors)
				{
					var c = a as Character;
					if (c != null)
					{
						var cc = c.controller as CombatController;
						if (cc != null)
							cc.SetTarget(null);
					}
				}

				// no more ai please
				return;
			}

			// check how many players are targeting each player
			foreach (var a in actors)
			{
				var c = a as Character;
				if (c != null)
				{
					var cc = c.controller as CombatController;
					if (cc != null && cc.Target != null)
					{
						// A target is dropped when the holder may not have one, is losing it, the
						// target is no longer valid, or the target has left the actor list.
						if (!cc.CanHaveTarget ||
							c.WhenAiWillLoseTarget ||
							!IsValidTarget(updateContext, c, cc.Target) ||
							!actors.Contains(cc.Target))
						{
							cc.SetTarget(null);
						}
						else if (!cc.IsSecondaryAttacker)
						{
							CombatController targetedCC = null;
							Character targeter;
							// The first claimer takes the primary slot, and a later claimer takes
							// it only with a lower frame counter. The inner assignment runs only
							// when a claimer exists, so targetedCC is non-null exactly when
							// targeter is. Demotion to secondary applies only to teams limited to
							// one primary attacker.
							if (!workingData.primaryTargetedBy.TryGetValue(cc.Target, out targeter) ||
								cc.targetFrameCounter < (targetedCC = (CombatController)targeter.controller).targetFrameCounter)
							{
								workingData.primaryTargetedBy[cc.Target] = c;

								// ooh a real primary, so the previous targeter is now a secondary attacker
								if (targeter != null && TeamHelpers.IsOnePrimaryAttackerAtATime(targeter.team))
								{
									targetedCC.IsSecondaryAttacker = true;
								}
							}
							else
							{
								// oops we're secondary for this player then
								if (TeamHelpers.IsOnePrimaryAttackerAtATime(c.team))
								{
									cc.IsSecondaryAttacker = true;
								}
							}
						}
					}
				}
			}

			// for each player, we have a primary target
			foreach (var player in updateContext.players)
			{
				// Lowest score wins; int.MaxValue means no guess for this player yet.
				var bestScore = int.MaxValue;

				Character bestOtherPlayer = null;

				foreach (var other in actors)
				{
					if (Object.ReferenceEquals(player, other)) continue;

					var otherCharacter = other as Character;
					if (otherCharacter == null)
						continue;

					var otherCC = otherCharacter.controller as CombatController;
					// True when this enemy's AI is already attacking this player.
					bool iAmTargeted = otherCC != null && Object.ReferenceEquals(otherCC.Target, player);

					// only attack
					if (!TeamHelpers.WillTarget(player.team, otherCharacter.team))
						continue;
					// if we're not attacking, only target if close to the player
					if (!otherCharacter.IsInAttackZRangeOf(player) && !iAmTargeted)
						continue;

					// only target close things:
					if (Math.Abs(otherCharacter.position.X - player.position.X) >= 260)
						continue;

					Character oldLeader;
					// The player takes the primary slot for every enemy it engages, demoting any
					// AI primary on that enemy to secondary.
					if (workingData.primaryTargetedBy.TryGetValue(otherCharacter, out oldLeader))
					{
						var ldrCC = oldLeader.controller as CombatController;
						if (ldrCC != null && TeamHelpers.IsOnePrimaryAttackerAtATime(oldLeader.team))
							ldrCC.IsSecondaryAttacker = true;
					}
					// it's ok to overwrite it because the players can share characters
					workingData.primaryTargetedBy[otherCharacter] = player;

					workingData.playerPrimaryTarget.Add(
                        new KeyValuePair<Character, Character>(player, otherCharacter));

					var pIsFacingUs = player.facingLeft ? otherCharacter.position.X < player.position.X : otherCharacter.position.X > player.position.X;

					if (iAmTargeted || pIsFacingUs)
					{
						// X distance plus three times Z distance, so depth separation weighs more.
						// An enemy already attacking gets 20 off if the player faces it and 20
						// added if not. Example: dx 60 and dz 10 give 90, or 70 when it attacks a
						// player who faces it.
						int score = Math.Abs(otherCharacter.position.X - player.position.X)
						  + Math.Abs(otherCharacter.position.Z - player.position.Z) * 3;
						if (iAmTargeted)
						{
							score += pIsFacingUs ? -20 : +20;
						}

						if (score < bestScore)
						{
							bestScore = score;
							bestOtherPlayer = otherCharacter;
						}
					}
				}

				if (bestOtherPlayer != null)
				{
					workingData.playerGuessTarget.Add(player, bestOtherPlayer);
				}
			}
			// remove overlaps or targeting ones that don't exist
			foreach (var a in actors)
			{
				var c = a as Character;
				if (c != null)
				{
					var cc = c.controller as CombatController;
					if (cc != null && cc.Target != null)
					{
						if (cc.IsSecondaryAttacker)
						{
							// check the primary of the target is moving in the right direction [no thieving]
							Character primary;
							// A secondary whose side no longer fits the current primary loses its
							// target. A secondary with no primary on its target keeps it.
							if (workingData.primaryTargetedBy.TryGetValue(cc.Target, out primary) &&
								!CanBeSecondaryAttackerHelper(c, cc, cc.Target, primary))
							{
								cc.SetTarget(null);
							}
							else
							{
								Character secondaryForTarget;
								// Only one secondary per target: the lower frame counter keeps the
								// slot and the other holder's target is cleared.
								if (!workingData.secondaryTargetedBy.TryGetValue(cc.Target, out secondaryForTarget) ||
									cc.targetFrameCounter < ((CombatController)secondaryForTarget.controller).targetFrameCounter)
								{
									workingData.secondaryTargetedBy[cc.Target] = c;
									if (secondaryForTarget != null)
									{
										((CombatController)secondaryForTarget.controller).SetTarget(null);
									}
								}
								else
								{
									// oops we're secondary for this player then (there's already someone here)
									((CombatController)c.controller).SetTarget(null);
								}
							}
						}
					}
				}
			}

			// Wait positions are recomputed only on frames where frameCounter mod 4 equals 1.
			if ((updateContext.GameState.frameCounter % 4) == 1)
			{
				// calculate waiting positions
				foreach (var a in actors)
				{
					var c = a as Character;
					if (c != null)
					{
						var cc = c.controller as CombatController;
						if (cc != null && cc.CanHaveTarget && !c.WhenAiWillLoseTarget && cc.Target == null)
						{
							// While waiting, an invalid spot adds 40 to the counter so a new spot
							// is sought sooner. The spot is the navigator goal, or the current
							// position when idle. Example: 450 becomes 490, which is at least 480,
							// so the block below picks a new spot in this same pass.
							if (cc.waitNearby && cc.targetFrameCounter < 480)
							{
								if (!IsWaitPositionValid(updateContext, cc.navigator.Idle ? c.position : cc.navigator.Goal, c))
								{
									cc.targetFrameCounter = (ushort)(cc.targetFrameCounter + 40);
									// speed up the target check: the waiting position is invalid
								}
							}

							if (!cc.waitNearby || cc.targetFrameCounter >= 480)
							{
								var waitPosition = GetCombatWaitPosition(updateContext, c);
								if (waitPosition.HasValue)
								{
									cc.navigator.SetGoal(updateContext, c, waitPosition.Value);
									cc.waitNearby = true;
									// The counter restarts at a random value from Next(300), so
									// waiting AIs do not all refresh their spots on the same
									// frame.
									cc.targetFrameCounter = (ushort)updateContext.random.Next(300);
								}
								else
								{
									// reset navigator so they don't all run towards each other.
									if (cc.waitNearby && c.OnGround)
									{
										cc.navigator.Reset(updateContext, c);
									}
									cc.waitNearby = false;
								}
							}
						}
					}
				}
			}
			foreach (var a in actors)
			{
				var c = a as Character;
				if (c != null)
				{
					var cc = c.controller as CombatController;
					if (cc != null)
					{
						bool canJump = c.CanJumpForNavigation;

						// we want to pick up a weapon if we don't have a target
						if (cc.Target != null)
						{
							// A target held for under 20 frames is kept without competing for a
							// new one.
							if (cc.targetFrameCounter < 20) 
                                continue;

							bool shouldWantAWeapon;
							var targetingPlayer = cc.Target as Character;
							Character workingDataTarget;
							// When the targeted player's guessed focus is another character, this
							// AI prefers to look for a weapon.
							if (targetingPlayer != null &&
								workingData.playerGuessTarget.TryGetValue(targetingPlayer, out workingDataTarget) &&
								!Object.ReferenceEquals(workingDataTarget, c))
							{
								// the target's attention is on someone else
								shouldWantAWeapon = true;
							}
							else
							{
								var playerFacingTowardsMe =
									cc.Target.facingLeft ? c.position.X < cc.Target.position.X :
									c.position.X > cc.Target.position.X;
								shouldWantAWeapon =
									cc.IsSecondaryAttacker ||
									!playerFacingTowardsMe ||
									c.CurrentState is Character.IWhenAiDeprioritiseTarget ||
									cc.navigator.ProbablyLost ||
									(!canJump && cc.Target.position.Y > c.position.Y + 6) ||
									(c.HeldActor == null && cc.personality.AlwaysWantsAWeapon);
							}

							// Without a reason to want a weapon, the AI keeps its target if a move
							// is queued or the target is within TooFarNavDistance. Otherwise it
							// falls through and competes for targets again.
							if (!shouldWantAWeapon)
							{
								if (cc.moveSelectionIndex != NoMoveSelected)
									continue;

								if (navigation.GetEstimatedNavDistance(c.position, cc.Target.position) < TooFarNavDistance)
									continue;
							}
						}
						else
						{
							// A targetless AI competes only while waiting nearby, not losing its
							// target, and either idle or within 120 navigation distance of its
							// goal.
							if (!cc.CanHaveTarget || c.WhenAiWillLoseTarget || !cc.waitNearby || (!cc.navigator.Idle && navigation.GetEstimatedNavDistance(c.position, cc.navigator.Goal) > 120))
								continue;
						}

						// weapon pickup score calculations
						int extraWeaponScore = 0;
						if (c.CurrentState is Character.IWhenAiDeprioritiseTarget)
						{
							extraWeaponScore += TooFarEndZ;
						}
						if (cc.navigator.ProbablyLost)
						{
							extraWeaponScore += 120;
						}
						if (cc.navigator.FailedToPathfind)
						{
							extraWeaponScore += 40;
						}
						if (!canJump)
						{
							extraWeaponScore += 40;
						}
						if (!canJump && cc.navigator.FailedToPathfind)
						{
							extraWeaponScore += 260;
						}

						if (c.HeldActor != null)
						{
							extraWeaponScore -= 140;
						}

						var fistCop = c as FistCop;
						if (fistCop != null)
						{
							if (fistCop.hasShield)
							{
								extraWeaponScore += 300;
							}
						}

						// && binds tighter than ||, so this covers any boss, and IAmLikeABoss
						// characters only outside arena teams.
						if (c.isABoss || c is IAmLikeABoss && !TeamHelpers.IsArena(c.team))
						{
							// bosses don't pick up stuff other than MightyLifters
							extraWeaponScore -= 700;
						}

						// look for targets that someone else isn't already going for
						foreach (var other in actors)
						{
							if (Object.ReferenceEquals(c, other))
								continue;

							bool otherIsWeaponTarget = other is Weapon;
							if (otherIsWeaponTarget && !cc.willPickupWeapons)
								continue;

							if (!IsValidTarget(updateContext, c, other))
								continue;

							// The navigation distance is capped at 240*240 and then doubled, which
							// makes it even. Subtracting 81 for the current target makes that
							// score odd, and every later addition is doubled. The low bit
							// therefore marks "was already my target" when the candidate is
							// assigned. Example: distance 100 gives 200, or 119 for the current
							// target.
							int score = navigation.GetEstimatedNavDistance(c.position, other.position);
							if (score > 240 * 240)
								score = 240 * 240;
							score = score << 1;

							if (Object.ReferenceEquals(cc.Target, other))
							{
								score -= 81;
							}
							else
							{
								// Candidates other than the current target are dropped beyond a
								// navigation distance of 14400. Outside arena teams, weapons
								// beyond WeaponPickupRange are also dropped; both sides of that
								// comparison are doubled.
								if (score > 120 * 240 || (!TeamHelpers.IsArena(c.team) && otherIsWeaponTarget && score > cc.personality.WeaponPickupRange << 1))
								{
									// don't assign someone too far
									continue;
								}
							}

							// cost to pick it up
							int extraWeaponScoreHere = 0;
							if (other is MightyLifter)
							{
								// A MightyLifter gets a large bonus that becomes -2400 once
								// doubled below.
								extraWeaponScoreHere -= 600 << 1;
							}
							if (!canJump)
							{
								// An AI that cannot jump pays for each unit the candidate sits
								// more than 6 above it.
								extraWeaponScoreHere += Math.Max(other.position.Y - c.position.Y - 6, 0);
							}

							if (c.HeldActor == null && cc.personality.AlwaysWantsAWeapon && other is Weapon)
							{
								extraWeaponScoreHere -= Math.Max(0, cc.personality.WeaponPickupRange - 200);
							}


							score = score + extraWeaponScore * 2;
							score = score + extraWeaponScoreHere * 2;


							workingData.AddTargetAssignment(score, c, other);
						}

						// Every AI that reached scoring loses its target here and gets it back, or
						// a new one, only through the sorted assignment below.
						cc.Target = null;
					}
				}
			}

			// look for overlaps/non existing current player targets
			workingData.primaryTargetedBy.Clear();
			workingData.secondaryTargetedBy.Clear();
			foreach (var a in actors)
			{
				var c = a as Character;
				if (c != null)
				{
					var cc = c.controller as CombatController;
					if (cc != null && cc.Target != null)
					{
						if (cc.IsSecondaryAttacker)
						{
							workingData.secondaryTargetedBy[cc.Target] = c;
						}
						else
						{
							workingData.primaryTargetedBy[cc.Target] = c;
						}
					}
				}
			}
			// Player engagements override AI primaries in the map, so an AI that picks a
			// player-engaged enemy counts as secondary.
			foreach (var kvp in workingData.playerPrimaryTarget)
			{
				// pretend the player is in actors
				workingData.primaryTargetedBy[kvp.Value] = kvp.Key;
			}

			// secondaries assign before we sort
			foreach (var s in workingData.secondaryTargetedBy.Values)
			{
				var cc = (CombatController)s.controller;
				if (cc.personality.SecondaryAttackerAnySide)
				{
					Character primary;
					if (workingData.primaryTargetedBy.TryGetValue(cc.Target, out primary))
					{
						if (primary.position.X < cc.Target.position.X && s.position.X < cc.Target.position.X)
						{
							cc.moveSelectionIndex = MaximumMoveCount;
							cc.moveSelectionTimeLeft = cc.personality.NoMoveExpireTime;
						}
						else if (primary.position.X > cc.Target.position.X && s.position.X > cc.Target.position.X)
						{
							cc.moveSelectionIndex = SideSwapLeftPseudoMove;
							cc.moveSelectionTimeLeft = cc.personality.NoMoveExpireTime;
						}
					}
				}
			}

			workingData.SortTargetAssignments();

			for (int i = 0; i < workingData.count; i++)
			{
				var owner = workingData.assignments[i].from;
				var target = workingData.assignments[i].to;
				var ownerAsTarget = target as Character;

				CombatController cc = (CombatController)owner.controller;

				// Skips AIs that already received a target earlier in this loop, including through
				// the pairing at the end of the loop, so each AI gets at most one assignment.
				if (cc.Target != null)
					continue;

				bool isSecondaryAttacker = false;

				if (TeamHelpers.IsOnePrimaryAttackerAtATime(owner.team))
				{
					Character targetedBy = null;
					// The candidate becomes a secondary when its target already has a primary;
					// ownerAsTarget is the target viewed as a character.
					isSecondaryAttacker = workingData.primaryTargetedBy.TryGetValue(target, out targetedBy);
					if (isSecondaryAttacker && ownerAsTarget != null)
					{
						// check target relative placement
						// (if there is no primary targeted, then it doesn't matter)
						if (!cc.IsSecondaryAttacker)
						{
							// An AI that is newly secondary and within 30 X of the target skips
							// this candidate. Its Target stays null, so its next candidate in
							// sorted order can still be taken.
							if (Math.Abs(owner.position.X - target.position.X) < 30)
							{
								continue; // reroll
							}
						}

						PlayerController playerTargetController = ownerAsTarget.controller as PlayerController;
						// Taking a secondary slot needs the willBeSecondaryAttacker roll, or a
						// target player standing still on difficulty above Novice (any difficulty
						// for a boss).
						if (!cc.willBeSecondaryAttacker &&
							!(
								playerTargetController != null && playerTargetController.standingStill &&
								(updateContext.GameState.Difficulty > Difficulty.Novice || owner.isABoss)
							)
						)
						{
							continue; // don't spawn live secondary attackers---they move to a new position relative to their target.
						}

						if (!CanBeSecondaryAttackerHelper(owner, cc, target, targetedBy))
							continue;

						if (workingData.secondaryTargetedBy.ContainsKey(target))
							continue;
					}
				}

				cc.Target = target;
				cc.IsSecondaryAttacker = isSecondaryAttacker;

				// An odd score means the candidate was the AI's previous target (see the parity
				// note above), and only then is the frame counter reset.
				if ((workingData.scores[i] & 1) != 0)
				{
					cc.targetFrameCounter = 0;
				}

				if (isSecondaryAttacker)
					workingData.secondaryTargetedBy[target] = owner;
				else
					workingData.primaryTargetedBy[target] = owner;

				// special max speed optimisation thing:
				if (!isSecondaryAttacker && ownerAsTarget != null)
				{
					var targetCC = ownerAsTarget.controller as CombatController;
					if (targetCC != null)
					{
						if (Object.ReferenceEquals(targetCC.Target, owner) ||
							(
							targetCC.Target == null &&
							targetCC.CanHaveTarget &&
							!ownerAsTarget.WhenAiWillLoseTarget &&
							IsValidTarget(updateContext, ownerAsTarget, owner)
							))
						{
							targetCC.Target = owner;
							targetCC.IsSecondaryAttacker = false;
							// we're colluding with the target so make the frame counters the same
							// (to not accidentally block this colluding!!)
							var newFrameCounter = Math.Min(targetCC.targetFrameCounter, cc.targetFrameCounter);
							targetCC.targetFrameCounter = newFrameCounter;
							cc.targetFrameCounter = newFrameCounter;

							workingData.primaryTargetedBy[owner] = ownerAsTarget;
						}
					}
				}
			}
		}

		#region Events and Move selection and dodging

		/// <summary>
		/// A valid attacker becomes the new target, restarting the frame counter. Fleeing is tried
		/// only for AIs that rolled willFlee and whose stamina is at or below the threshold.
		/// </summary>
		public void TakeHitFrom(Character hitSource, Character owner, UpdateContext updateContext)
		{
			if (hitSource != null)
			{
				if (CombatController.IsValidTarget(updateContext, hitSource, owner))
				{
					SetTarget(hitSource);
				}
			}

			this.hasDecidedAvailableDodgeClasses = false;

			if (this.willFlee && owner.stamina <= this.personality.FleeStaminaThreshold)
			{
				this.StartFlee(updateContext, owner, hitSource);
			}
		}



		/// <summary>
		/// Makes a weighted random pick of an attack move. The first pass filters each move, gives
		/// it a personality weight, scales it by running, air and predicted-position factors, and
		/// records it as normal, best-effort or combo. The second pass walks the cumulative
		/// weights. Normal moves are preferred, and best-effort moves are used only when no normal
		/// move is eligible. With immediateAndSkipAim set, prediction is skipped and current rather
		/// than potential move categories are used.
		/// </summary>
		static unsafe byte TrySelectMove(Character owner, MoveTable moveTable, Personality personality, Character target, UpdateContext updateContext, Range validAimRange, bool secondaryAttacker, out Aim outMoveAim, out bool selectingBestEffort, bool immediateAndSkipAim = false)
		{
			outMoveAim = default(Aim);
			selectingBestEffort = false;

			var initial = new MovePrediction.InitialConditions(owner, updateContext.physics, relative: true);
			initial.movementX = 1; // [assume moving forwards because we are NPC]

			var aimSetup = new AimSetup(initial.position, initial.groundY);

			// Clearing gives every skipped move a score of 0 and bestEffort false, so the
			// selection loop passes over them without consuming any of rand.
			Array.Clear(updateContext.moveOptions, 0, moveTable.count);
			Array.Clear(updateContext.moveAims, 0, moveTable.count);

			// might want to change if i make a move selection interval
			MoveFlags ownerMoveFlags = owner.GetCurrentMoveTypes(moveTable, !immediateAndSkipAim);
			MoveFlags relatedMoveFlags = immediateAndSkipAim ? owner.GetCurrentMoveCategories() : owner.AiGetPotentialMoveCategories();

			bool closeToTarget = target != null ? target.IsInAttackZRangeOf(owner) : false;
			int facingDistance = target != null ? Math.Abs(owner.position.X - target.position.X) : 0;

			bool haveAlts = moveTable.hasAltMoves;
			bool currentAlts = haveAlts ? owner.UseAltMoves() : false;

			// loop over moves (determine sum of valid weights)
			int totalWeight = 0, bestEffortTotalWeight = 0, totalWeight2 = 0;
			for (int moveIndex = 0; moveIndex < moveTable.count; moveIndex++)
			{
				MoveFlags flags = moveTable.flags[moveIndex];

				// standard/basic requirements
				if ((flags & MoveFlags.AiSkip) != 0) continue; // skip this move (because of file defined behaviour)
				if ((flags & ownerMoveFlags) == 0) continue; // don't have one of the correct move transition flags
				if ((flags & relatedMoveFlags) == 0) continue;
				if (haveAlts && (((flags & MoveFlags.AltMove) != 0) != currentAlts)) continue;

				// combo blocking behaviour
				if (moveTable.priorMoveIndex[moveIndex] != NoMoveSelected &&
                    (
					moveTable.priorMoveIndex[moveIndex] != owner.priorMoveIndex || personality.RestrictCombos
					)
				) continue;

				if ((flags & MoveFlags.HasUnlockIndex) != 0 && !owner.IsMoveUnlocked(moveTable.unlockIndex[moveIndex])) continue;

				if ((flags & MoveFlags.HasMoveCondition) != 0 && !moveTable.extraData[moveIndex].moveCondition(owner, moveTable.states[moveIndex], updateContext, !immediateAndSkipAim)) continue;

				if ((flags & MoveFlags.HasFromState) != 0 && !moveTable.extraData[moveIndex].fromState.IsAssignableFrom(owner.CurrentState.GetType())) continue;

				// target being in a downed state check
				if ((flags & MoveFlags.AllRequireDownedCharacter) != 0 != (target != null && target.CurrentState is Character.IAmDowned)) continue;

				bool moveBestEffort = false;

				// ok variable speed
				int effectiveWeight;
				// Moves missing from the personality's weight table weigh 100, and a weight of 0
				// excludes the move.
				if (!personality.moveWeights.TryGetValue(moveTable.GetMoveName(moveIndex), out effectiveWeight))
					effectiveWeight = 100;
				if (effectiveWeight == 0)
					continue;

				// Repeating the previous move drops its weight to 1 after two boring repeats or a
				// hit, and otherwise to a quarter rounded up (100 becomes 25, 5 becomes 2).
				if (owner.priorMoveIndex == moveIndex)
				{
					// historical boring move check or big move check
					if (owner.boringMoveCounter >= 2 || owner.lastMoveHit)
						effectiveWeight = 1;
					else
						effectiveWeight = (effectiveWeight + 3) / 4;
				}

				int positionScale = 256;
				if (!immediateAndSkipAim)
				{ 
					// non-move-specific prediction
					aimSetup.Reset();

					MovePrediction.GetPredictionForMove(
						owner, moveTable, moveIndex, ref initial, updateContext.Definitions, &aimSetup);

					if ((aimSetup.aim.flags & AimFlags.Set) != 0 && target != null)
					{
						// next condition: can't hit/cancel useful now 
						// (i.e. the aim's start time isn't inside our AI's useful window)
						// (valid range in XNA coordinates)
						if ((!target.OnGround || aimSetup.aim.groundHitStartY + Math.Min(0, (target.position.Y - owner.position.Y)) <= 32) &&
                            ((aimSetup.aim.groundHitStartX + aimSetup.aim.groundHitEndX) / 2) >= 0 || aimSetup.aim.groundHitEndX >= 18)
						{
                            // don't select moves that are specific to X position
                            if (!Range.Overlaps(new Range(aimSetup.aim.groundHitStartX, aimSetup.aim.groundHitEndX), validAimRange))
							{
								moveBestEffort = true;
							}

							var nextPredictedXRelative =
                                Math.Abs(owner.position.X - target.position.X);

							var predictedAroundTargetOffset =
                                Math.Abs(aimSetup.aim.GroundHitCenterX - nextPredictedXRelative);

							// The farther the predicted hit center lies from the current X gap to
							// the target, the lower the scale: over 90 gives 64, over 60 gives
							// 128, over 30 gives 192, and otherwise 256 (out of 256).
							if (predictedAroundTargetOffset > 90)
							{
								// discourage earlier or later than expected attack
								positionScale = 64;
							}
							else if (predictedAroundTargetOffset > 60)
							{
								// discourage earlier or later than expected attack
								positionScale = 128;
							}
							else if (predictedAroundTargetOffset > 30)
							{
								// discourage earlier or later than expected attack
								positionScale = 192;
							}
						}
					}
				}

				// running scaling
				int runningScale256 = 256;
				if ((flags & MoveFlags.Running) != 0)
				{
					if (!closeToTarget)
					{
						// running is a requirement

						// don't select morph if it would result in an attack than is too far away
						moveBestEffort = true;

						// discourage against doing running stuff too far away
						effectiveWeight = 1;
					}
					else
					{
						// Within the back-up distance, or when aim is skipped, the back-up scale
						// applies; otherwise the natural scale applies. A secondary attacker's
						// scale is quartered.
						if (immediateAndSkipAim || facingDistance + aimSetup.aim.GroundHitCenterX <= personality.RunningMoveBackUpDistance)
						{
							runningScale256 = personality.RunningMoveBackUpScale256;
						}
						else
						{
							runningScale256 = personality.RunningMoveNaturalScale256;
						}
						if (secondaryAttacker)
						{
							runningScale256 >>= 2;
						}
					}
				}


				// require landing on ground after move or not
				if (flags.RequiresAir())
				{
					// An air move with a set aim gets the ground scale and otherwise the air
					// scale, replacing any running scale chosen above.
					if ((aimSetup.aim.flags & AimFlags.Set) != 0)
					{
						// discourage landing moves in air
						runningScale256 = personality.JumpMoveScaleGround256;
						if (secondaryAttacker)
						{
							// extra discourage landing moves in secondary
							runningScale256 >>= 2;
						}
					}
					else
					{
						runningScale256 = personality.JumpMoveScaleAir256;
					}
				}

				// A zero scale excludes the move. Otherwise the weight is scaled twice out of 256
				// and floored at 1. Example: 100 with a running scale of 256 and a position scale
				// of 128 gives 50.
				if (runningScale256 != 0)
				{
					// add a weak influence at least from running scale

					effectiveWeight = (effectiveWeight * runningScale256) >> 8;

					effectiveWeight = (effectiveWeight * positionScale) >> 8;
					// min weight of 1 for near enough
					if (effectiveWeight == 0)
						effectiveWeight = 1;

					updateContext.moveAims[moveIndex] = aimSetup.aim;
					updateContext.moveOptions[moveIndex].score = effectiveWeight;
					updateContext.moveOptions[moveIndex].bestEffort = moveBestEffort;
					if (moveBestEffort)
					{
						bestEffortTotalWeight += effectiveWeight;
					}
					else
					{
						totalWeight += effectiveWeight;
						if (!(moveTable.priorMoveIndex[moveIndex] == NoMoveSelected))
						{
							totalWeight2 += effectiveWeight;
						}
					}
				}
			}

			bool selectCombo = false;

			if (totalWeight == 0)
			{
				if (bestEffortTotalWeight == 0)
				{
		            return NoMoveSelected;
				}
				else
				{
					// best effort selection
					selectingBestEffort = true;
					totalWeight = bestEffortTotalWeight;
				}
			}
			else
			{
				// is this a combo?
				bool v = owner.priorMoveIndex < moveTable.count && moveTable.priorMoveIndex[owner.priorMoveIndex] != NoMoveSelected;
				selectCombo = totalWeight2 > 0 && updateContext.random.NextBool255(v ? personality.ContinueComboChance : personality.StartComboChance);
			}

			// In combo mode the draw spans only the combo weights, and non-combo moves are skipped
			// in the walk below, so the cumulative ranges still line up.
			int rand = updateContext.random.Next(selectCombo ? totalWeight2 : totalWeight);

			// select in random range reduced by the total weight of non-combo moves
			for (int moveIndex = 0; moveIndex < moveTable.count; moveIndex++)
			{
				if (updateContext.moveOptions[moveIndex].bestEffort != selectingBestEffort)
					continue;

				if (selectCombo && moveTable.priorMoveIndex[moveIndex] == NoMoveSelected)
					continue;

				if (rand < updateContext.moveOptions[moveIndex].score)
				{
					outMoveAim = updateContext.moveAims[moveIndex];
					return (byte)moveIndex;
				}
				rand -= updateContext.moveOptions[moveIndex].score;
			}

			return NoMoveSelected;
		}
		/// <summary>
		/// Rechecks a stored move index against the owner's current state without weights, move
		/// conditions or the personality's combo restriction. target is dereferenced, so callers
		/// must pass a non-null one.
		/// </summary>
		static bool ValidateSelectedMove(Character owner, MoveTable moveTable, int i, Character target, UpdateContext updateContext)
		{
			MoveFlags flags = moveTable.flags[i];

			// standard/basic requirements
			if ((flags & owner.GetCurrentMoveTypes(moveTable, true)) == 0) return false;
			if ((flags & owner.AiGetPotentialMoveCategories()) == 0) return false;

			if (moveTable.hasAltMoves && (((flags & MoveFlags.AltMove) != 0) != owner.UseAltMoves())) return false;

			if (moveTable.priorMoveIndex[i] != NoMoveSelected && moveTable.priorMoveIndex[i] != owner.priorMoveIndex) 
                return false;

			if ((flags & MoveFlags.HasUnlockIndex) != 0 && !owner.IsMoveUnlocked(moveTable.unlockIndex[i])) 
                return false;

			if ((flags & MoveFlags.HasFromState) != 0 && !moveTable.extraData[i].fromState.IsAssignableFrom(owner.CurrentState.GetType())) return false;

			if ((flags & MoveFlags.AllRequireDownedCharacter) != 0 != target.CurrentState is Character.IAmDowned) return false;

			return true;
		}
		/// <summary>
		/// Picks a weighted random dodge from moves flagged AiDodge and not AiSkip, using current
		/// move categories. A teleport move qualifies if its state cannot be hit or if danger at
		/// the owner's X starts no earlier than the motion ends. Any other move must avoid the
		/// danger along its path to the predicted landing X. Repeats are not penalised here.
		/// </summary>
		static unsafe byte TrySelectDodgeMove(Character owner, MoveTable moveTable, Personality personality, UpdateContext updateContext, byte* dangerBuffer)
		{
			var initial = new MovePrediction.InitialConditions(owner, updateContext.physics, relative: true);

			var aimSetup = new AimSetup(initial.position, initial.groundY);

			Array.Clear(updateContext.moveOptions, 0, moveTable.count);
			Array.Clear(updateContext.moveAims, 0, moveTable.count);

			// might want to change if i make a move selection interval
			MoveFlags ownerMoveFlags = owner.GetCurrentMoveTypes(moveTable, false);
			MoveFlags relatedMoveFlags = owner.GetCurrentMoveCategories();

			bool haveAlts = moveTable.hasAltMoves;
			bool currentAlts = haveAlts ? owner.UseAltMoves() : false;

			// loop over moves (determine sum of valid weights)
			int totalWeight = 0;
			for (int moveIndex = 0; moveIndex < moveTable.count; moveIndex++)
			{
				MoveFlags flags = moveTable.flags[moveIndex];

				// standard/basic requirements
				if ((flags & (MoveFlags.AiSkip | MoveFlags.AiDodge)) != MoveFlags.AiDodge) continue; // skip this move (because of file defined behaviour)
				if ((flags & ownerMoveFlags) == 0) continue; // don't have one of the correct move transition flags
				if ((flags & relatedMoveFlags) == 0) continue;
				if (haveAlts && (((flags & MoveFlags.AltMove) != 0) != currentAlts)) continue;

				// combo blocking behaviour
				if (moveTable.priorMoveIndex[moveIndex] != NoMoveSelected &&
                (
					moveTable.priorMoveIndex[moveIndex] != owner.priorMoveIndex || personality.RestrictCombos
				)
				) continue;

				if ((flags & MoveFlags.HasUnlockIndex) != 0 && !owner.IsMoveUnlocked(moveTable.unlockIndex[moveIndex])) continue;

				if ((flags & MoveFlags.HasMoveCondition) != 0 && !moveTable.extraData[moveIndex].moveCondition(owner, moveTable.states[moveIndex], updateContext, true)) continue;

				if ((flags & MoveFlags.HasFromState) != 0 && !moveTable.extraData[moveIndex].fromState.IsAssignableFrom(owner.CurrentState.GetType())) continue;

				// ok variable speed
				int effectiveWeight;
				if (!personality.moveWeights.TryGetValue(moveTable.GetMoveName(moveIndex), out effectiveWeight))
					effectiveWeight = 100;
				if (effectiveWeight == 0)
					continue;

				{
					// non-move-specific prediction
					aimSetup.Reset();

					MovePrediction.GetPredictionForMove(
						owner, moveTable, moveIndex, ref initial, updateContext.Definitions, &aimSetup);

					if (moveTable.states[moveIndex] is IAiTeleportMove)
					{
						// teleport
						if (!(moveTable.states[moveIndex] is ICantBeHit) &&
							DangerBuffer.GetDangerStartTime(dangerBuffer, owner.position.X)
							   < aimSetup.motionEndTick)
							continue;
					}
					else
					{
						// dodge
						if (!DangerBuffer.WillAvoidDanger(
							dangerBuffer, owner.position.X,
							owner.position.X + (aimSetup.aim.lastPositionX * owner.DirectionX),
							aimSetup.motionEndTick, 2))
						{
							continue;
						}
					}
					updateContext.moveAims[moveIndex] = aimSetup.aim;
					updateContext.moveOptions[moveIndex].score = effectiveWeight;
					totalWeight += effectiveWeight;
				}
			}

			if (totalWeight == 0)
			{
		        return NoMoveSelected;
			}

			int rand = updateContext.random.Next(totalWeight);

			// select in random range reduced by the total weight of non-combo moves
			for (int moveIndex = 0; moveIndex < moveTable.count; moveIndex++)
			{
				if (rand < updateContext.moveOptions[moveIndex].score)
				{
					return (byte)moveIndex;
				}
				rand -= updateContext.moveOptions[moveIndex].score;
			}

			return NoMoveSelected;
		}
		#endregion

		#region Backing Off

		/// <summary>
		/// Chooses among skip, avoid, run back and turtle by cumulative personality weights, each
		/// with its own duration. Example: weights 10, 20, 30 and 40 with a draw of 25 pick avoid,
		/// because 10 &lt;= 25 &lt; 30.
		/// </summary>
		void SelectBackOffMove(XorShift random, Character targetCharacter)
		{
			var totalWeight = personality.BackOffSkipWeight + personality.BackOffAvoidWeight + personality.BackOffRunBackWeight + personality.BackOffTurtleWeight;
			var chosenWeight = random.Next(totalWeight);
			if (chosenWeight < personality.BackOffSkipWeight)
			{
				moveSelectionIndex = NoMoveSelected;
				moveSelectionTimeLeft = 0;
			}
			else if (chosenWeight < personality.BackOffSkipWeight + personality.BackOffAvoidWeight)
			{
				moveSelectionIndex = AvoidPseudoMove;
				moveSelectionTimeLeft = personality.BackOffAvoidTime;
			}
			else if (chosenWeight < personality.BackOffSkipWeight + personality.BackOffAvoidWeight + personality.BackOffRunBackWeight)
			{
				moveSelectionIndex = RunBackPseudoMove;
				moveSelectionTimeLeft = personality.BackOffRunBackTime;
			}
			else
			{
				moveSelectionIndex = TurtleBlockPseudoMove;
				moveSelectionTimeLeft = personality.BackOffTurtleTime;
			}

			backOffCenter = targetCharacter.position.X;
		}
		#endregion

		#region Dodging

		/// <summary>
		/// The declaration order matters: the pending and active jump dodges are two parallel runs
		/// of five, and the range checks below depend on it. IsDodging spans
		/// PendingDodgeJumpInPlace through DodgeFlail.
		/// </summary>
		public enum State : byte
		{
			None,

			PendingDodgeJumpInPlace,

			PendingDodgeJumpWalkLeft,
			PendingDodgeJumpWalkRight,
			PendingDodgeJumpRunLeft,
			PendingDodgeJumpRunRight,

			ActiveDodgeJumpInPlace,

			ActiveDodgeJumpWalkLeft,
			ActiveDodgeJumpWalkRight,
			ActiveDodgeJumpRunLeft,
			ActiveDodgeJumpRunRight,

			DodgeWalk,
			DodgeRun,

			DodgeBlockLeft,
			DodgeBlockRight,
			DodgeFlail,

			BlockHold,


			// outside player reactions (these are already nicely handled by PlayerController
			// most AI stuff doesn't need to do it)
			StandingOnSomeone,
			SomeoneStandingOnMe,

			DownedEscape,
			DownedWait,

			Flee,
		}

		State GetActiveDodgeForPendingDodge(State state)
		{
			// Maps by the same offset within each run: PendingDodgeJumpRunLeft (offset 3) becomes
			// ActiveDodgeJumpRunLeft.
			return State.ActiveDodgeJumpInPlace + (state - State.PendingDodgeJumpInPlace);
		}
		bool IsPendingDodgeState(State state)
		{
			return state >= State.PendingDodgeJumpInPlace &&
							  state <= State.PendingDodgeJumpRunRight;
		}

		bool IsActiveDodgeState(State state)
		{
			return state >= State.ActiveDodgeJumpInPlace &&
							  state <= State.ActiveDodgeJumpRunRight;
		}
		/// <summary>
		/// Covers the pending and active jump dodges plus walk, run, block and flail, but not
		/// BlockHold.
		/// </summary>
		public bool IsDodging
		{
			get { return currentState >= State.PendingDodgeJumpInPlace && currentState <= State.DodgeFlail; }
		}

		/// <summary>
		/// Active jump dodges, the standing-on states, the downed states and Flee cannot start a
		/// new dodge; every other state can.
		/// </summary>
		public bool CanDodgeState()
		{
			switch (currentState)
			{
				case State.None:

				case State.PendingDodgeJumpInPlace:
				case State.PendingDodgeJumpWalkLeft:
				case State.PendingDodgeJumpWalkRight:
				case State.PendingDodgeJumpRunLeft:
				case State.PendingDodgeJumpRunRight:

				case State.DodgeWalk:
				case State.DodgeRun:
				case State.DodgeBlockLeft:
				case State.DodgeBlockRight:
				case State.DodgeFlail:

				case State.BlockHold:
					return true;
			}
			return false;
		}
		public bool AllowTeleport => this.currentState == State.Flee;
		/// <summary>
		/// A character in a state that ignores outside input, is attacking or is downed cannot
		/// dodge.
		/// </summary>
		static bool CharacterCanDodge(Character owner)
		{
			if (owner.CurrentState is ICantRespondToOutsideInput)
				return false;
			if (owner.CurrentState is Character.IAmAttacking)
				return false; // attacks are risky enough that they need immediate interrupts
			if (owner.CurrentState is Character.IAmDowned)
				return false;
			return true;
		}

		/// <summary>
		/// Forces BlockHold with stateTimer set to 30.
		/// </summary>
		public void ExternalSetBlock()
		{
			stateTimer = 30;
			currentState = State.BlockHold;
		}
		struct SelectBestDodgeData
		{
			public State bestState;
			public int bestScore;
			public int timeUntilDodge;
			public int targetX;
		}
		/// <summary>
		/// The lowest score wins and ties keep the earlier candidate. The state already active gets
		/// 15 off to avoid flipping between options. Example: the current DodgeWalk scoring 40
		/// counts as 25 and beats DodgeRun at 30.
		/// </summary>
		void SelectBestDodgeHelper(
			ref SelectBestDodgeData data, int timeUntilDodge, int score, State dodgeState, int targetX)
		{
			if (currentState == dodgeState)
				score -= 15;
			if (score < data.bestScore)
			{
				data.bestScore = score;
				data.bestState = dodgeState;
				data.timeUntilDodge = timeUntilDodge;
				data.targetX = targetX;
			}
		}
		#endregion

		#region Flee

		/// <summary>
		/// Only non-boss, non-clone characters on the Evil team may flee.
		/// </summary>
		public static bool CanFlee(Character owner) =>
			owner.team == Team.Evil && !owner.isABoss && !owner.IsClone;

		void InitializeFleeFlags(UpdateContext updateContext, Character owner)
		{
			if (CanFlee(owner))
			{
				this.willFlee = updateContext.random.NextBool255(this.personality.FleeChance);
				this.willFleeWeapon = updateContext.random.NextBool255(this.personality.FleeWeaponChance);
			}
			else
			{ 
				this.willFlee = false;
				this.willFleeWeapon = false;
			}
		}

		/// <summary>
		/// Starts fleeing only if not already fleeing, allowed to flee, and a teleporter target is
		/// found. The owner emotes and navigates there. On a group roll, other actors of the exact
		/// same runtime type that can flee are sent to the same target without an emote, whatever
		/// their current state.
		/// </summary>
		void StartFlee(UpdateContext updateContext, Character owner, Character fleeFrom)
		{
			Position fleeTarget = default(Position);
			var ok = this.currentState != State.Flee && CanFlee(owner) &&
				NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, owner.position, out fleeTarget);
			if (ok)
			{
				this.currentState = State.Flee;
				this.stateTimer = 0;
				owner.EmoteFlee(updateContext, fleeFrom);
				this.navigator.SetGoal(updateContext, owner, fleeTarget);

				// maybe flee all the related characters too
				if (updateContext.random.NextBool255(this.personality.FleeGroupChance))
				{
					var ownerType = owner.GetType();
					foreach (var a in updateContext.GameState.actors)
					{
						if (Object.ReferenceEquals(a, owner))
							continue;

						if (a.GetType() != ownerType)
							continue;

						var actor = (Character)a;
						if (CanFlee(actor))
						{
							var cc = actor.controller as CombatController;
							if (cc != null)
							{
								cc.currentState = State.Flee;
								cc.stateTimer = 0;
								cc.navigator.SetGoal(updateContext, actor, fleeTarget);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
