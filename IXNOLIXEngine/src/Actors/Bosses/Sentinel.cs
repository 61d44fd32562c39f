/*
 * Defines a boss fighter whose moves are declared once in a static move table and carried out by
 * per-state handler methods and nested state classes. SetupMoveTable maps button inputs, movement
 * flags and, for some moves, a required prior state to nested state types. Paired
 * State_*_MoveCondition methods split each Front and Behind variant on facingLeft. BeginState,
 * Update and AnimationTriggers handlers play animations, run grapples, throw held characters and
 * spawn Burp projectiles. The only per-instance field added here is canTwirlKick, which is cleared
 * when a twirl kick begins and set again on landing. The nested classes carry each move's damage,
 * animation symbol and behaviour flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.UI;
using static IXNOLIX.Engine.Actors.Ambulator;
using static IXNOLIX.Engine.Actors.Character;
using static IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Bosses
{
	/// <summary>
	/// Implements IDontSpeak, and as a boss it cues no defeat dialogue of its own. All move data is
	/// shared across instances through the static moveTable.
	/// </summary>
	public sealed class Sentinel : Character, IDontSpeak
	{
		/// <summary>
		/// Reports CharacterType.Sentinel whichever constructor built the instance.
		/// </summary>
		public override CharacterType Type { get { return CharacterType.Sentinel; } }

		/// <summary>
		/// Gates TwirlKick. It starts true, so the first airborne twirl is allowed.
		/// State_TwirlKick_BeginState clears it and State_Landing_BeginState sets it again, so at
		/// most one twirl kick can begin between two landings.
		/// </summary>
		private bool canTwirlKick = true;

		#region Construction

		public Sentinel(AnimationSet animationSet) : base(animationSet) { }

		public Sentinel(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		/// <summary>
		/// Builds the actor through CharacterFactory.Boss with the sentinelBlue definition from the
		/// game state's definitions. It then sets IdleState before returning, so the caller
		/// receives an actor already in a defined state.
		/// </summary>
		public static Sentinel CreateBoss(
			UpdateContext updateContext,
			Position position,
			Team team)
		{
			Sentinel sentinel = CharacterFactory.Boss<Sentinel>(
				updateContext,
				position,
				team,
				updateContext.GameState.definitions.sentinelBlue
			);
			sentinel.SetState<IdleState>(updateContext, false);
			return sentinel;
		}

		#endregion // Construction

		#region Methods

		/// <summary>
		/// Defeat dialogue comes from the base class only when the Sentinel is not a boss. When
		/// IsBoss is true, nothing is cued here.
		/// </summary>
		protected override void CueDefeatedDialogue(UpdateContext updateContext)
		{
			if (!IsBoss)
				base.CueDefeatedDialogue(updateContext);
		}

		/// <summary>
		/// A single table shared by every Sentinel. It is written through the MoveTableBuilder's
		/// out parameter in SetupMoveTable and returned unchanged by GetMoveTable.
		/// </summary>
		private static MoveTable moveTable;

		/// <summary>
		/// Returns whatever SetupMoveTable stored in the static field; no per-instance copy is made
		/// here.
		/// </summary>
		public override MoveTable GetMoveTable() { return moveTable; }

		/// <summary>
		/// Fills moveTable in this order: the standard moves, then the grapple and hair-throw
		/// inputs under GrappleFront, then the LandingState-bound specials, then the grounded,
		/// running and airborne sequencers. Most moves come as Front/Behind state pairs, and the
		/// paired move conditions below decide which member applies for the current facing.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<Sentinel> builder = new MoveTableBuilder<Sentinel>(out moveTable);

			MoveTableAddStandardMoves<Sentinel>(builder);

			// Grapple.
			builder.Add<GrappleKickbackFrontState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			builder.Add<GrappleKickbackBehindState>(MoveFlags.GrappleFront, PlayerButton.Kick);
			builder.Add<GrappleKneeFrontState>(MoveFlags.GrappleFront, PlayerButton.Kick);
			builder.Add<GrappleKneeBehindState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			// Combine joins a direction with an attack button. Down+Kick registers the front elbow
			// and Down+Punch the behind one, and Up does the same for the pop kicks.
			builder.Add<GrappleElbowFrontState>(MoveFlags.GrappleFront, Combine(PlayerButton.Down, PlayerButton.Kick));
			builder.Add<GrappleElbowBehindState>(MoveFlags.GrappleFront, Combine(PlayerButton.Down, PlayerButton.Punch));
			builder.Add<GrapplePopKickFrontState>(MoveFlags.GrappleFront, Combine(PlayerButton.Up, PlayerButton.Kick));
			builder.Add<GrapplePopKickBehindState>(MoveFlags.GrappleFront, Combine(PlayerButton.Up, PlayerButton.Punch));
			// Hair throws.
			builder.Add<HairThrowBackwardsFrontState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Punch));
			builder.Add<HairThrowBackwardsBehindState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Kick));
			builder.Add<HairThrowForwardsFrontState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Punch));
			builder.Add<HairThrowForwardsBehindState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Kick));
			// These super uppercut and rising knee entries accept grounded, airborne or running
			// flags, and each passes LandingState as fromState.
			builder.Add<SuperUppercutFrontState>(
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running,
				PlayerButton.Kick, fromState: typeof(LandingState));
			builder.Add<SuperUppercutBehindState>(
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running,
				PlayerButton.Punch, fromState: typeof(LandingState));
			builder.Add<RisingKneeForwardsState>(
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running,
				Combine(PlayerButton.Right, PlayerButton.Punch, PlayerButton.Kick), fromState: typeof(LandingState));
			// This registers the same input again with AiRepeatAction. That entry starts from
			// RisingKneeLandState instead of LandingState.
			builder.Add<RisingKneeForwardsState>(
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running | MoveFlags.AiRepeatAction,
				Combine(PlayerButton.Right, PlayerButton.Punch, PlayerButton.Kick), fromState: typeof(RisingKneeLandState));
			// Mirrors the forwards pair with Left instead of Right.
			// State_RisingKneeBackwards_BeginState turns the Sentinel around after the
			// special-attack setup.
			builder.Add<RisingKneeBackwardsState>(
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running,
				Combine(PlayerButton.Left, PlayerButton.Punch, PlayerButton.Kick), fromState: typeof(LandingState));
			builder.Add<RisingKneeBackwardsState>(
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running | MoveFlags.AiRepeatAction,
				Combine(PlayerButton.Left, PlayerButton.Punch, PlayerButton.Kick), fromState: typeof(RisingKneeLandState));


			// Ground attacks.
			MoveSequencer<Sentinel> grounded = builder.CreateSequencer(MoveFlags.Grounded, priorMoveIndex: 255);
			// Chained Sequence calls build a Jab, Cross, Uppercut series on one button. Kick
			// drives the Front chain and Punch the Behind chain, and the facing conditions choose
			// the side.
			grounded.Sequence<JabPunchFrontState>(PlayerButton.Kick)
				.Sequence<CrossPunchFrontState>(PlayerButton.Kick)
				.Sequence<UppercutFrontState>(PlayerButton.Kick);
			grounded.Sequence<JabPunchBehindState>(PlayerButton.Punch)
				.Sequence<CrossPunchBehindState>(PlayerButton.Punch)
				.Sequence<UppercutBehindState>(PlayerButton.Punch);
			// The back kick reverses the jab chain's button pairing: Punch for Front and Kick for
			// Behind.
			grounded.Sequence<BackKickFrontState>(PlayerButton.Punch);
			grounded.Sequence<BackKickBehindState>(PlayerButton.Kick);
			// Burp is a single entry on Special. State_Burp_MoveCondition blocks it while this
			// Sentinel already owns a Burp among the game's actors.
			grounded.Sequence<BurpState>(PlayerButton.Special);

			// Running attacks.
			MoveSequencer<Sentinel> running = builder.CreateSequencer(MoveFlags.Running, priorMoveIndex: 255);
			// Running moves keep the same pairing as the grounded ones: Kick for the front
			// uppercut and Punch for the front back kick.
			running.Sequence<RunningUppercutFrontState>(PlayerButton.Kick);
			running.Sequence<RunningUppercutBehindState>(PlayerButton.Punch);
			running.Sequence<RunningBackKickFrontState>(PlayerButton.Punch);
			running.Sequence<RunningBackKickBehindState>(PlayerButton.Kick);

			// Aerial attacks.
			MoveSequencer<Sentinel> airborne = builder.CreateSequencer(MoveFlags.Airborne, priorMoveIndex: 255);
			airborne.Sequence<JumpKickFrontState>(PlayerButton.Kick);
			airborne.Sequence<JumpKickBehindState>(PlayerButton.Punch);
			airborne.Sequence<JumpBackKickFrontState>(PlayerButton.Punch);
			airborne.Sequence<JumpBackKickBehindState>(PlayerButton.Kick);
			// The twirl kick needs Punch and Kick together and has no Front/Behind split. Its only
			// condition is canTwirlKick.
			airborne.Sequence<TwirlKickState>(Combine(PlayerButton.Punch, PlayerButton.Kick));

			// moveTable was assigned through the builder's out parameter at the top, so this
			// returns that same shared instance.
			return moveTable;
		}

		#region Standing Attacks

		/// <summary>
		/// Every Front condition in this class returns !facingLeft and every Behind condition
		/// returns facingLeft. So for a given facing exactly one member of each pair is allowed,
		/// and flipping facingLeft swaps which one.
		/// </summary>
		private bool State_JabPunchFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_JabPunchBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		/// <summary>
		/// Both jab variants play the SentinelJabPunch animation through ResetAnimation.
		/// </summary>
		private void State_JabPunch_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.SentinelJabPunch);
		}

		private bool State_CrossPunchFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_CrossPunchBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_CrossPunch_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.SentinelCrossPunch);
		}

		private bool State_UppercutFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_UppercutBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_Uppercut_BeginState(UpdateContext updateContext, State previousState)
		{
			// The uppercut, last step of the grounded chain, uses the SentinelUppercut animation.
			ResetAnimation(updateContext, Symbols.SentinelUppercut);
		}

		#endregion // Standing Attacks

		#region Running Attacks

		private bool State_RunningUppercutFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_RunningUppercutBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		/// <summary>
		/// Hands the current state to SlideStopWithAnimation with the SentinelUppercut animation.
		/// The cast throws if CurrentState is not a RunningAttackState.
		/// </summary>
		private void State_RunningUppercut_BeginState(UpdateContext updateContext, State previousState)
		{
			SlideStopWithAnimation(updateContext, (RunningAttackState)CurrentState, Symbols.SentinelUppercut);
		}

		private bool State_RunningBackKickFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_RunningBackKickBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		/// <summary>
		/// Runs the base running-attack cleanup first and only then flips facingLeft. The base
		/// logic therefore sees the facing the kick was performed in, and the Sentinel leaves the
		/// state facing the other way.
		/// </summary>
		private void State_RunningBackKick_EndState(UpdateContext updateContext, State nextState)
		{
			base.State_RunningAttack_EndState(updateContext, nextState);
			facingLeft = !facingLeft;
		}

		#endregion // Running Attacks

		#region Grapple Attacks

		private bool State_GrappleKneeFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_GrappleKneeBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_GrappleKnee_BeginState(UpdateContext updateContext, State previousState)
		{
			// Starts the grapple, putting the held victim into GrappleKneeVictimState under the
			// SentinelGrappleKnee tag.
			this.ExecuteGrapple<GrappleKneeVictimState>(updateContext, new TagSet(Symbols.SentinelGrappleKnee));
		}

		private bool State_GrappleElbowFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_GrappleElbowBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_GrappleElbow_BeginState(UpdateContext updateContext, State previousState)
		{
			// Same grapple pattern as the knee, with ElbowSmashVictimState for the victim.
			this.ExecuteGrapple<ElbowSmashVictimState>(updateContext, new TagSet(Symbols.SentinelGrappleElbow));
		}

		private bool State_GrappleKickbackFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_GrappleKickbackBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_GrappleKickback_BeginState(UpdateContext updateContext, State previousState)
		{
			ExecuteGrapple<GrappleKickbackVictimState>(updateContext, new TagSet(Symbols.SentinelGrappleKickBack));
		}

		/// <summary>
		/// Runs each update while the kickback lasts. It tests the current frame's triggers for
		/// hits, and once the animation is done it returns both fighters to the hold.
		/// </summary>
		private void State_GrappleKickback_Update(UpdateContext updateContext)
		{
			Character victim = HeldActor as Character;
			// HeldActor may be null or something other than a Character. Either way the kickback
			// cannot go on, so control passes to ReplaceWithGeneralStateOrJump and the rest of the
			// update is skipped.
			if (victim == null)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
				return;
			}

			TryHitSomething(updateContext, CurrentFrame.triggers, false, false);

			if (currentAnimation.Done)
			{
				// Sets the victim's state before the Sentinel's own, putting the victim into
				// PassiveGrabbedState and the Sentinel into PassiveGrabCharacterState.
				victim.SetState<PassiveGrabbedState>(updateContext);
				SetState<PassiveGrabCharacterState>(updateContext);
			}
		}

		#region Grapple Attacks (Hair Throws)

		private bool State_GrapplePopKickFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_GrapplePopKickBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		protected void State_GrapplePopKick_BeginState(UpdateContext updateContext, State previousState)
		{
			// Pop kick grapple, putting the victim into GrapplePopKickVictimState.
			ExecuteGrapple<GrapplePopKickVictimState>(updateContext, new TagSet(Symbols.SentinelGrapplePopKick));
		}

		private bool State_HairThrowBackwardsFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private void State_HairThrowBackwardsFront_BeginState(UpdateContext updateContext, State previousState)
		{
			State_HairThrow_BeginState(updateContext, previousState);
		}

		private bool State_HairThrowBackwardsBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_HairThrowBackwardsBehind_BeginState(UpdateContext updateContext, State previousState)
		{
			State_HairThrow_BeginState(updateContext, previousState);
		}

		/// <summary>
		/// Forwards throws flip facingLeft before the shared grapple start, so the throw begins
		/// with the Sentinel turned around. The backwards variants keep their facing.
		/// </summary>
		private void State_HairThrowForwardsFront_BeginState(UpdateContext updateContext, State previousState)
		{
			facingLeft = !facingLeft;
			State_HairThrow_BeginState(updateContext, previousState);
		}

		private void State_HairThrowForwardsBehind_BeginState(UpdateContext updateContext, State previousState)
		{
			facingLeft = !facingLeft;
			State_HairThrow_BeginState(updateContext, previousState);
		}

		/// <summary>
		/// Shared by all four hair-throw begin handlers. It grapples the held actor into
		/// HairThrowVictimState under the HairThrow tag.
		/// </summary>
		private void State_HairThrow_BeginState(UpdateContext updateContext, State previousState)
		{
			ExecuteGrapple<HairThrowVictimState>(updateContext, new TagSet(Symbols.HairThrow));
		}

		/// <summary>
		/// Acts only on the ThrowRelease trigger. If no Character is held at that moment, the move
		/// becomes GrabFailState; otherwise the victim is released, repositioned relative to the
		/// Sentinel and thrown.
		/// </summary>
		private void State_HairThrow_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Character held = HeldActor as Character;
				if (held == null)
				{
					SetState<GrabFailState>(updateContext);
					return;
				}

				// The hold is released before the position is rewritten and the throw applied.
				ReleaseHoldOn(updateContext, held);

				// Places the victim 20 units along -DirectionX from the Sentinel, 17 higher in Y
				// and 1 further in Z. For example, with DirectionX 1 and position.X 100, the
				// victim's X becomes 80, on the side opposite DirectionX.
				held.position.X = position.X + 20 * -DirectionX;
				held.position.Y = position.Y + 17;
				held.position.Z = position.Z + 1;

				// Damage comes from GetDamage. The three numeric arguments are passed through
				// unchanged, and ThrowFlags.CallerSetsState is given, with the victim's state then
				// set on the next line.
				ThrowCharacter(
					updateContext,
					held,
					GetDamage(updateContext),
					-1536,
					1024,
					0,
					flags: ThrowFlags.CallerSetsState
				);

				// Overrides the victim's state right after the throw, passing true.
				held.SetState<BallisticNoBounceCannonballVictimState>(updateContext, true);
			}
		}

		#endregion // Grapple Attacks (Hair Throws)

		#endregion // Grapple Attacks

		#region Other Ground Attacks

		private bool State_BackKickFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_BackKickBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private void State_BackKick_BeginState(UpdateContext updateContext, State previousState)
		{
			// Both back kick variants play SentinelBackKick.
			ResetAnimation(updateContext, Symbols.SentinelBackKick);
		}

		#endregion // Other Ground Attacks

		#region Air Attacks

		private bool State_JumpKickFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_JumpKickBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		private bool State_JumpBackKickFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_JumpBackKickBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		/// <summary>
		/// Keeps the base landing behaviour and then re-arms the twirl. Example: jump and twirl
		/// (flag false), a second twirl is refused, land (flag true again).
		/// </summary>
		protected override void State_Landing_BeginState(UpdateContext updateContext, State previousState)
		{
			base.State_Landing_BeginState(updateContext, previousState);
			canTwirlKick = true;
		}

		private bool State_TwirlKick_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return canTwirlKick;
		}

		/// <summary>
		/// Clearing canTwirlKick here, rather than in the condition, means the lock takes effect
		/// only once the move actually begins.
		/// </summary>
		private void State_TwirlKick_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.SentinelTwirlKick);
			canTwirlKick = false;

			// If this move is started from a LandingState, the lack of velocity reset will cause them
			// to ascend multiple pixels.
			velocityY.Reset();
		}

		#endregion // Air Attacks

		#region Special Attacks

		private bool State_SuperUppercutFront_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !facingLeft;
		}

		private bool State_SuperUppercutBehind_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return facingLeft;
		}

		/// <summary>
		/// Runs the shared special-attack start before flipping facingLeft, so that setup works
		/// with the facing held when the input arrived.
		/// </summary>
		private void State_RisingKneeBackwards_BeginState(UpdateContext updateContext, State previousState)
		{
			State_SpecialAttack_BeginState(updateContext, previousState);
			facingLeft = !facingLeft;
		}

		/// <summary>
		/// Blocks the rising knee while the current state implements IAmBeingKnockedDown; any other
		/// state passes.
		/// </summary>
		private bool State_RisingKnee_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			return !(CurrentState is IAmBeingKnockedDown);
		}

		/// <summary>
		/// Scans every actor and returns false as soon as it finds a Burp whose Owner is this
		/// Sentinel. A new Burp move cannot start until the earlier one is gone from the actor
		/// list; with no such Burp the result is true.
		/// </summary>
		private bool State_Burp_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			foreach (Actor actor in updateContext.GameState.actors)
				if (actor is Burp && ((Burp)actor).Owner == this)
					return false;

			return true;
		}

		/// <summary>
		/// On ThrowRelease it spawns a Burp owned by this Sentinel and given its BurpState. That
		/// ownership is what State_Burp_MoveCondition checks.
		/// </summary>
		private void State_Burp_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
				updateContext.Spawn(new Burp(updateContext, this, GetState<BurpState>(), 15, 15));
		}

		#endregion // Special Attacks

		#region Move States

		#region Standing Attacks

		/// <summary>
		/// Base jab data is 2 damage with the SentinelJabPunch symbol. The Front and Behind
		/// subclasses add only IIgnoreMoveList, so both sides share these values, and the same
		/// pattern holds for every pair below.
		/// </summary>
		private class JabPunchState : AttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelJabPunch; } }
		}

		private class JabPunchFrontState : JabPunchState, IIgnoreMoveList
		{
		}

		private class JabPunchBehindState : JabPunchState, IIgnoreMoveList
		{
		}

		private class CrossPunchState : AttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelCrossPunch; } }
		}

		private class CrossPunchFrontState : CrossPunchState, IIgnoreMoveList
		{
		}

		private class CrossPunchBehindState : CrossPunchState, IIgnoreMoveList
		{
		}

		/// <summary>
		/// The uppercut deals 5, against 2 for the jab and the cross before it in the chain.
		/// </summary>
		private class UppercutState : AttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelUppercut; } }
		}

		private class UppercutFrontState : UppercutState, IIgnoreMoveList
		{
		}

		private class UppercutBehindState : UppercutState, IIgnoreMoveList
		{
		}

		#endregion // Standing Attacks

		#region Running Attacks

		/// <summary>
		/// Both running attacks, the uppercut and the back kick, deal 5.
		/// </summary>
		private class RunningUppercutState : RunningAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelRunningUppercut; } }
		}

		private class RunningUppercutFrontState : RunningUppercutState, IIgnoreMoveList
		{
		}

		private class RunningUppercutBehindState : RunningUppercutState, IIgnoreMoveList
		{
		}

		private class RunningBackKickState : RunningAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelRunningBackKick; } }
		}

		private class RunningBackKickFrontState : RunningBackKickState, IIgnoreMoveList
		{
		}

		private class RunningBackKickBehindState : RunningBackKickState, IIgnoreMoveList
		{
		}

		#endregion // Running Attacks

		#region Grapple Attacks

		/// <summary>
		/// GrappleKnee returns false for ReleaseWhenDone, while the elbow and pop kick states
		/// return true.
		/// </summary>
		private class GrappleKneeState : GrappleAttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelGrappleKnee; } }
			public override bool ReleaseWhenDone { get { return false; } }
		}

		private class GrappleKneeFrontState : GrappleKneeState, IIgnoreMoveList
		{
		}

		private class GrappleKneeBehindState : GrappleKneeState, IIgnoreMoveList
		{
		}

		private class GrappleElbowState : GrappleAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelGrappleElbow; } }
			public override bool ReleaseWhenDone { get { return true; } }
		}

		private class GrappleElbowFrontState : GrappleElbowState, IIgnoreMoveList
		{
		}

		private class GrappleElbowBehindState : GrappleElbowState, IIgnoreMoveList
		{
		}

		/// <summary>
		/// Also implements IAmASecondaryAttack. ReverseAfterCompleting is a plain property
		/// returning false, not an override.
		/// </summary>
		private class GrappleKickbackState : GrappleAttackState, IAmASecondaryAttack
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelGrappleKickBack; } }
			public bool ReverseAfterCompleting { get { return false; } }
		}

		private class GrappleKickbackFrontState : GrappleKickbackState, IIgnoreMoveList
		{
		}

		private class GrappleKickbackBehindState : GrappleKickbackState, IIgnoreMoveList
		{
		}

		private class GrapplePopKickState : GrappleAttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelGrapplePopKick; } }
			public override bool ReleaseWhenDone { get { return true; } }
		}

		private class GrapplePopKickFrontState : GrapplePopKickState, IIgnoreMoveList
		{
		}

		private class GrapplePopKickBehindState : GrapplePopKickState, IIgnoreMoveList
		{
		}

		/// <summary>
		/// Implements IAmAThrowingAttack and returns false for InterruptedByRelease. The victim is
		/// released by State_HairThrow_AnimationTriggers at the ThrowRelease trigger.
		/// </summary>
		private class HairThrowState : GrappleAttackState, IAmAThrowingAttack
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.HairThrow; } }
			public override bool InterruptedByRelease { get { return false; } }
		}

		private class HairThrowBackwardsFrontState : HairThrowState, IIgnoreMoveList
		{
		}

		private class HairThrowBackwardsBehindState : HairThrowState, IIgnoreMoveList
		{
		}

		private class HairThrowForwardsFrontState : HairThrowState, IIgnoreMoveList
		{
		}

		private class HairThrowForwardsBehindState : HairThrowState, IIgnoreMoveList
		{
		}

		#endregion // Grapple Attacks

		#region Other Ground Attacks

		private class BackKickState : AttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelBackKick; } }
		}

		private class BackKickFrontState : BackKickState, IIgnoreMoveList
		{
		}

		private class BackKickBehindState : BackKickState, IIgnoreMoveList
		{
		}

		#endregion // Other Ground Attacks

		#region Air Attacks

		/// <summary>
		/// The jump kick deals 2 and the jump back kick 5.
		/// </summary>
		private class JumpKickState : AirAttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelJumpKick; } }
		}

		private class JumpKickFrontState : JumpKickState, IIgnoreMoveList
		{
		}

		private class JumpKickBehindState : JumpKickState, IIgnoreMoveList
		{
		}

		private class JumpBackKickState : AirAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelJumpBackKick; } }
		}

		private class JumpBackKickFrontState : JumpBackKickState, IIgnoreMoveList
		{
		}

		private class JumpBackKickBehindState : JumpBackKickState, IIgnoreMoveList
		{
		}

		/// <summary>
		/// Gives 0 points and 2 damage and can be cancelled. Gravity and horizontal motion are both
		/// switched off for this state, and its begin handler also resets velocityY.
		/// </summary>
		private class TwirlKickState : SpecialAirAttackState
		{
			public override byte Points { get { return 0; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SentinelTwirlKick; } }
			public override bool CanCancel { get { return true; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool ApplyHorizontalMotion { get { return false; } }
		}

		#endregion // Air Attacks

		#region Special Attacks

		/// <summary>
		/// Gives 0 points and 5 damage and can be cancelled; it is reached only through the
		/// LandingState-bound entries.
		/// </summary>
		private class SuperUppercutState : SpecialAttackState
		{
			public override byte Points { get { return 0; } }
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.SentinelSuperUppercut; } }
			public override bool CanCancel { get { return true; } }
		}

		private class SuperUppercutFrontState : SuperUppercutState, IIgnoreMoveList
		{
		}

		private class SuperUppercutBehindState : SuperUppercutState, IIgnoreMoveList
		{
		}

		/// <summary>
		/// First of three split states. The rising part turns gravity off and names
		/// SentinelRisingKneeFall as its FallingSymbol, and RisingKneeFallState turns gravity on
		/// and names SentinelRisingKneeLand. RisingKneeLandState, which ends the chain, is the
		/// fromState for the AiRepeatAction entries.
		/// </summary>
		private class RisingKneeState : SplitSpecialAttackState, IProtoAttack
		{
			public override byte Points { get { return 0; } }
			public override byte BaseDamage { get { return 5; } }
			public override bool ApplyGravity { get { return false; } }
			public override string Symbol { get { return Symbols.SentinelRisingKnee; } }
			public override string FallingSymbol { get { return Symbols.SentinelRisingKneeFall; } }
		}

		private class RisingKneeForwardsState : RisingKneeState, IIgnoreMoveList
		{
		}

		private class RisingKneeBackwardsState : RisingKneeState, IIgnoreMoveList
		{
		}

		private class RisingKneeFallState : SplitSpecialAttackFallState, IProtoAttack
		{
			public override string Symbol { get { return Symbols.SentinelRisingKneeFall; } }
			public override string LandingSymbol { get { return Symbols.SentinelRisingKneeLand; } }
			public override bool ApplyGravity { get { return true; } }
		}

		private class RisingKneeLandState : SplitSpecialAttackLandState, IProtoAttack
		{
			public override string Symbol { get { return Symbols.SentinelRisingKneeLand; } }
		}

		/// <summary>
		/// Public, unlike the other move states. The Burp spawn handler passes
		/// GetState&lt;BurpState&gt;() to each projectile.
		/// </summary>
		public class BurpState : SpecialAttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 0; } }
			public override string Symbol { get { return Symbols.Burp; } }
			public override bool CanCancel { get { return true; } }
		}

		#endregion // Special Attacks

		#endregion // Move States

		#endregion // Methods
	}
}
