/*
 * Defines the Abobo boss fighter: a Character whose attacks are small nested state classes, each
 * naming an animation symbol and base damage, with matching
 * State_<Name>_BeginState/Update/EndState/AnimationTriggers methods that carry that state's
 * behaviour. SetupMoveTable maps button inputs to those states for grounded, running, airborne,
 * grapple and charge situations and stores the result in a static table that GetMoveTable returns.
 * Factory methods choose the animation set (white, green, black or clone), and GetAboboType maps
 * the set back to a colour for achievement tracking on death. The Gigaton Mega Breaker is a chain
 * of states: a grab attempt leads to a drop, then a fall until the ground is reached, then a
 * landing that deals the damage and releases the victim.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Bosses {
	public sealed class Abobo : Character, ICanBeCloned, IAmLikeABoss {
		public override CharacterType Type {
			get { return CharacterType.Abobo; }
		}

		static MoveTable moveTable;

		#region InnerTypes

		/// <summary>
		/// The nested classes carry no logic of their own: each sets the animation symbol and base
		/// damage, and the inherited base class decides how the attack behaves.
		/// </summary>
		class HaymakerState : AttackState {
			public override string Symbol { get { return Symbols.HaymakerLeft; } }
			public override byte BaseDamage { get { return 5; } }
		}

		class BigBootState : AttackState {
			public override string Symbol { get { return Symbols.BigBoot; } }
			public override byte BaseDamage { get { return 5; } }
		}

		class NaildriverState : AttackState {
			public override string Symbol { get { return Symbols.Naildriver; } }
			public override byte BaseDamage { get { return 2; } }
		}

		public class ThunderClapState : SpecialAttackState {
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
			public override string Symbol { get { return Symbols.ThunderClap; } }
		}

		class RunningShoulderTackleState : RunningAttackState {
			public override string Symbol { get { return Symbols.RunningShoulderTackle; } }
			public override byte BaseDamage { get { return 5; } }
		}

		class RunningSlapState : RunningAttackState {
			public override string Symbol { get { return Symbols.RunningSlap; } }
			public override byte BaseDamage { get { return 2; } }
		}

		class BodySplashState : AirAttackState {
			public override string Symbol { get { return Symbols.BodySplash; } }
			public override byte BaseDamage { get { return 5; } }
		}

		/// <summary>
		/// Marked as a throwing attack through IAmAThrowingAttack, in addition to being a grapple
		/// attack.
		/// </summary>
		class AtomicThrowState : GrappleAttackState, IAmAThrowingAttack {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.AtomicThrow; } }
		}

		class AboreStunnerState : GrappleAttackState {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.AboreStunner; } }
		}

		class GigatonMegaBreakerState : SpecialAttackState {
			public override string Symbol { get { return Symbols.GigatonMegaBreaker; } }
			public override byte BaseDamage { get { return 10; } }
			public override byte Points { get { return 15; } }
			/// <summary>
			/// Gravity is switched off for the breaker's opening leap, so Abobo's height is left to
			/// the animation and not pulled down while the grab is tried.
			/// </summary>
			public override bool ApplyGravity { get { return false; } }
		}

		/// <summary>
		/// The drop, fall and land classes form one split move: FallingSymbol and LandingSymbol
		/// link each part to the next.
		/// </summary>
		class GigatonMegaBreakerDropState : GrappleAttackState, IAmASplitMoveStart, IIgnoreMoveList {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.GigatonMegaBreakerDrop; } }
			public string FallingSymbol { get { return Symbols.GigatonMegaBreakerDropFall; } }
		}

		class GigatonMegaBreakerDropFallState : GrappleAttackState, IAmASplitMoveFall, IIgnoreMoveList {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.GigatonMegaBreakerDropFall; } }
			public string LandingSymbol { get { return Symbols.GigatonMegaBreakerDropLand; } }
		}

		class GigatonMegaBreakerDropLandState : GrappleAttackState, IIgnoreMoveList {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.GigatonMegaBreakerDropLand; } }
			/// <summary>
			/// The landing keeps going even if the hold is released, so the final ThrowRelease
			/// trigger still reaches the landing code.
			/// </summary>
			public override bool InterruptedByRelease { get { return false; } }
		}

		class CrowdControlState : SpecialAttackState {
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
			public override string Symbol { get { return Symbols.CrowdControl; } }
			public override bool CanCancel { get { return true; } }
		}

		#endregion

		/// <summary>
		/// Set to true only by CreateClone.
		/// </summary>
		public bool IsClone { get; set; }

		/// <summary>
		/// Chooses which haymaker animation plays next; it starts false, so the first haymaker
		/// plays the right-hand animation.
		/// </summary>
		bool haymakerLeft;
		AboreStunnerHit aboreStunnerHit;

		/// <summary>
		/// Builds from an animation set only and sets no state, unlike the constructor below, which
		/// starts in IdleState.
		/// </summary>
		public Abobo(AnimationSet animationSet) : base(animationSet) { }

		public Abobo(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			SetState<IdleState>(updateContext);
		}

		/// <summary>
		/// Compares the animation set by reference with the three defined Abobo sets; any other
		/// set, such as the aboclone set given to clones by CreateClone, returns null unless it is
		/// the same object as one of the three.
		/// </summary>
		public AboboType? GetAboboType(UpdateContext updateContext) {
			if (animationSet == updateContext.Definitions.abobo) return AboboType.White;
			if (animationSet == updateContext.Definitions.abobro) return AboboType.Black;
			if (animationSet == updateContext.Definitions.abogreen) return AboboType.Green;
			return null;
		}

		public static Abobo CreateClone(UpdateContext updateContext, Position position) {
			// Clones are unnamed, AI-driven with the Combat controller, and fight on Team.Player2.
			Abobo boss = CharacterFactory.Character<Abobo>(updateContext, position, NamingType.None, ControllerType.Combat, Team.Player2, updateContext.GameState.definitions.aboclone);
			boss.IsClone = true;
			return boss;
		}

		public static Abobo CreateBoss(UpdateContext updateContext, Position position, Team team = Team.Evil) {
			return CharacterFactory.Boss<Abobo>(updateContext, position, team, updateContext.GameState.definitions.abobo);
		}

		public static Abobo Create(UpdateContext updateContext, Position position, AboboType aboboType, ControllerType controllerType, Team team) {
			AnimationSet animationSet;

			switch (aboboType) {
				case AboboType.White:
					animationSet = updateContext.Definitions.abobo;
					break;

				case AboboType.Green:
					animationSet = updateContext.Definitions.abogreen;
					break;

				case AboboType.Black:
					animationSet = updateContext.Definitions.abobro;
					break;

				default:
					// Any AboboType value other than the three handled colours throws here instead
					// of building a character with no animation set.
					throw new ArgumentOutOfRangeException("aboboType", aboboType, null);
			}

			return CharacterFactory.Character<Abobo>(updateContext, position, NamingType.Canonical, controllerType, team, animationSet);
		}

		#region State_Talking
		void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(Symbols.Idle, updateContext);
		}
		#endregion

		/// <summary>
		/// 3 * 30 = 90, the same hold time passed to AddChargeMove for ThunderClapState in
		/// SetupMoveTable.
		/// </summary>
		protected override int ChargePunchTime {
			get { return 3 * 30; }
		}

		protected override void AfterDeath(UpdateContext updateContext) {
			base.AfterDeath(updateContext);
			// Both values must be non-null before the defeat is recorded; GetAboboType may still
			// pass null as the type.
			if (lastDamageSource != null && updateContext.achievementTracker != null) {
				updateContext.achievementTracker.RegisterAboboDefeated(lastDamageSource.GetPlayerIndex(), GetAboboType(updateContext));
			}
		}

		#region State_Entrance
		void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// To deal with bosses being created in the previous player's Plane:
			position.X += 3;
			position.Y -= 12;

			SetAnimation(Symbols.Entrance, updateContext);
		}

		void State_Entrance_Update(UpdateContext updateContext) {
			if (currentAnimation.Done) {
				GoToGeneralState(updateContext);
			}
		}

		void State_Entrance_EndState(UpdateContext updateContext, StateProvider.State nextState) { }

		#endregion

		/// <summary>
		/// Returns null until SetupMoveTable has run, because the table is only assigned through
		/// the builder's out parameter.
		/// </summary>
		public override MoveTable GetMoveTable() { return moveTable; }

		static MoveTable SetupMoveTable() {
			var builder = new MoveTableBuilder<Abobo>(out moveTable);

			MoveTableAddStandardMoves(builder);

			// Grapple moves: Punch while holding from the front throws, Kick while holding from
			// behind stuns.
			builder.Add<AtomicThrowState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			builder.Add<AboreStunnerState>(MoveFlags.GrappleBack, PlayerButton.Kick);

			var groundedSequencer = builder.CreateSequencer(MoveFlags.Grounded);
			// The two-button Up+Special and Down+Special sequences are registered before the
			// single-button Punch and Kick ones.
			groundedSequencer.Sequence<GigatonMegaBreakerState>(PlayerButton.Up, PlayerButton.Special);
			groundedSequencer.Sequence<CrowdControlState>(PlayerButton.Down, PlayerButton.Special);
			groundedSequencer.Sequence<HaymakerState>(PlayerButton.Punch);
			groundedSequencer.Sequence<BigBootState>(PlayerButton.Kick);

			var runningSequencer = builder.CreateSequencer(MoveFlags.Running);
			runningSequencer.Sequence<RunningSlapState>(PlayerButton.Punch);
			runningSequencer.Sequence<RunningShoulderTackleState>(PlayerButton.Kick);

			var airborneSequencer = builder.CreateSequencer(MoveFlags.Airborne);
			// In the air, Punch and Kick both lead to the body splash.
			airborneSequencer.Sequence<BodySplashState>(PlayerButton.Punch);
			airborneSequencer.Sequence<BodySplashState>(PlayerButton.Kick);

			// Holding Punch on the ground for 90 gives the Thunder Clap.
			builder.AddChargeMove<ThunderClapState>(MoveFlags.Grounded, PlayerButton.Punch, 3 * 30);

			return moveTable;
		}

		#region State_Haymaker

		void State_Haymaker_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// Haymaker turns into Naildriver when the closest viable target is winded, tired or
			// downed; with no target, or any other target state, the normal haymaker plays.
			var closestViableTarget = NavigationHelpers.GetClosestViableTarget(this, updateContext);

			if (closestViableTarget != null) {
				if (closestViableTarget.CurrentState is WindedState || closestViableTarget.CurrentState is TiredState || closestViableTarget.CurrentState is IAmDowned) {
					// Returning here skips the haymaker animation, so the Naildriver state picks
					// its own.
					SetState<NaildriverState>(updateContext);
					return;
				}
			}

			ResetAnimation(updateContext, haymakerLeft ? Symbols.HaymakerLeft : Symbols.HaymakerRight);
		}

		void State_Haymaker_Update(UpdateContext updateContext) {
			State_Attack_Update(updateContext);
		}

		void State_Haymaker_EndState(UpdateContext updateContext, StateProvider.State nextState) {
			State_Attack_EndState(updateContext, nextState);

			// Flipping on every exit alternates left and right haymakers: false gives right, then
			// left, then right again.
			haymakerLeft = !haymakerLeft;
		}
		#endregion
		#region State_BigBootState
		protected void State_BigBoot_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.BigBoot);
		}
		#endregion

		#region State_NaildriverState
		void State_Naildriver_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.Naildriver);
		}

		void State_Naildriver_Update(UpdateContext updateContext) {
			// Hits are checked each frame against the current frame's triggers until the animation
			// ends.
			TryHitSomething(updateContext, CurrentFrame.triggers);

			if (currentAnimation.Done) {
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		#endregion
		#region State_ThunderClap
		void State_ThunderClap_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// didWalk is cleared when the charged Thunder Clap begins.
			didWalk = false;
			ResetAnimation(updateContext, Symbols.ThunderClap);
		}

		void State_ThunderClap_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			// The projectile is spawned on the ThrowRelease frame at offset (24, 7) and given the
			// ThunderClapState so its damage and points come from that state.
			if (triggers.Contains(Symbols.ThrowRelease))
				updateContext.Spawn(new ThunderClap(updateContext, this, GetState<ThunderClapState>(), 24, 7));
		}

		unsafe void State_ThunderClap_MovePrediction(PredictionStart start, int groundY,
			Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim) {
			// Uses the same trigger and the same (24, 7) offset as the spawn above, so the
			// predicted danger area matches where the effect really appears; a change to one
			// offset needs the same change in the other.
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
				MovePrediction.GetPredictionForEffectAnimation(definitions.thunderClap.DefaultAnimation, start.Offset(24, 7), dangerBuffer, aim);
		}
		#endregion

		#region State_BodySplash
		void State_BodySplash_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.BodySplash);
		}
		#endregion

		#region State_AtomicThrow
		void State_AtomicThrow_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<AtomicThrowVictimState>(updateContext, Symbols.AtomicThrow);
		}

		void State_AtomicThrow_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			// On release the hold gets one damage tick and is let go; the cast works because this
			// handler is only reached while the state is AtomicThrowState.
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var heldCharacter = HeldActor as Character;
				if (heldCharacter != null) {
					GrappleAttackTick(updateContext, (AtomicThrowState)CurrentState, heldCharacter);
					ReleaseHoldOn(updateContext, heldCharacter);
				}
			}
		}
		#endregion
		#region State_AboreStunner
		void State_AboreStunner_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// Facing is flipped for the duration of the stunner and flipped back in
			// State_AboreStunner_EndState, so Abobo ends facing the way he started.
			facingLeft = !facingLeft;
			ExecuteGrapple<AboreStunnerVictimState>(updateContext, Symbols.AboreStunner);
			// A separate AboreStunnerHit effect is spawned 40 units behind the x origin when the
			// grapple begins.
			updateContext.Spawn(new AboreStunnerHit(updateContext, this, -40, 0));
		}

		void State_AboreStunner_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var heldCharacter = HeldActor as Character;
				if (heldCharacter != null) {
					GrappleAttackTick(updateContext, (AboreStunnerState)CurrentState, heldCharacter);
					ReleaseHoldOn(updateContext, heldCharacter);
				}
			}
		}

		void State_AboreStunner_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);

			// Once the state is no longer the stunner, any stored hit effect is destroyed and the
			// reference cleared so this runs only once.
			if (!(CurrentState is AboreStunnerState) && aboreStunnerHit != null) {
				updateContext.Destroy(aboreStunnerHit);
				aboreStunnerHit = null;
			}
		}
		void State_AboreStunner_EndState(UpdateContext updateContext, StateProvider.State nextState) {
			State_GrappleAttack_EndState(updateContext, nextState);

			facingLeft = !facingLeft;
		}
		#endregion

		#region State_GigatonMegaBreaker
		void State_GigatonMegaBreaker_Update(UpdateContext updateContext) {
			State_SpecialAttack_Update(updateContext);

			// Frame 4 at tick 0 occurs once per pass through the animation, so dust spawns at most
			// once per leap.
			if (currentAnimation.frame == 4 && currentAnimation.tick == 0)
				TrySpawnDust(updateContext, position);

			if (currentAnimation.Done) {
				//assumes that abobo is already in the air, otherwise this needs to be a SetState<FallState>
				GoToGeneralState(updateContext);
			}
		}

		void TrySpawnDust(UpdateContext updateContext, Position position) {
			// The call is given 10000 for two of its arguments, and the result is compared against
			// 10000 below; only a different result counts as ground found, and then the dust is
			// spawned.
			position.Y = updateContext.physics.GetGroundHeightAt(position.X, position.Z, 10000, 10000);
			if (position.Y != 10000) {
				updateContext.Spawn(GigatonMegaBreakerDust.Create(updateContext, this, 0, 0, facingLeft));
			}
		}

		void State_GigatonMegaBreaker_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			// If the grab on the GrabCharacter frame fails, the leap simply plays out and ends in
			// the general state in Update.
			if (triggers.Contains(Symbols.GrabCharacter)) {
				var grabbedCharacter = TryGrabCharacter(updateContext);
				if (grabbedCharacter != null)
					SetState<GigatonMegaBreakerDropState>(updateContext);
			}
		}
		#endregion
		#region State_GigatonMegaBreakerDrop
		void State_GigatonMegaBreakerDrop_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// Starts the held grapple with the victim in GigatonMegaBreakerDropVictimState for the
			// drop animation.
			ExecuteGrapple<GigatonMegaBreakerDropVictimState>(updateContext, Symbols.GigatonMegaBreakerDrop);
		}

		void State_GigatonMegaBreakerDrop_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);

			if (currentAnimation.Done) {
				// After the drop animation ends, the fall state runs until the ground is touched,
				// whatever its length.
				SetState<GigatonMegaBreakerDropFallState>(updateContext);
			}
		}
		#endregion

		#region State_GigatonMegaBreakerDropFall
		void State_GigatonMegaBreakerDropFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(Symbols.GigatonMegaBreakerDropFall, updateContext);
		}

		void State_GigatonMegaBreakerDropFall_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);

			// Landing is decided by OnGround, not by the animation, so a long fall just keeps the
			// fall animation running.
			if (OnGround) {
				SetState<GigatonMegaBreakerDropLandState>(updateContext);
			}
		}
		#endregion
		#region State_GigatonMegaBreakerDropLand
		void State_GigatonMegaBreakerDropLand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(Symbols.GigatonMegaBreakerDropLand, updateContext);
		}

		void State_GigatonMegaBreakerDropLand_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);

			if (currentAnimation.Done) {
				// ReplaceWithGeneralStateOrJump ends the whole Gigaton chain here, after the
				// landing animation.
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		void State_GigatonMegaBreakerDropLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			// The damage for the whole Gigaton chain is dealt here on release, using the landing
			// state's base damage of 10.
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var heldCharacter = HeldActor as Character;
				if (heldCharacter != null) {
					GrappleAttackTick(updateContext, (GigatonMegaBreakerDropLandState)CurrentState, heldCharacter);
					ReleaseHoldOn(updateContext, heldCharacter);
				}
			}
		}
		#endregion

		#region State_CrowdControl
		void State_CrowdControl_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// Crowd Control only starts its animation here; its CanCancel flag is set to true in
			// CrowdControlState.
			ResetAnimation(updateContext, Symbols.CrowdControl);
		}
		#endregion
	}
}
