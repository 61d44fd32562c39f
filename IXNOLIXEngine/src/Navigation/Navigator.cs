using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using fwd.rollback;
using Symbols = IXNOLIX.Engine.Symbols;
using Pixel3D;

namespace IXNOLIX.Engine.Navigation
{
	public partial class Navigator
	{
		private Level level;
		/// <summary>
		/// Sum of how far the goal has moved outside Pathfind, never above goalChangeThreshold once
		/// stored.
		/// </summary>
		private byte accumulateGoalChange;
		private Position goal;
		public List<PathEdge> path;
		private byte pathStartSector;
		private byte pathFailureTimer;
		private byte pathFailureCounter;
		private byte pathInitialStepCount;
		private bool activeLongJump;
		private byte walkTimer;
		private byte reJumpTimer;
		/// <summary>
		/// Low strategyBits bits hold the Strategy and the higher bits count attempts.
		/// finalStrategy 22 is attempt 5 in RandomWalk, and the counter never rises past it.
		/// </summary>
		private byte strategyCounter;
		private byte modeSwitchDelay;
		private byte anchorTimer;
		private Int32 anchorX;
		private Int32 anchorZ;

		private const byte goalChangeThreshold = 40;
		private const byte timeToRejumpStop = 48;
		private const byte timeToRejumpDone = timeToRejumpStop + 4;
		private const int strategyBits = 2;
		private const int maxStrategyFailures = 5;
		private const int finalStrategy = 22;
		private const byte anchorCheckTime = 40;

		/// <summary>
		/// A level change drops all path and strategy state before anything reads sectors or edges
		/// of the new level.
		/// </summary>
		private void CheckOnSameLevel(UpdateContext updateContext, Ambulator owner)
		{
			if (!ReferenceEquals(updateContext.GameState.currentLevel, this.level))
			{
				this.Reset(updateContext, owner);
				this.level = updateContext.GameState.currentLevel;
			}
		}

		/// <summary>
		/// Goal is kept. Idle becomes true, so SetGoal with the same goal still restarts
		/// navigation.
		/// </summary>
		public void Reset(UpdateContext updateContext, Ambulator owner)
		{
			this.Idle = true;
			this.LastNavigationSucceded = false;

			accumulateGoalChange = 0;
			path = null;
			pathStartSector = 0;
			pathFailureTimer = 0;
			pathFailureCounter = 0;
			activeLongJump = false;
			walkTimer = 0;
			reJumpTimer = 0;
			strategyCounter = 0;
			this.modeSwitchDelay = 0;
			ResetAnchor(updateContext, owner);
		}

		public void ResetWithSuccess(UpdateContext updateContext, Ambulator owner)
		{
			this.Reset(updateContext, owner);
			this.LastNavigationSucceded = true;
		}

		public Position Goal { get { return this.goal; } }

		public void SetGoal(UpdateContext updateContext, Ambulator owner, Position newGoal)
		{
			CheckOnSameLevel(updateContext, owner);

			// An unchanged goal while navigating needs no new path.
			if (!this.Idle && newGoal == this.goal)
				return;
			
			// Already standing on the new goal while idle counts as success without leaving Idle.
			if (this.Idle && this.CheckDidReachPosition(updateContext, owner, newGoal))
			{
				this.LastNavigationSucceded = true;
				// Became idle due to reaching the position previously.
				this.goal = newGoal;
				return;
			}

			this.Idle = false;
			this.LastNavigationSucceded = false;

			if (this.CurrentStrategy == Strategy.Pathfind)
			{
				bool stillUsingPath = false;

				if (path != null)
				{
					// this.goal still holds the old goal here. It is only overwritten at the end,
					// so that assignment must stay last.
					stillUsingPath = this.ModifyExistingPathOtherwiseCreateNew(updateContext, owner, this.goal, newGoal);
				}
				else
				{
					this.CreateNewPath(updateContext, owner, newGoal);
				}

				if (path == null)
				{
					this.GoToNextStrategy(updateContext, owner);
				}
				else if (!stillUsingPath)
				{
					// Pathfind works great, so if there was a path being used, then reset things.
					this.strategyCounter = 0;
					this.accumulateGoalChange = 0;
				}
			}
			else
			{
				// They may have changed their goal to somewhere they've already reached.
				// This system only works during the route-finding only strategies.
				if (this.CheckDidReachPosition(updateContext, owner, newGoal))
				{
					this.ResetWithSuccess(updateContext, owner);
				}
				else
				{
					// The goal will likely change rapidly while the player is holding 
					// a direction for a while so we don't want to launch a new path immediately.
					UInt32 accumulatedGoalChange = (UInt32)this.accumulateGoalChange + (UInt32)Math.Abs(newGoal.X - this.goal.X) + (UInt32)Math.Abs(newGoal.Z - this.goal.Z);

					if (accumulatedGoalChange > goalChangeThreshold)
					{
						this.accumulateGoalChange = 0;

						this.CreateNewPath(updateContext, owner, newGoal);
						if (path != null)
						{
							this.strategyCounter = 0;
						}
					}
					else
					{
						// The value is at most goalChangeThreshold here, so the byte cast cannot
						// wrap.
						this.accumulateGoalChange = (byte)accumulatedGoalChange;
					}
				}
			}
			this.goal = newGoal;
		}

