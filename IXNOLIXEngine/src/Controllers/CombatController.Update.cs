using System;
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Controllers
{
	public partial class CombatController
	{
		/// <summary>
		/// The danger buffer covers this far each side of the owner.
		/// </summary>
		const int DangerBufferHalfWidth = 128;

		/// <summary>
		/// The world X a walking or running dodge heads for.
		/// </summary>
		int dodgeTargetX;

		/// <summary>
		/// The computer fighter's buttons for this frame. Its own situation comes first (held,
		/// downed, standing on someone or stood on), then dodging the danger its opponents'
		/// predicted moves put around it, then fleeing, then its target: a weapon to pick up, or a
		/// fighter to attack with a move drawn from the personality's move weights (or a back-off
		/// pseudo move), walking or running to where the move's aim lands on the target. Without a
		/// target it goes to its wait position.
		/// </summary>
		public InputState Update(UpdateContext updateContext, Ambulator ambulator, InputState lastInput)
		{
			var owner = (Character)ambulator;

			if (targetFrameCounter < ushort.MaxValue)
				targetFrameCounter++;
			if (stateTimer > 0)
				stateTimer--;
			if (dodgeReactionTimer > 0)
				dodgeReactionTimer--;
			if (personality.DodgeRecoveryDutyCycle != 0 && updateContext.GameState.frameCounter % personality.DodgeRecoveryDutyCycle == 0)
				dodgeTiredness = (byte)Math.Max(0, dodgeTiredness - personality.DodgeRecoveryRate);

			if (owner.OnGround && updateContext.GameState.currentLevel.navigation.sectorMap.GetOrDefault(owner.position.X, owner.position.Z, (byte)0) != 0)
				LastSafeRespawnPosition = owner.position;

			InputState input;
			if (TryReact(updateContext, owner, lastInput, out input))
				return input;

			if (currentState == State.Flee)
				return navigator.Update(updateContext, owner, lastInput, MovePreference.Run);

			if (TryDodge(updateContext, owner, lastInput, out input))
				return input;

			if (Target == null)
				return waitNearby ? navigator.Update(updateContext, owner, lastInput, MovePreference.None) : 0;

			var targetCharacter = Target as Character;
			if (targetCharacter == null)
				return PickUp(updateContext, owner, Target, lastInput);

			return Attack(updateContext, owner, targetCharacter, lastInput);
		}

		#region Reactions

		/// <summary>
		/// Held or downed: mashes Jump to break free (if the personality's DownedEscapeChance came
		/// up on going down) or waits. Standing on someone: jumps off after a while. Someone
		/// standing on the owner: throws them after a while.
		/// </summary>
		bool TryReact(UpdateContext updateContext, Character owner, InputState lastInput, out InputState input)
		{
			input = 0;
			var heldCharacter = owner.HeldActor as Character;

			if (owner.CurrentState is Character.StandingOnSomeoneState)
			{
				if (currentState != State.StandingOnSomeone)
				{
					currentState = State.StandingOnSomeone;
					stateTimer = personality.StandingOnSomeoneJumpOffTime;
				}
				if (stateTimer == 0)
					input = InputState.Jump;
				return true;
			}

			if (heldCharacter != null && heldCharacter.CurrentState is Ambulator.IAmOnSomeone)
			{
				if (currentState != State.SomeoneStandingOnMe)
				{
					currentState = State.SomeoneStandingOnMe;
					stateTimer = personality.SomeoneStandingOnMeThrowTime;
				}
				if (stateTimer == 0 && (lastInput & InputState.Kick) == 0)
					input = InputState.Kick;
				return true;
			}

			if (owner.grabbedBy != null || owner.CurrentState is Character.IAmDowned)
			{
				if (currentState != State.DownedEscape && currentState != State.DownedWait)
					currentState = updateContext.random.NextBool255(personality.DownedEscapeChance) ? State.DownedEscape : State.DownedWait;
				if (currentState == State.DownedEscape && (lastInput & InputState.Jump) == 0)
					input = InputState.Jump;
				return true;
			}

			if (currentState == State.StandingOnSomeone || currentState == State.SomeoneStandingOnMe ||
					currentState == State.DownedEscape || currentState == State.DownedWait)
				currentState = State.None;
			return false;
		}

		#endregion

		#region Dodging

		/// <summary>
		/// Carries on a dodge under way, or looks for danger from the opponents' predicted moves
		/// (started dangerOffset ticks late) at the owner's place and picks the best dodge of the
		/// classes rolled after the last hit. Each dodge tires the fighter, making later dodge
		/// classes less likely.
		/// </summary>
		unsafe bool TryDodge(UpdateContext updateContext, Character owner, InputState lastInput, out InputState input)
		{
			input = 0;
			if (ContinueDodge(updateContext, owner, lastInput, ref input))
				return true;

			if (!CharacterCanDodge(owner) || !CanDodgeState() || dodgeReactionTimer != 0)
				return false;

			byte* memory = stackalloc byte[DangerBuffer.BytesToAllocate(DangerBufferHalfWidth * 2)];
			byte* dangerBuffer = DangerBuffer.AlignUp(memory);
			int feetYW0 = owner.position.ToWorldZero.Y;
			DangerBuffer.Initialize(dangerBuffer, new Range(owner.position.X - DangerBufferHalfWidth, owner.position.X + DangerBufferHalfWidth), feetYW0);
			var zRange = new Range(owner.position.Z + owner.animationSet.physicsStartZ, owner.position.Z + owner.animationSet.physicsEndZ);
			if (!DangerBuffer.FillDangerBuffer(dangerBuffer, owner, zRange, dangerOffset, updateContext))
				return false;
			DangerBuffer.MinkowskiExpansion(dangerBuffer, owner.animationSet.physicsStartX, owner.animationSet.physicsEndX);

			// X: the start and end ticks of the danger where the owner stands; Y: its height.
			Bounds danger = DangerBuffer.GetPerpendicularCrossingBounds(dangerBuffer, owner.position.X);
			int headYW0 = feetYW0 + owner.animationSet.physicsHeight;
			if (danger.startX > personality.DodgeReactionTime || danger.startY >= headYW0)
				return false;

			dodgeReactionTimer = personality.DodgeReactionTime;
			if (updateContext.random.NextBool255(personality.BaseDodgeSkipChance))
				return false;

			if (!hasDecidedAvailableDodgeClasses)
			{
				availableDodgeClasses = 0;
				RollDodgeClass(updateContext, DodgeClass.Walk, personality.DodgeChanceToWalk);
				RollDodgeClass(updateContext, DodgeClass.Run, personality.DodgeChanceToRun);
				RollDodgeClass(updateContext, DodgeClass.JumpInPlace, personality.DodgeChanceToJumpInPlace);
				RollDodgeClass(updateContext, DodgeClass.JumpWalk, personality.DodgeChanceToJumpWalk);
				RollDodgeClass(updateContext, DodgeClass.JumpRun, personality.DodgeChanceToJumpRun);
				RollDodgeClass(updateContext, DodgeClass.Block, personality.DodgeChanceToBlock);
				RollDodgeClass(updateContext, DodgeClass.DoMove, personality.DodgeChanceToDoMove);
				RollDodgeClass(updateContext, DodgeClass.Flail, personality.DodgeChanceToFlail);
				hasDecidedAvailableDodgeClasses = true;
			}
			dodgeTiredness = (byte)Math.Min(255, dodgeTiredness + personality.DodgeTirednessRate);

			var moveTable = owner.GetMoveTable();
			if ((availableDodgeClasses & DodgeClass.DoMove) != 0 && moveTable != null && moveTable.hasAiDodgeMoves)
			{
				byte dodgeMove = TrySelectDodgeMove(owner, moveTable, personality, updateContext, dangerBuffer);
				if (dodgeMove != NoMoveSelected && owner.TryGoToMoveDirectly(updateContext, dodgeMove, Target as Character))
					return true;
			}

			var best = new SelectBestDodgeData { bestState = State.None, bestScore = int.MaxValue };
			var rate = owner.GetMoveRate();
			int? towardsX = Target != null ? Target.position.X : (int?)null;

			if ((availableDodgeClasses & (DodgeClass.Walk | DodgeClass.JumpWalk)) != 0)
			{
				WalkLeftRight walk = DangerBuffer.Walk(dangerBuffer, headYW0, 0, owner.position.X, rate.walkSpeedX, owner.position.X, towardsX);
				if ((availableDodgeClasses & DodgeClass.Walk) != 0)
				{
					SelectWalkDodge(ref best, owner, walk.left, State.DodgeWalk, 0);
					SelectWalkDodge(ref best, owner, walk.right, State.DodgeWalk, 0);
				}
				if ((availableDodgeClasses & DodgeClass.JumpWalk) != 0)
					SelectJumpDodge(ref best, owner, danger, walk, State.PendingDodgeJumpWalkLeft, State.PendingDodgeJumpWalkRight);
			}
			if ((availableDodgeClasses & (DodgeClass.Run | DodgeClass.JumpRun)) != 0)
			{
				WalkLeftRight run = DangerBuffer.Walk(dangerBuffer, headYW0, 0, owner.position.X, rate.runSpeedX, owner.position.X, towardsX);
				if ((availableDodgeClasses & DodgeClass.Run) != 0)
				{
					SelectWalkDodge(ref best, owner, run.left, State.DodgeRun, 10);
					SelectWalkDodge(ref best, owner, run.right, State.DodgeRun, 10);
				}
				if ((availableDodgeClasses & DodgeClass.JumpRun) != 0)
					SelectJumpDodge(ref best, owner, danger, run, State.PendingDodgeJumpRunLeft, State.PendingDodgeJumpRunRight);
			}
			if ((availableDodgeClasses & DodgeClass.JumpInPlace) != 0)
			{
				int jumpTime = DangerBuffer.TimeToJumpDanger(danger.endY - feetYW0, danger.startX, danger.endX);
				if (jumpTime >= 0)
					SelectBestDodgeHelper(ref best, jumpTime, 48, State.PendingDodgeJumpInPlace, owner.position.X);
			}
			if ((availableDodgeClasses & DodgeClass.Block) != 0)
			{
				bool fromLeft = (DangerBuffer.GetFlags(dangerBuffer, owner.position.X) & DangerFlags.FromLeft) != 0;
				SelectBestDodgeHelper(ref best, 0, 64, fromLeft ? State.DodgeBlockLeft : State.DodgeBlockRight, owner.position.X);
			}
			if ((availableDodgeClasses & DodgeClass.Flail) != 0)
				SelectBestDodgeHelper(ref best, 0, 200, State.DodgeFlail, owner.position.X);

			if (best.bestState == State.None)
				return false;

			currentState = best.bestState;
			dodgeTargetX = best.targetX;
			switch (currentState)
			{
				case State.DodgeBlockLeft:
				case State.DodgeBlockRight:
					stateTimer = personality.BlockHoldTime;
					break;
				case State.DodgeFlail:
					stateTimer = personality.DodgeFlailTime;
					break;
				case State.DodgeWalk:
				case State.DodgeRun:
					stateTimer = (byte)Math.Min(255, danger.endX);
					navigator.SetGoal(updateContext, owner, new Position(dodgeTargetX, owner.position.Y, owner.position.Z));
					break;
				default:
					stateTimer = (byte)Math.Min(255, best.timeUntilDodge);
					break;
			}
			return ContinueDodge(updateContext, owner, lastInput, ref input);
		}

		void RollDodgeClass(UpdateContext updateContext, DodgeClass dodgeClass, byte chance)
		{
			if (updateContext.random.NextBool255(chance - dodgeTiredness))
				availableDodgeClasses |= dodgeClass;
		}

		/// <summary>
		/// A safe column found by walking: the farther, and the more it walks into the danger's
		/// path, the worse.
		/// </summary>
		void SelectWalkDodge(ref SelectBestDodgeData data, Character owner, WalkInfo walk, State state, int extraScore)
		{
			if (walk.safe)
				SelectBestDodgeHelper(ref data, 0, Math.Abs(walk.positionX - owner.position.X) + walk.badDirectionPixels * 4 + extraScore, state, walk.positionX);
		}

		/// <summary>
		/// A jump towards the nearer safe side, timed to clear the danger.
		/// </summary>
		void SelectJumpDodge(ref SelectBestDodgeData data, Character owner, Bounds danger, WalkLeftRight walk, State left, State right)
		{
			int jumpTime = DangerBuffer.TimeToJumpDanger(danger.endY - owner.position.ToWorldZero.Y, danger.startX, danger.endX);
			if (jumpTime < 0)
				return;
			if (walk.left.safe)
				SelectBestDodgeHelper(ref data, jumpTime, 56 + Math.Abs(walk.left.positionX - owner.position.X) / 2, left, walk.left.positionX);
			if (walk.right.safe)
				SelectBestDodgeHelper(ref data, jumpTime, 56 + Math.Abs(walk.right.positionX - owner.position.X) / 2, right, walk.right.positionX);
		}

		/// <summary>
		/// The buttons of the dodge under way; false once it is over (currentState back to None).
		/// </summary>
		bool ContinueDodge(UpdateContext updateContext, Character owner, InputState lastInput, ref InputState input)
		{
			if (IsPendingDodgeState(currentState))
			{
				if (stateTimer > 0)
					return true;
				currentState = GetActiveDodgeForPendingDodge(currentState);
				stateTimer = 30;
			}

			switch (currentState)
			{
				case State.BlockHold:
				case State.DodgeBlockLeft:
				case State.DodgeBlockRight:
					if (stateTimer == 0)
						break;
					if (currentState != State.BlockHold && owner.facingLeft != (currentState == State.DodgeBlockLeft) && !(owner.CurrentState is Character.IBlockHits))
						input = currentState == State.DodgeBlockLeft ? InputState.Left : InputState.Right;
					else
						input = InputState.Block;
					return true;

				case State.DodgeFlail:
					if (stateTimer == 0)
						break;
					input = (InputState)(1u << updateContext.random.Next((int)PlayerButton.Kick + 1)) & ~lastInput;
					return true;

				case State.DodgeWalk:
				case State.DodgeRun:
					if (stateTimer == 0 || navigator.Idle)
						break;
					input = navigator.Update(updateContext, owner, lastInput, currentState == State.DodgeRun ? MovePreference.Run : MovePreference.Walk);
					return true;

				case State.ActiveDodgeJumpInPlace:
				case State.ActiveDodgeJumpWalkLeft:
				case State.ActiveDodgeJumpWalkRight:
				case State.ActiveDodgeJumpRunLeft:
				case State.ActiveDodgeJumpRunRight:
					// Jump is held until the fighter is off the ground, then it steers to the
					// dodge's column until it lands (the jump takes off within the first frames).
					if (stateTimer == 0 || (owner.OnGround && stateTimer < 25))
						break;
					input = owner.OnGround ? InputState.Jump : 0;
					if (currentState != State.ActiveDodgeJumpInPlace && owner.position.X != dodgeTargetX)
						input |= owner.position.X < dodgeTargetX ? InputState.Right : InputState.Left;
					return true;

				default:
					return false;
			}

			currentState = State.None;
			return false;
		}

		#endregion

		#region Targets

		/// <summary>
		/// Goes to the weapon (or other thing) and grabs it once there.
		/// </summary>
		InputState PickUp(UpdateContext updateContext, Character owner, Actor target, InputState lastInput)
		{
			navigator.SetGoal(updateContext, owner, target.position);
			if (Math.Abs(target.position.X - owner.position.X) <= MovePrediction.defaultGrabBounds.endX && target.IsInAttackZRangeOf(owner))
			{
				if ((target.position.X < owner.position.X) != owner.facingLeft)
					return target.position.X < owner.position.X ? InputState.Left : InputState.Right;
				return (lastInput & InputState.Grab) == 0 ? InputState.Grab : 0;
			}
			return navigator.Update(updateContext, owner, lastInput, MovePreference.None);
		}

		/// <summary>
		/// Chooses a move when none is pending (after the delay that follows the last one), goes
		/// to where its aim lands on the target, faces the target, jumps first for an air move or
		/// gets a run-up for a running one, and starts it. After BackOffAfterMoves moves it backs
		/// off in the way the personality weights say.
		/// </summary>
		InputState Attack(UpdateContext updateContext, Character owner, Character target, InputState lastInput)
		{
			var moveTable = owner.GetMoveTable();
			int direction = target.position.X != owner.position.X ? Math.Sign(target.position.X - owner.position.X) : owner.DirectionX;
			InputState towardsTarget = direction < 0 ? InputState.Left : InputState.Right;

			if (moveSelectionTimeLeft > 0)
				moveSelectionTimeLeft--;
			else if (moveSelectionIndex != NoMoveSelected)
				ClearMove();
			if (moveDelayTimer > 0 && !(owner.CurrentState is Character.IAmAttacking))
				moveDelayTimer--;

			if (moveSelectionIndex == NoMoveSelected && moveSelectionTimeLeft == 0 && moveDelayTimer == 0 && moveTable != null)
			{
				int distance = Math.Abs(target.position.X - owner.position.X);
				moveSelectionIndex = TrySelectMove(owner, moveTable, personality, target, updateContext, new Range(0, distance + 1),
						IsSecondaryAttacker, out moveAim, out moveBestEffort);
				moveSelectionTimeLeft = moveSelectionIndex == NoMoveSelected ? personality.NoMoveExpireTime : byte.MaxValue;
				moveRunReady = false;
				jumpingToDoAMove = false;
			}

			switch (moveSelectionIndex)
			{
				case NoMoveSelected:
					return Approach(updateContext, owner, new Position(target.position.X - direction * personality.DefaultOffset, target.position.Y, target.position.Z), lastInput, MovePreference.None);

				case AvoidPseudoMove:
				case RunBackPseudoMove:
					{
						bool runBack = moveSelectionIndex == RunBackPseudoMove;
						int away = owner.position.X < backOffCenter ? -1 : 1;
						int offset = runBack ? personality.BackOffRunBackOffset : personality.BackOffAvoidOffset;
						return Approach(updateContext, owner, new Position(backOffCenter + away * offset, owner.position.Y, target.position.Z), lastInput, runBack ? MovePreference.Run : MovePreference.Walk);
					}

				case TurtleBlockPseudoMove:
					return owner.DirectionX != direction && !(owner.CurrentState is Character.IBlockHits) ? towardsTarget : InputState.Block;

				case SideSwapLeftPseudoMove:
				case SideSwapRightPseudoMove:
					{
						int side = moveSelectionIndex == SideSwapLeftPseudoMove ? -1 : 1;
						var goal = new Position(target.position.X + side * personality.DefaultOffset, target.position.Y, target.position.Z);
						if (navigator.HasReachedGoal(updateContext, owner))
							ClearMove();
						return Approach(updateContext, owner, goal, lastInput, MovePreference.None);
					}
			}

			int i = moveSelectionIndex;
			if (moveTable == null || i >= moveTable.count || !ValidateSelectedMove(owner, moveTable, i, target, updateContext))
			{
				ClearMove();
				return 0;
			}

			MoveFlags flags = moveTable.flags[i];
			bool airMove = flags.RequiresAir();
			bool runningMove = (flags & MoveFlags.CategoriesHoldingNothing) == MoveFlags.Running;

			Aim aim = moveAim;
			aim.Expand(personality.AimExpand + (runningMove ? personality.RunningMoveAimExpand : 0) + (airMove ? personality.JumpMoveAimExpand : 0));
			Bounds hit = (aim.flags & AimFlags.Set) != 0 ? aim.GroundHitBounds : MovePrediction.defaultGrabBounds;
			int standX = target.position.X - direction * ((hit.startX + hit.endX) / 2);
			int relativeX = (target.position.X - owner.position.X) * direction;

			if (runningMove && !owner.didRun && !moveRunReady)
			{
				// Back up for a run-up first.
				var runUp = new Position(standX - direction * personality.RunningMoveRunDistance, target.position.Y, target.position.Z);
				if (Math.Abs(owner.position.X - runUp.X) > 4 || !target.IsInAttackZRangeOf(owner))
					return Approach(updateContext, owner, runUp, lastInput, MovePreference.Walk);
				moveRunReady = true;
			}

			if (relativeX >= hit.startX && relativeX < hit.endX && target.IsInAttackZRangeOf(owner))
			{
				if (owner.DirectionX != direction && !(owner.CurrentState is Character.IAmAttacking))
					return towardsTarget;

				// An air move starts with a jump (pressed again if a hit cut the last one short),
				// and is made once the jump has risen for a while.
				if (airMove && owner.OnGround)
				{
					jumpingToDoAMove = true;
					sharedRunJumpMoveCountdown = (byte)Math.Max(0, personality.JumpMoveDelayTimeScaled(updateContext) - personality.JumpMoveOffsetTime);
					return (lastInput & InputState.Jump) == 0 ? InputState.Jump : 0;
				}
				if (jumpingToDoAMove && sharedRunJumpMoveCountdown > 0)
				{
					sharedRunJumpMoveCountdown--;
					return 0;
				}

				if (owner.TryGoToMoveDirectly(updateContext, i, target))
				{
					var state = moveTable.states[i];
					ClearMove();
					moveDelayTimer = (byte)(state is Character.IAmASpecialAttack ? personality.SpecialMoveDelayTimeScaled(updateContext)
						: airMove ? Math.Max(0, personality.JumpMoveDelayTimeScaled(updateContext)) : personality.MoveDelayTimeScaled(updateContext));
					if (++backOffCounter >= (IsSecondaryAttacker ? personality.BackOffAfterMovesSecondary : personality.BackOffAfterMoves))
					{
						backOffCounter = 0;
						SelectBackOffMove(updateContext.random, target);
					}
				}
				return 0;
			}

			return Approach(updateContext, owner, new Position(standX, target.position.Y, target.position.Z), lastInput,
					runningMove ? MovePreference.Run : MovePreference.None);
		}

		InputState Approach(UpdateContext updateContext, Character owner, Position goal, InputState lastInput, MovePreference movePreference)
		{
			navigator.SetGoal(updateContext, owner, goal);
			return navigator.Update(updateContext, owner, lastInput, movePreference);
		}

		void ClearMove()
		{
			moveSelectionIndex = NoMoveSelected;
			moveSelectionTimeLeft = 0;
			moveRunReady = false;
			jumpingToDoAMove = false;
		}

		#endregion
	}
}
