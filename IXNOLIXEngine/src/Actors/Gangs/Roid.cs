/*
 * Defines a grappling fighter as a set of nested state classes and matching
 * State_<Name>_BeginState, Update, EndState, AnimationTriggers and MoveCondition methods, where
 * each name is the state class name without its "State" suffix. SetupMoveTable maps move flags and
 * button presses, including multi-press sequences, onto those states. Grabs chain the character
 * through paired states: GrappleJump leads to FlexPressStart and then FlexPress, while GrappleRun
 * leads to GrappleRunAttack and then JavelinToss, which throws the held victim. Instance fields
 * chainingAttack, grappleRunStarted and walkFrameCounter, plus the inherited HeldActor and
 * hitByContinuousEffect, carry state across frames of a single move.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
namespace IXNOLIX.Engine.Actors.Gangs
{
	/// <summary>
	/// Clone status lives in the explicit ICanBeCloned.IsClone property at the end of the class.
	/// </summary>
	public sealed class Roid : Character, ICanBeCloned
	{
		public override CharacterType Type
		{
			get
			{
				return CharacterType.Roid;
			}
		}

		#region Constructors

		/// <summary>
		/// Does not set an initial state, unlike the level constructor below.
		/// </summary>
		public Roid(AnimationSet animationSet) : base(animationSet)
		{
		}

		/// <summary>
		/// Characters placed from level data start in the idle state.
		/// </summary>
		public Roid(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			this.SetState<Ambulator.IdleState>(updateContext, false);
		}

		#endregion
		#region Factories

		public static Roid Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var r = CharacterFactory.Character<Roid>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.roidSkins);
			return r;
		}

		/// <summary>
		/// Clones get no name and use the clone definition instead of the random skins; the cast is
		/// needed because IsClone is implemented explicitly.
		/// </summary>
		public static Roid CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var r = CharacterFactory.Character<Roid>(updateContext, position, NamingType.None, controllerType, team, updateContext.GameState.definitions.roidClone);
			((ICanBeCloned)r).IsClone = true;
			return r;
		}

		#endregion
		#region Move Table

		/// <summary>
		/// Filled through the builder's out parameter in SetupMoveTable, so GetMoveTable returns
		/// null until that method has run.
		/// </summary>
		static MoveTable moveTable;

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<Roid> moveTableBuilder = new MoveTableBuilder<Roid>(out moveTable);
			MoveTableAddStandardMoves(moveTableBuilder);

			// Grapple

			moveTableBuilder.Add<PoseState>(MoveFlags.GrappleFront, PlayerButton.Punch);

			// Kick while grappling from the front gives the same PoseState as Punch.
			moveTableBuilder.Add<PoseState>(MoveFlags.GrappleFront, PlayerButton.Kick);
			// Reaching FlexPress this way still depends on State_FlexPress_MoveCondition, which
			// requires a held Character.
			moveTableBuilder.Add<FlexPressState>(MoveFlags.Weapon, PlayerButton.Special);

			// Grounded Main Stems

			var mainStemSequencerGrounded = moveTableBuilder.CreateSequencer(MoveFlags.Grounded);
			mainStemSequencerGrounded.Sequence<FrontKickFlexState>(PlayerButton.Kick);
			mainStemSequencerGrounded.Sequence<PoseState>(PlayerButton.Punch);
			mainStemSequencerGrounded.Sequence<GrappleJumpState>(PlayerButton.Special);

			// Chains Kick, Punch, Punch into FrontKickFlex, Pose and then ElbowFlexReverse; each
			// Sequence call returns the node on which the next press is chained.
			var q1 = mainStemSequencerGrounded.Sequence<FrontKickFlexState>(PlayerButton.Kick);
			var q2 = q1.Sequence<PoseState>(PlayerButton.Punch);
			q2.Sequence<ElbowFlexReverseState>(PlayerButton.Punch);

			mainStemSequencerGrounded.Sequence<GrappleRunState>(Combine(PlayerButton.Right, PlayerButton.Special));

			mainStemSequencerGrounded.Sequence<ElbowFlexState>(Combine(PlayerButton.Punch, PlayerButton.Kick));

			// Added outside the sequencer, so Punch maps to the headbutt when a downed character
			// could be hit.
			moveTableBuilder.Add<PushupHeadbuttState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Punch);

			// Airborne Main Stems

			var mainStemSequencerAirborne = moveTableBuilder.CreateSequencer(MoveFlags.Airborne);
			// In the air, Punch and Kick both give the same JumpPose attack.
			mainStemSequencerAirborne.Sequence<JumpPoseState>(PlayerButton.Punch);
			mainStemSequencerAirborne.Sequence<JumpPoseState>(PlayerButton.Kick);

			return moveTable;
		}

		#endregion

		#region States

		private class PoseState : AttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.Pose; } }
		}

		void State_FrontKickFlex_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.FrontKickFlex);
		}

		private class FrontKickFlexState : AttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.FrontKickFlex; } }
		}

		private class ElbowFlexState : SecondaryAttackState
		{
			public override byte BaseDamage { get { return 5; } }

			public override byte Points { get { return 7; } }

			public override string Symbol
			{
				get { return Symbols.ElbowFlex; }
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Identical to ElbowFlexState except that it reverses after completing; it is reached only
		/// at the end of the Kick, Punch, Punch chain.
		/// </summary>
		private class ElbowFlexReverseState : SecondaryAttackState
		{
			public override byte BaseDamage { get { return 5; } }

			public override byte Points { get { return 7; } }

			public override string Symbol
			{
				get { return Symbols.ElbowFlex; }
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Set when a headbutt connects; cleared when the headbutt is re-entered or its state ends.
		/// </summary>
		bool chainingAttack;

		void State_PushupHeadbutt_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.PushupHeadbutt);
		}

		private class PushupHeadbuttState : AttackState
		{
			public override byte BaseDamage { get { return 2; } }

			public override string Symbol { get { return Symbols.PushupHeadbutt; } }
		}

		/// <summary>
		/// A connected hit followed by a new Punch press restarts the headbutt, so hits can be
		/// chained indefinitely while presses keep landing.
		/// </summary>
		void State_PushupHeadbutt_Update(UpdateContext updateContext)
		{
			if (TryHitSomething(updateContext, CurrentFrame.triggers))
			{
				chainingAttack = true;
			}

			if (currentAnimation.Done)
			{
				SetState<Ambulator.LandingState>(updateContext, false);
			}

			if (chainingAttack)
			{
				if (updateContext.input.WentDown(PlayerButton.Punch))
				{
					SetState<PushupHeadbuttState>(updateContext, true);
					chainingAttack = false;
				}
			}
		}

		/// <summary>
		/// Clearing the flag here stops a hit from an earlier headbutt from enabling a chain in a
		/// later one.
		/// </summary>
		void State_PushupHeadbutt_EndState(UpdateContext updateContext, State nextState)
		{
			base.State_Attack_EndState(updateContext, nextState);
			chainingAttack = false;
		}

		void State_JumpPose_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpPose);
		}

		private class JumpPoseState : AirAttackState
		{
			public override byte BaseDamage { get { return 5; } }

			public override string Symbol { get { return Symbols.JumpPose; } }

			public override bool ApplyHorizontalMotion { get { return false; } }
		}

		/// <summary>
		/// Hit checks run every frame; from animation frame 3 onward MoveTryFallToGround is called
		/// with -230.
		/// </summary>
		void State_JumpPose_Update(UpdateContext updateContext)
		{
			TryHitSomething(updateContext, CurrentFrame.triggers);


			if (OnGround)
			{
				SetState<JumpPoseLandState>(updateContext, false);
			}

			if (currentAnimation.frame > 2)
			{
				MoveTryFallToGround(updateContext, -230);
			}
		}

		void State_JumpPoseLand_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpPoseLand);
		}

		private class JumpPoseLandState : Ambulator.LandingState
		{
		}

		/// <summary>
		/// When the landing animation finishes, the character turns around before getting up; until
		/// then the standard landing update runs.
		/// </summary>
		void State_JumpPoseLand_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				facingLeft = !facingLeft;
				SetState<GetUpState>(updateContext, false);
			}

			else
			{
				State_Landing_Update(updateContext);
			}
		}

		public class GrappleJumpState : AttackState, IIgnoreMoveList
		{
			public override string Symbol
			{
				get { return Symbols.GrappleJump; }
			}
		}

		void State_GrappleJump_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.GrappleJump);
		}

		void State_GrappleJump_Update(UpdateContext updateContext)
		{

		}

		/// <summary>
		/// On a successful grab, attacker and victim enter their paired FlexPressStart states
		/// together; a miss goes to GrabFail.
		/// </summary>
		void State_GrappleJump_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				var character = TryGrabCharacter(updateContext);

				if (character != null)
				{
					SetState<FlexPressStartState>(updateContext, false);
					character.SetState<FlexPressStartVictimState>(updateContext, false);
				}
				else
				{
					this.SetState<GrabFailState>(updateContext, false);
					return;
				}
			}
		}

		private class FlexPressStartState : State
		{

		}

		void State_FlexPressStart_BeginState(UpdateContext updateContext, State previousState)
		{
			// Uses SetAnimation with a tag set rather than ResetAnimation, unlike the other begin
			// methods.
			this.SetAnimation(new TagSet(Symbols.FlexPressStart), updateContext);
		}

		void State_FlexPressStart_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				SetState<FlexPressState>(updateContext, false);
			}
		}

		private class FlexPressState : SpecialAttackState
		{
			public override byte Points { get { return 15; } }

			public override byte BaseDamage { get { return 5; } }

			public override string Symbol { get { return Symbols.FlexPress; } }

			public override bool NoNudge
			{
				get
				{
					return true;
				}
			}
		}

		bool State_FlexPress_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return this.HeldActor is Character;
		}

		/// <summary>
		/// The victim is put into its pose only when the current state really is FlexPressState and
		/// a Character is held.
		/// </summary>
		void State_FlexPress_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.FlexPress);

			if (CurrentState is FlexPressState)
			{
				var character = this.HeldActor as Character;

				if (character != null)
				{
					// Victim State
					character.SetState<FlexPressVictimState>(updateContext, false);
				}
			}
		}

		/// <summary>
		/// hitByContinuousEffect records the held actor after the first Attack trigger, so the
		/// press deals damage and counts as a landed special once, even if later frames repeat the
		/// trigger.
		/// </summary>
		void State_FlexPress_Update(UpdateContext updateContext)
		{
			var character = this.HeldActor as Character;

			if (hitByContinuousEffect.Contains(HeldActor) == false)
			{
				if (character != null && CurrentFrame.triggers != null)
				{
					if (CurrentFrame.triggers.Contains(Symbols.Attack))
					{
						var damage = GetDamage(updateContext);

						character.TryTakeImpact(updateContext, CurrentFrame.triggers, GetAlphaMask(), character.GetAlphaMask(),
							attacker: this, damage: damage);

						this.hitByContinuousEffect.Add(character);

						TrackSpecialsLanded(updateContext);
					}
				}
			}

			if (currentAnimation.Done)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		#region Running Grab Attack

		public class GrappleRunState : AttackState, ICantRespondToOutsideInput, IIgnoreMoveList
		{
			public override string Symbol
			{
				get { return Symbols.GrappleRun; }
			}
		}

		/// <summary>
		/// Frame counter value when the run began; -1 until the first run.
		/// </summary>
		public int grappleRunStarted = -1;

		void State_GrappleRun_BeginState(UpdateContext updateContext, State previousState)
		{
			didRun = false;
			grappleRunStarted = updateContext.GameState.frameCounter;
			ResetAnimation(updateContext, Symbols.GrappleRun);
		}

		/// <summary>
		/// When RunMotionTick returns false, the target, ground and timeout checks are skipped for
		/// that frame. Only X distance is compared: a target 4 units away on X triggers the attack
		/// whatever its Z. Later SetState calls in the same update run after earlier ones.
		/// </summary>
		void State_GrappleRun_Update(UpdateContext updateContext)
		{
			var s = new Point(this.DirectionX, 0);
			if (runXReversed) s.X = -s.X;

			if (!RunMotionTick(updateContext, ref s, false))
			{
				return;
			}

			var otherCharacter = Navigation.NavigationHelpers.GetClosestViableTarget(this, updateContext);

			if (otherCharacter != null)
			{
				int xDiff = Math.Abs(otherCharacter.position.X - position.X);
				if (xDiff < 5)
				{
					SetState<GrappleRunAttackState>(updateContext, false);
				}
			}

			if (!OnGround)
			{
				SetState<Ambulator.FallingState>(updateContext, false);
			}

			// Once TimeElapsed reports 60 ticks since grappleRunStarted, the run ends as a failed
			// grab.
			if (updateContext.TimeElapsed(grappleRunStarted, durationTicks: 60))
			{
				SetState<GrabFailState>(updateContext, false);
			}
		}

		/// <summary>
		/// A missed grab here leaves the run going, unlike the GrappleRunAttack trigger, which
		/// fails the grab.
		/// </summary>
		void State_GrappleRun_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				Character otherCharacter = TryGrabCharacter(updateContext);

				if (otherCharacter != null)
				{
					SetState<GrappleRunAttackState>(updateContext, false);
				}
			}
		}

		public class GrappleRunAttackState : AttackState, IIgnoreMoveList
		{
			public override string Symbol { get { return Symbols.GrappleRunAttack; } }

			public override bool CanCancel { get { return true; } }
		}

		void State_GrappleRunAttack_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.GrappleRunAttack);
		}

		void State_GrappleRunAttack_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);
		}

		void State_GrappleRunAttack_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				Character otherCharacter = TryGrabCharacter(updateContext);

				if (otherCharacter != null)
				{
					SetState<JavelinTossState>(updateContext, false);
				}
				else
				{
					SetState<GrabFailState>(updateContext, false);
					return;
				}
			}
		}

		#endregion

		/// <summary>
		/// Not interrupted by release, so the throw continues once started.
		/// </summary>
		private class JavelinTossState : GrappleAttackState, IAmAThrowingAttack
		{
			public override byte Points { get { return 31; } }

			public override byte BaseDamage { get { return 5; } }

			public override string Symbol { get { return Symbols.JavelinToss; } }

			public override bool InterruptedByRelease
			{
				get
				{
					return false;
				}
			}
		}

		void State_JavelinToss_BeginState(UpdateContext updateContext, State previousState)
		{
			// Reused as a counter of direction presses after the toss animation finishes.
			walkFrameCounter = 0;
			ExecuteGrapple<JavelinTossVictimState>(updateContext, tagSet: new TagSet(Symbols.JavelinToss));
		}

		/// <summary>
		/// Before the animation is done, the grapple update runs every frame. Afterwards it runs
		/// only on frames where Jump or a direction went down, and the counter is incremented only
		/// then. Trace: the first such press makes the counter 1 and runs the update; the press
		/// that makes it 60 returns instead.
		/// </summary>
		void State_JavelinToss_Update(UpdateContext updateContext)
		{
			PlayerInput input = updateContext.input;

			bool directionWentDown = input.WentDown(PlayerButton.Jump) ||
				input.WentDown(PlayerButton.Up) ||
				input.WentDown(PlayerButton.Down) ||
				input.WentDown(PlayerButton.Left) ||
				input.WentDown(PlayerButton.Right);

			if (currentAnimation.Done)
			{
				if (!directionWentDown || ++walkFrameCounter >= 60)
				{
					return;
				}
			}

			State_GrappleAttack_Update(updateContext);
		}

		void State_JavelinToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// A missing held character at release turns the throw into GrabFail instead.
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var otherCharacter = HeldActor as Character;

				if (otherCharacter == null)
				{
					this.SetState<GrabFailState>(updateContext, false);
					return;
				}

				// We are definitely holding the lifted character and must throw it now.

				ReleaseHoldOn(updateContext, otherCharacter);
				// The victim is placed 20 units along X and 15 along Y from the thrower at the
				// same Z, faces the same way, and is then thrown.
				otherCharacter.position.X = position.X + 20;
				otherCharacter.position.Y = position.Y + 15;
				otherCharacter.position.Z = position.Z;

				otherCharacter.facingLeft = facingLeft;

				ThrowCharacterLikeCannonBallNoBounce(updateContext, otherCharacter,
					GetDamage(updateContext));
			}
		}

		#endregion

		/// <summary>
		/// Set to true only by CreateClone in this class.
		/// </summary>
		bool ICanBeCloned.IsClone { get; set; }
	}
}