		public bool HasReachedGoal(UpdateContext updateContext, Ambulator owner)
		{
			return (path == null || path.Count == 0) && CheckDidReachPosition(updateContext, owner, goal);
		}

		/// <summary>
		/// Example: a fastest X speed of 3.5 rounds up to 4, plus 2 gives 6, so the box starts 3
		/// pixels left of the goal and is 6 wide.
		/// </summary>
		private bool CheckDidReachPosition(UpdateContext updateContext, Ambulator owner, Position position)
		{
			// Do a bounds check around the goal location with a size equal to the move speed extents.
			// The final movement into the position will end up being less than the full speed, so you
			// will almost never be perfectly on the target anyway.
			CharacterMoveRate rate = owner.GetMoveRate();
			int extentsX, extentsZ;
			Bounds bounds = new Bounds();

			{
				Fraction xfast = rate.GetFastestX();
				extentsX = xfast.GetPositiveWholeCeiling() + 2;
			}

			extentsZ = rate.GetFastestZ().GetPositiveWholeCeiling() + 2;

			bounds.startX = position.X - extentsX / 2;
			bounds.startY = position.Z - extentsZ / 2;
			bounds.endX = bounds.startX + extentsX;
			bounds.endY = bounds.startY + extentsZ;

			if (!bounds.Contains(owner.position.X, owner.position.Z))
				return false;

			return true;
		}

		/// <summary>
		/// Checks if the existing path still has a chance of being useful, and if so updates the goal without recalculating the entire path.
		/// If this method returns false, path has been been updated with a fresh generated path to the new goal. Otherwise
		/// path is left unchanged.
		/// </summary>
		private bool ModifyExistingPathOtherwiseCreateNew(UpdateContext updateContext, Ambulator owner, Position oldGoal, Position newGoal)
		{
			Level level = updateContext.GameState.currentLevel;

			// Positions outside the sector map count as sector 0.
			int oldGoalSector = level.navigation.sectorMap.GetOrDefault(oldGoal.X, oldGoal.Z, (byte)0);
			int newGoalSector = level.navigation.sectorMap.GetOrDefault(newGoal.X, newGoal.Z, (byte)0);

			// Cannot get there
			if (!level.navigation.AcceptableNavigationTarget(newGoal))
			{
				path = null;
				return false;
			}

			// Different sectors
			if (oldGoalSector != newGoalSector)
			{
				CreateNewPath(updateContext, owner, newGoal);
				return false;
			}

			// Can modify old path
			return true;
		}

		private void CreateNewPath(UpdateContext updateContext, Ambulator owner, Position newGoal)
		{
			Level level = updateContext.GameState.currentLevel;

			// Cleared first so any early return or failed search leaves path null. A pending long
			// jump refers to the old path's first edge.
			this.path = null;
			this.activeLongJump = false;

			if (!level.navigation.AcceptableNavigationTarget(newGoal))
				return;
			
			byte startSector = level.navigation.sectorMap.GetOrDefault(owner.position.X, owner.position.Z, (byte)0);
			byte goalSector = level.navigation.sectorMap.GetOrDefault(newGoal.X, newGoal.Z, (byte)0);

			Pathfinding.FindPath(new NavRegion(owner.position.X, owner.position.Z), startSector,
				goalSector, Pathfinding.GetGoalNavRegion(newGoal), level.navigation.sectorEdgeRanges, level.navigation.navEdges,
				level.navigation.floydWarshallEdgeToSectorDistances, owner.CanJumpForNavigation, owner.CanClimb, owner.CanRun,
				out pathStartSector, out path);
			
			
			if (this.path != null)
			{
				// pathInitialStepCount is a byte. With 0, the progress check in Update (Count <= 0
				// - 3) can never pass.
				if (path.Count > 255)
				{
					// Too big to be real
					this.pathInitialStepCount = 0;
				}
				else
				{
					this.pathInitialStepCount = (byte)path.Count;
				}
			}
		}

		/// <summary>
		/// Each failure adds 40 frames. Update lowers the timer by one per frame, capped at 255.
		/// </summary>
		private void MarkPathingFailure()
		{
			this.pathFailureTimer = (byte)Math.Min(this.pathFailureTimer + 40, 255);
			this.pathFailureCounter++;
		}

		/// <summary>
		/// Example: a failure at 40, then another 10 frames later, gives 30 + 40 = 70 &gt;= 60. Two
		/// failures within 20 frames, or a sixth failure since Reset, are too many.
		/// </summary>
		private bool PathingTooManyFailures
		{
			get 
			{ 
				return this.pathFailureTimer >= 40 + 20 || this.pathFailureCounter > maxStrategyFailures;
			}
		}

		[System.Runtime.InteropServices.DllImport("msvcrt.dll"
			, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		private static extern unsafe void* memset(void* dest, int c, UIntPtr count);

		/// <summary>
		/// Enumerator for foreach by pattern. It walks one unit at a time along X to the end, then
		/// along Y. The start point is never yielded. Example: (0,0) moved by (2,1) yields (1,0),
		/// (2,0), (2,1). A zero move yields nothing.
		/// </summary>
		private struct MovePositionProvider
		{
			private Point position;
			private Int32 endX;
			private Int32 endY;

			public MovePositionProvider(int x, int y, int moveX, int moveY)
			{
				this.position = new Point(x, y);
				this.endX = x + moveX;
				this.endY = y + moveY;
			}

			public MovePositionProvider GetEnumerator()
			{
				return this;
			}

			public bool MoveNext()
			{
				if (this.position.X != this.endX)
				{
					this.position.X += Math.Sign(this.endX - this.position.X);
					return true;
				}
				else if (this.position.Y != this.endY)
				{
					this.position.Y += Math.Sign(this.endY - this.position.Y);
					return true;
				}
				return false;
			}

			public Point Current { get { return this.position; } }
		}

		// Does not provide an input for running/walking, because that
		// should be determined externally.
		private DriveResult UpdateWalkAtTarget(UpdateContext updateContext, Ambulator owner, InputState lastInput, Fraction speedX, Fraction speedZ)
		{
			int frame = updateContext.GameState.frameCounter;

			MoveSpeed.GetMoveSpeedForFrame(frame, speedX);
			MoveSpeed.GetMoveSpeedForFrame(frame, speedZ);

			int walkX = speedX.GetPositiveWholeCeiling();
			int walkY = speedZ.GetPositiveWholeCeiling();

			Pixel3D.Position pos = owner.position;

			int xDelta = this.goal.X - pos.X;
			int yDelta = this.goal.Z - pos.Z;

			// Cross product technique isn't exact, so we reduce the slop to account for the error.
			int numA = Math.Abs(xDelta * speedZ.numerator * speedX.denominator);
			int numB = Math.Abs(yDelta * speedX.numerator * speedZ.denominator);

			// Both sides compare distance divided by speed, which is frames needed along each
			// axis. An axis is used when it needs at least about as many frames as the other, so
			// near-equal ratios set both for a diagonal.
			bool useX = numA >= numB - speedX.numerator * speedZ.denominator;
			bool useY = numB >= numA - speedZ.numerator * speedX.denominator;

			// While running, vertical movement also keeps the horizontal axis pressed.
			if (owner.didRun)
			{
				useX |= useY;
			}

			// An axis already held toward the goal stays on, even if the ratio test dropped it.
			if (xDelta < 0 &&
				(PlayerButton.Left.AsInput() & lastInput) != 0)
			{
				useX = true;
			}

			if (xDelta > 0 &&
				(PlayerButton.Right.AsInput() & lastInput) != 0)
			{
				useX = true;
			}

			if (yDelta < 0 &&
				(PlayerButton.Down.AsInput() & lastInput) != 0)
			{
				useY = true;
			}

			if (yDelta > 0 &&
				(PlayerButton.Up.AsInput() & lastInput) != 0)
			{
				useY = true;
			}

			DriveResult result = new DriveResult();
			Point preferredMoveDirection = new Point();

			if (useX)
			{
				// Within one step of the goal on an axis, no input is given there, so the
				// character does not overshoot back and forth.
				if (pos.X > this.goal.X + walkX)
				{
					preferredMoveDirection.X--;
				}
				else if (pos.X < this.goal.X - walkX)
				{
					preferredMoveDirection.X++;
				}
			}

			if (useY)
			{
				if (pos.Z > this.goal.Z + walkY)
				{
					preferredMoveDirection.Y--;
				}
				else if (pos.Z < this.goal.Z - walkY)
				{
					preferredMoveDirection.Y++;
				}
			}

			result.preferredDirection = DirectionNumberExtensions.FromMovement(preferredMoveDirection);
			// The +1 ends make the tolerance box cover goal - walk through goal + walk on each
			// axis.
			result.allowableDirections = DirectionFlagsExtensions.GetFlagsTowardsRegion(
				pos.X, pos.Z, this.goal.X - walkX, this.goal.X + walkX + 1, 
				this.goal.Z - walkY, this.goal.Z + walkY + 1
				);
			return result;
		}

		private DriveResult UpdateRandomWalk(UpdateContext updateContext, Ambulator owner, InputState lastInput)
		{
			DriveResult result = new DriveResult();
			result.preferredDirection = DirectionNumberExtensions.FromInput(lastInput);
			// The held direction is kept, and a random one of the 8 is chosen every 32 ticks of
			// walkTimer or when nothing is held.
			if (walkTimer % 32 == 0 || result.preferredDirection == DirectionNumber.Count)
			{
				result.preferredDirection = (DirectionNumber)updateContext.random.Next(0, 8);
			}
			result.allowableDirections = DirectionFlags.All;

			// walkTimer only exceeds 240 when it was capped at 255, which takes StrategyAttempts
			// of at least 4. It then jumps during the first frames of the walk.
			if (walkTimer > (255 - 15) && walkTimer <= 0xFF)
			{
				result.shouldJump = true;
			} 
			return result;
		}

		private void GoToNextStrategy(UpdateContext updateContext, Ambulator owner)
		{
			// Order per attempt is Pathfind, DumbWalk, RandomWalk, SuicideWalk, then the next
			// attempt's Pathfind.
			if (this.strategyCounter < finalStrategy) this.strategyCounter++;

			// The first attempt stops after DumbWalk and goes straight to attempt 1 Pathfind
			// (counter 4).
			if (this.StrategyAttempts == 0 && this.CurrentStrategy >= Strategy.RandomWalk)
			{
				this.strategyCounter = (byte)(1 << strategyBits);
			}

			// The second attempt skips SuicideWalk and goes to attempt 2 Pathfind (counter 8).
			if (this.StrategyAttempts == 1 && this.CurrentStrategy >= Strategy.SuicideWalk)
			{
				this.strategyCounter = (byte)(2 << strategyBits);
			}

			if (this.CurrentStrategy == Strategy.Pathfind)
			{
				this.CreateNewPath(updateContext, owner, this.goal);
				if (this.path == null)
				{
					// No path to the goal, so go on to DumbWalk of the same attempt.
					this.strategyCounter++;
				}
			}
			else // Main path was cleared.
			{
				this.activeLongJump = false;
				this.path = null;
			}

			if (this.CurrentStrategy == Strategy.RandomWalk || this.CurrentStrategy == Strategy.SuicideWalk)
			{
				// Example: attempt 2 walks 180 frames and attempt 3 walks 240. From attempt 4 on,
				// 300 is capped to 255.
				this.walkTimer = (byte)Math.Min(0xff, ((strategyCounter >> strategyBits) + 1) * 60);
			}

			// Update lowers this before checking it, so the next three Update calls return no
			// input.
			this.modeSwitchDelay = 4;
		}

		public Strategy CurrentStrategy { get { return (Strategy)(this.strategyCounter & ((1 << strategyBits) - 1)); } }
		public bool FailedToNavigate { get { return this.strategyCounter >= finalStrategy; } }
		public bool FailedToPathfind { get { return this.strategyCounter > 0; } }
		/// <summary>
		/// True once past attempt 2's Pathfind.
		/// </summary>
		public bool ProbablyLost { get { return this.strategyCounter > (2 << strategyBits); } }
		public int StrategyAttempts { get { return this.strategyCounter >> (strategyBits); } }

		private void ResetAnchor(UpdateContext context, Ambulator owner)
		{
			this.anchorTimer = 0;
			this.anchorX = owner.position.X;
			this.anchorZ = owner.position.Z;
		}

		private void UpdateAnchor(UpdateContext updateContext, Ambulator owner)
		{
			if (this.Idle)
			{
				this.ResetAnchor(updateContext, owner);
			}
			else if (owner.CurrentState is Ambulator.RunningState ||
				owner.CurrentState is Ambulator.WalkingState ||
				owner.CurrentState is Ambulator.FallingState) 
			{
				this.anchorTimer++;
				// Checked every 41 counted frames. Other states pause the timer without resetting
				// it.
				if (this.anchorTimer > anchorCheckTime)
				{
					// Did they barely move?
					int distance = Math.Abs(owner.position.X - this.anchorX) + 
						Math.Abs(owner.position.Z - this.anchorZ);

					CharacterMoveRate rate = owner.GetMoveRate();
					int walkxamount = rate.walkSpeedX.GetPositiveWholeCeiling();
					// Example: a walk speed of 2 needs 2 * 40 / 4 = 20 pixels of Manhattan
					// movement, or the strategy changes.
					int desiredMove = walkxamount * anchorCheckTime / 4;

					if (distance < desiredMove)
					{
						this.GoToNextStrategy(updateContext, owner);
						this.modeSwitchDelay = 0; // Ignore mode skip buffer
					}

					this.ResetAnchor(updateContext, owner);
				}
			}
		}

		public bool Idle { get; private set; }
		public bool LastNavigationSucceded { get; private set; }

		public InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput, MovePreference movePreference = MovePreference.None)
		{
			// Don't even bother trying to navigate if you just got warped somewhere:
			CheckOnSameLevel(updateContext, owner);

			Level level = updateContext.GameState.currentLevel;

			if (modeSwitchDelay > 0)
			{
				modeSwitchDelay--;
			}

			if (pathFailureTimer > 0)
			{
				pathFailureTimer--;
			}

			UpdateAnchor(updateContext, owner);
			CharacterMoveRate rate = owner.GetMoveRate();

			// Captured before landing clears it, so a failure right after a long jump is still
			// known.
			bool useExistingJump = this.activeLongJump;
			if (this.path != null)
			{
				if (this.activeLongJump && owner.OnGround)
				{
					this.activeLongJump = false;
				}

				// Detect an upcoming jump early so that it can buffer time for the correct jump trajectory.
				if (!this.activeLongJump && this.path.Count > 0 && owner.OnGround)
				{
					NavEdge edge = level.navigation.navEdges[this.path[0].navEdgeIndex];
					// Bit 128 marks a long jump edge. The jump starts once the character is within
					// one fastest step of the edge region.
					if (((UInt16)edge.type & 128) != 0)
					{
						Fraction runSpeedX = rate.GetFastestX();
						int needXAmount = runSpeedX.GetPositiveWholeCeiling();
						int needZAmount = rate.GetFastestZ().GetPositiveWholeCeiling();
						if (edge.region.ContainsWithSlop(owner.position.X, owner.position.Z, needXAmount, needZAmount))
						{
							this.activeLongJump = true;
						}
					}
				}

				// The path is not advanced mid-jump, so path[0] stays the jump edge used below.
				if (!this.activeLongJump)
				{
					Pathfinding.PathStatus pathResult = Pathfinding.AdvancePath(
						level.navigation, owner.position, 
						ref this.pathStartSector, ref this.path, goal);
					switch (pathResult)
					{
						case Pathfinding.PathStatus.Active:
							// Example: a 10-step path counts as succeeding once 7 or fewer steps
							// remain.
							if (path.Count <= this.pathInitialStepCount - 3)
							{
								this.strategyCounter = 0; // Clear strategy counter if it's succeeding
							}
							break;

						case Pathfinding.PathStatus.Completed:
							this.ResetWithSuccess(updateContext, owner);
							break;

						default:

							this.MarkPathingFailure();

							// A failure that follows a long jump counts twice toward
							// maxStrategyFailures.
							if (useExistingJump)
								this.pathFailureCounter++;

							if (PathingTooManyFailures)
							{
								this.GoToNextStrategy(updateContext, owner);
								// No input on the frame the strategy changes.
								return (InputState)0;
							}
							else
							{
								this.CreateNewPath(updateContext, owner, this.goal);
								if (path == null)
								{
									this.GoToNextStrategy(updateContext, owner);
									return (InputState)0;
								}
							}
							break;
					}
				}
			}
			// If idle, null path.
			else if (!this.Idle && this.CheckDidReachPosition(updateContext, owner, this.goal))
			{
				this.ResetWithSuccess(updateContext, owner);
			}
			
			// Don't even bother trying to navigate if you're just a point:
			if (this.Idle)
			{
				// Should climb up if they're standing in a climbable goal location.
				if (this.LastNavigationSucceded && 
					goal.Y > 0 && level.regions.ContainsKey(Symbols.Climb))
				{
					IEnumerable<Levels.Region> climbRegions = level.regions[Symbols.Climb];
					foreach (Levels.Region region in climbRegions)
					{
						if (region.Contains(this.goal))
						{
							return PlayerButton.Up.AsInput();
						}
					}
				}

				owner.ForceWalk();
				return (InputState)0;
			}

			if (this.modeSwitchDelay > 0)
			{
				owner.ForceWalk();
				return (InputState)0;
			}

			if (activeLongJump)
			{
				NavEdge edge = level.navigation.navEdges[this.path[0].navEdgeIndex];
				
				// X walks while they jump so that they're fairly committed.
				InputState doInput = edge.direction.ToInput();
				// A new jump is only pressed when Jump was not held last frame. Jump is held while
				// continuing a jump already in progress.
				bool wasJumping = (lastInput & PlayerButton.Jump.AsInput()) != 0;

				// Need the "jump" input released so that a longjump is performed.
				if (!wasJumping || useExistingJump)
				{
					doInput |= PlayerButton.Jump.AsInput();
				}

				// Bit 0 of the edge type set indicates the player should run.
				if (((UInt16)edge.type & 1) != 0)
				{
					owner.ForceRun();
				}
				else
				{
					owner.ForceWalk();
				}
				return doInput;
			}

			// Only directions that generate horizontal movement are considered:
			DirectionNumber ownerFacingDirection = DirectionNumberExtensions.FromInput(lastInput);

			if (movePreference == MovePreference.None)
			{
				movePreference = owner.GetMovePreference();
			}

			// Can clip properly while running. More maneuverability.
			bool usingRun = owner.didRun;

			// Uncertain of the distance until after we've figured out horizontal vs vertical priorities.
			PathClipResult clipResult = new PathClipResult() { direction = DirectionNumber.Count };
			if (!owner.CanRun)
			{
				usingRun = false;
			}
			else if (this.path != null)
			{
				// Using run?
				// Compute it assuming we are running and if we can use results that suggest using walking
				// then do so.

				usingRun = (movePreference != MovePreference.Walk);
				// The clip is first computed at run speed. If walking wins, it is recomputed at
				// walk speed below.
				if (usingRun)
				{
					clipResult = Pathfinding.
						GetPathClipResult(level.navigation, owner.position,
						ownerFacingDirection, rate.runSpeedX, rate.runSpeedZ, this.path,
						goal);

					if (clipResult.direction == DirectionNumber.North || 
						clipResult.direction == DirectionNumber.South)
					{
						// Make sure that horizontal navigation has priority.
						usingRun = false;
					}
					else if (!owner.didRun)
					{
						if (this.path.Count > 0 && 
							((UInt16)level.navigation.navEdges[
									this.path[0].navEdgeIndex].type & 1) != 0)
						{
							// Really need to run so you can jump far enough. just do this to be safe.
						}
						else if (movePreference == MovePreference.None && clipResult.travelX < 75)
						{
							// You can definitely navigate while running, but its risky and you aren't going too far anyway.
							// Just walk to be safe.
							usingRun = false;
						}
					}
				}
			}
			else
			{
				// Without a path, the character runs only when asked to, or in SuicideWalk with no
				// preference.
				usingRun = movePreference == MovePreference.Run || 
					(movePreference == MovePreference.None && 
						this.CurrentStrategy == Strategy.SuicideWalk);
			}

			Fraction walkX;
			Fraction walkY;
			if (usingRun)
			{
				walkX = rate.runSpeedX;
				walkY = rate.runSpeedZ;
			}
			else
			{
				walkX = rate.walkSpeedX;
				walkY = rate.walkSpeedZ;

				if (this.path != null)
				{
					clipResult = Pathfinding.
						GetPathClipResult(level.navigation, owner.position,
							ownerFacingDirection, rate.walkSpeedX, rate.walkSpeedZ, this.path,
							goal);
				}
			}

			// In either random mode type, jump out if done walking.
			if (this.walkTimer > 0)
				this.walkTimer--;

			DriveResult result;
			switch (this.CurrentStrategy)
			{
				case Strategy.Pathfind:
					result = Pathfinding.
						GetDriveForNextPathRegion(level.navigation, owner.position,
							clipResult.direction, walkX, walkY, this.path,
							goal);
					break;
				case Strategy.SuicideWalk:
					if (walkTimer == 0)
					{
						// Try the last-ditch effort of jumping off the high ground
						this.GoToNextStrategy(updateContext, owner);
						return (InputState)0;
					}
					else
					{
						result = this.UpdateWalkAtTarget(updateContext, owner, lastInput, walkX, walkY);
						break;
					}
				case Strategy.DumbWalk:
					result = this.UpdateWalkAtTarget(updateContext, owner, lastInput, walkX, walkY);
					break;
				case Strategy.RandomWalk:
					if (walkTimer == 0)
					{
						// Try the last-ditch effort of jumping off the high ground
						this.GoToNextStrategy(updateContext, owner);
						return (InputState)0;
					}
					else
					{
						result = this.UpdateRandomWalk(updateContext, owner, lastInput);
						break;
					}
				default:
					result = DriveResult.Empty;
					break;
			}

			if (result.allowableDirections == DirectionFlags.None)
			{
				// This may happen when pushing up against a wall while jumping, resulting in "preferring" a direction
				// that isn't actually a viable result since it can't ever actually go that way.

				// This can also happen when the owner is on a delayed path that currently only has a single edge
				// and that edge is blocked somehow.

				// Just move to the next strategy.
				this.GoToNextStrategy(updateContext, owner);
				return (InputState)0;
			}

			bool isJumping = (lastInput & PlayerButton.Jump.AsInput()) != 0;
			InputState result2 = this.LocalObstacleAvoidance(updateContext, owner, walkX, walkY, result, isJumping);
			// No usable input after obstacle avoidance also moves on a strategy.
			if (result2 == 0)
			{
				// Already at a local minimum. Go to next strategy.
				this.GoToNextStrategy(updateContext, owner);
				return (InputState)0;
			}

			// Running is only forced with a horizontal button held. Pure vertical moves walk.
			if (usingRun && 
				(result2 & (PlayerButton.Left.AsInput() | PlayerButton.Right.AsInput())) != 0)
			{
				owner.ForceRun();
			}
			else
			{
				owner.ForceWalk();
			}

			return result2;
		}

		/// <summary>
		/// Values must fit in strategyBits bits, because CurrentStrategy masks the counter with (1
		/// &lt;&lt; strategyBits) - 1.
		/// </summary>
		public enum Strategy : byte
		{
			Pathfind = 0,
			DumbWalk = 1,
			RandomWalk = 2,
			SuicideWalk = 3,
			Count = 4,
		}
	}
}
