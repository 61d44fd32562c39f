/*
 * Proto is a boss character. Nested state classes set each attack's symbol, damage, points,
 * gravity and cancel flags. A static move table maps buttons to those states for grounded,
 * running, airborne and front-grapple play. Methods named State_<name>_<event> hold each state's
 * behaviour: spawning projectiles and shockwaves, mirroring them in move prediction, and chaining
 * the split attack states. Death does not end at once. AfterDeath starts a four-state sequence
 * (downed, get up, crouch, death) timed from protoDeathStarted, which ends by dropping money and
 * destroying the actor. TakeDamage reports any hit that does not come from an IProtoAttack source
 * to the game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.LevelBehaviours;

namespace IXNOLIX.Engine.Actors.Bosses
{
	/********************************************************************************/
	public sealed class Proto : Character
	{
		// <constants>
		private const int ShockwaveX = 45;
		/// <summary>
		/// ShockwaveX is the spacing between shockwaves, giving offsets of 45, 90 and 135.
		/// ShockwaveInterval is the delay step between them (0, 15, 30). It is also reused as
		/// ProtokenState's Points and as the Hadouglen spawn and prediction offset.
		/// </summary>
		private const int ShockwaveInterval = 15;
		// </constants>

		private class PunchState : AttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.Punch; } }
			public override byte BaseDamage { get { return 5; } }
		}
		private class KickState : AttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.Kick; } }
			public override byte BaseDamage { get { return 5; } }
			/// <summary>
			/// KickState is the only state in this class that overrides AllowDownedHits, so it
			/// alone among these ground attacks opts into hitting downed targets.
			/// </summary>
			public override bool AllowDownedHits { get { return true; } }
		}
		private class ElbowStrike : AttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ElbowStrike; } }
			public override byte BaseDamage { get { return 2; } }
			public override bool CanCancel { get { return true; } }
		}
		private class DragonFeetState : AttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.DragonFeet; } }
			public override bool CanCancel { get { return true; } }
			public override byte BaseDamage { get { return 2; } }
		}
		/// <summary>
		/// The stomp is a split attack. Its opening part runs with gravity off, then FallingSymbol
		/// hands over to ProtoStompFallState. That state turns gravity on, and its LandingSymbol
		/// leads into ProtoStompLandState.
		/// </summary>
		private class ProtoStompState : SplitSpecialRunningAttackState
		{
			public override byte Points { get { return 31; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoStomp; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool SlideStop { get { return false; } }
			public override string FallingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoStompFall; } }
		}
		private class ProtoStompFallState : SplitFallAttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoStompFall; } }
			public override string LandingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoStompLand; } }
			public override bool ApplyGravity { get { return true; } }
		}
		private class ProtoStompLandState : SplitLandAttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoStompLand; } }
		}
		private class ClinchPunchState : GrappleAttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ClinchPunch; } }
			public override byte BaseDamage { get { return 2; } }
		}
		public class ProtokenState : SpecialAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			/// <summary>
			/// Reuses ShockwaveInterval (15), so changing the shockwave delay also changes the
			/// points for this move.
			/// </summary>
			public override byte Points { get { return ShockwaveInterval; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.Protoken; } }
			public override bool CanCancel { get { return true; } }
		}
		private class ProtoLariatState : SpecialAttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoLariat; } }
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override bool CanCancel { get { return true; } }
			public override bool ApplyGravity { get { return true; } }
		}
		public class ProtoShockwaveState : SpecialAttackState
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoShockwave; } }
			public override byte Points { get { return 31; } }
			public override byte BaseDamage { get { return 10; } }
			public override bool CanCancel { get { return true; } }
		}
		/// <summary>
		/// The three rising-knee states implement IProtoAttack. WasHitByProtoAttack looks for that
		/// interface, so a hit landed from any of them does not count as a non-Proto move.
		/// </summary>
		private class RisingKneeState : SplitSpecialAttackState, IProtoAttack
		{
			public override byte Points { get { return 31; } }
			public override byte BaseDamage{ get { return 10; } }
			
			public override bool ApplyGravity { get { return false; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoRisingKnee; } }
			public override string FallingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoRisingKneeFall; } }
		}
		private class RisingKneeFallState : SplitSpecialAttackFallState, IProtoAttack
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoRisingKneeFall; } }
			public override string LandingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoRisingKneeLand; } }
			public override bool ApplyGravity { get { return true; } }
		}
		private class RisingKneeLandState : SplitSpecialAttackLandState, IProtoAttack
		{
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoRisingKneeLand; } }
		}
		/// <summary>
		/// Propeller chain: Propeller (no gravity) falls into PropellerFall, which lands into
		/// PropellerBounce. State_ProtoPropellerBounce_Update moves on to BounceFall once its
		/// animation is done, and BounceFall lands into BounceLand.
		/// </summary>
		private class ProtoPropellerState : SplitSpecialAttackState
		{
			public override byte Points { get { return 31; } }
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoPropeller; } }
			public override string FallingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerFall; } }
			public override bool ApplyGravity { get { return false; } }
		}
		private class ProtoPropellerFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerFall; } }
			public override string LandingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerBounce; } }
		}
		/// <summary>
		/// The bounce is reached only by landing from ProtoPropellerFallState and is marked
		/// IIgnoreMoveList.
		/// </summary>
		private class ProtoPropellerBounceState : SplitSpecialAttackLandState, IIgnoreMoveList
		{
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerBounce; } }
		}
		private class ProtoPropellerBounceFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerBounceFall; } }
			public override string LandingSymbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerBounceLand; } }
		}
		private class ProtoPropellerBounceLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return IXNOLIX.Engine.Symbols.ProtoPropellerBounceLand; } }
		}

		/// <summary>
		/// The four death-sequence states carry the same three marker interfaces and no overrides.
		/// Their behaviour is in the State_ProtoDeath* methods further down.
		/// </summary>
		private class ProtoDeathDownedState : State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed
		{
			public ProtoDeathDownedState() { }
		}
		private class ProtoDeathGetUpState : State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed
		{
			public ProtoDeathGetUpState() { }
		}
		private class ProtoDeathCrouchingState : State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed 
		{
			public ProtoDeathCrouchingState() {  }
		}
		private class ProtoDeathState : State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed
		{
			public ProtoDeathState() { }
		}


		public bool teleporting = false;
		public override CharacterType Type { get { return CharacterType.Proto; } }

		/// <summary>
		/// -1 means the death sequence has not started yet. The value is set only on the first
		/// entry to ProtoDeathDowned, so re-entering that state does not restart the 120-frame
		/// timer. Both the downed and get-up steps measure from it.
		/// </summary>
		private int protoDeathStarted = -1;
		
		public Proto(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }
		public Proto(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) 
		{ 
			// Actors built from a level thing start idle. The animation-set constructor above sets
			// no state.
			SetState<Ambulator.IdleState>(updateContext);
		}

		public static Proto CreateBoss(UpdateContext updateContext, Pixel3D.Position position, Team team)
		{
			return CharacterFactory.Boss<Proto>(updateContext, position, team, updateContext.GameState.definitions.proto);
		}
		public static Proto CreateTagAlong(UpdateContext updateContext, Pixel3D.Position position)
		{
			return CharacterFactory.ProtoInStoryMode(updateContext, position);
		}

		/*************************************************************************/
		public override void TakeDamage(UpdateContext updateContext, short damage, Actor attacker, bool knockDownOnDefeat)
		{
			// The check runs after base.TakeDamage. If lastDamageSource is null, the hit is not
			// reported.
			base.TakeDamage(updateContext, damage, attacker, knockDownOnDefeat);
			if (lastDamageSource != null && !WasHitByProtoAttack())
			{
				updateContext.GameState.RegisterHitProtoWithNonProtoMove();
			}
		}
		/// <summary>
		/// Counts as a Proto attack in two cases: the hitter is a Character whose current state
		/// implements IProtoAttack, or the hitter object itself implements it. A null lastHitBy
		/// fails both tests and gives false.
		/// </summary>
		private bool WasHitByProtoAttack()
		{
			Character c = lastHitBy as Character;
			if (c != null && c.CurrentState is IProtoAttack)
				return true;
			if (lastHitBy is IProtoAttack)
				return true;
			return false;
		}

		 //====        ====        ====        ====        ====        ====        ====        ====     
		private void State_Entrance_BeginState(UpdateContext updateContext, State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}
		//====        ====        ====        ====        ====        ====        ====        ====     
		private void State_DefeatedCleanup_BeginState(UpdateContext updateContext, State previousState)
		{
			// the actor is gonna be removed, so we don't want to overwrite his render state
			// since it might overlap with other new actors (which would be a disaster)
		}
		/// <summary>
		/// Sends Proto into ProtoDeathDowned, the first step of the timed death sequence.
		/// </summary>
		protected override void AfterDeath(UpdateContext updateContext)
		{
			SetState<ProtoDeathDownedState>(updateContext);
		}
		//====        ====        ====        ====        ====        ====        ====        ====     
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			// From frame 17 of the death animation onward, no shadow is registered.
			if (CurrentState is ProtoDeathState && currentAnimation.frame >= 17)
				return;

			base.RegisterShadow(shadowCasterList, definitions, sp);
		}
		//====        ====        ====        ====        ====        ====        ====        ====     
		public override IXNOLIX.Engine.MoveTable GetMoveTable()
		{
			return moveTable;
		}
		/// <summary>
		/// Holds the table SetupMoveTable fills in. The builder writes it through its out
		/// parameter, and GetMoveTable returns whatever is stored here.
		/// </summary>
		private static MoveTable moveTable;
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<Proto> mtb = new MoveTableBuilder<Proto>(out moveTable);

			Character.MoveTableAddStandardMoves<Proto>(mtb);

			// In a front grapple, both punch and kick give the clinch punch.
			mtb.Add<ClinchPunchState>(MoveFlags.GrappleFront, PlayerButton.Kick);
			mtb.Add<ClinchPunchState>(MoveFlags.GrappleFront, PlayerButton.Punch);

			// Grounded moves: bare Special, Punch and Kick give lariat, elbow and dragon feet.
			// Right plus a button gives punch, kick or protoken. Down+Special gives the shockwave,
			// and Up+Special the rising knee.
			MoveSequencer<Proto> seq = mtb.CreateSequencer(MoveFlags.Grounded);
			seq.Sequence<ProtoLariatState>(PlayerButton.Special);
			seq.Sequence<ElbowStrike>(PlayerButton.Punch);
			seq.Sequence<DragonFeetState>(PlayerButton.Kick);
			seq.Sequence<PunchState>(Combine(PlayerButton.Right, PlayerButton.Punch));
			seq.Sequence<KickState>(Combine(PlayerButton.Right, PlayerButton.Kick));
			seq.Sequence<ProtokenState>(Combine(PlayerButton.Right, PlayerButton.Special));
			seq.Sequence<ProtoShockwaveState>(Combine(PlayerButton.Down, PlayerButton.Special));
			seq.Sequence<RisingKneeState>(Combine(PlayerButton.Up, PlayerButton.Special));

			// While running, either attack button starts the stomp; while airborne, either one
			// starts the propeller.
			MoveSequencer<Proto> seq_running = mtb.CreateSequencer(MoveFlags.Running);
			seq_running.Sequence<ProtoStompState>(PlayerButton.Punch);
			seq_running.Sequence<ProtoStompState>(PlayerButton.Kick);

			MoveSequencer<Proto> seq_jump = mtb.CreateSequencer(MoveFlags.Airborne);
			seq_jump.Sequence<ProtoPropellerState>(PlayerButton.Punch);
			seq_jump.Sequence<ProtoPropellerState>(PlayerButton.Kick);

			return moveTable;
		}
		//====        ====        ====        ====        ====        ====        ====        ====     
		private void State_PassiveGrabCharacter_BeginState(UpdateContext updateContext, State previousState)
		{
			// EarlyOutAndTryGoToMove may already have left this state; if so, the hold pose must
			// not be applied.
			if (EarlyOutAndTryGoToMove(updateContext))
				return;

			// The hold animation is swapped in without restarting and jumped to its last frame, so
			// the grabber stays frozen in the final hold pose.
			Pixel3D.Animations.Animation hold = animationSet[new TagSet(IXNOLIX.Engine.Symbols.Hold)];
			currentAnimation.SetWithoutRestart(hold);
			currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
		}
		private void State_ClinchPunch_BeginState(UpdateContext updateContext, State previousState)
		{
			// The victim is driven through ClinchPunchVictimState while Proto plays the
			// ClinchPunch animation.
			this.ExecuteGrapple<ClinchPunchVictimState>(updateContext, new TagSet(IXNOLIX.Engine.Symbols.ClinchPunch));
		}
		private void State_Protoken_Update(UpdateContext updateContext)
		{
			// The protoken ends when its animation finishes, handing back to a general state or a
			// jump.
			if(currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}

		private void State_Protoken_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// The projectile spawns on the Hadouglen trigger frame. It gets the ProtokenState for
			// damage and the offsets ShockwaveInterval (15) and 12, the same offsets the
			// prediction below uses.
			if (triggers.Contains(Symbols.Hadouglen))
				updateContext.Spawn(new Hadouglen(updateContext, this, GetState<ProtokenState>(), HadouglenType.Proto, ShockwaveInterval, 12));
		}
		unsafe private void State_Protoken_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			// triggers can be null in prediction, unlike in AnimationTriggers, so it is checked
			// first. Prediction uses the Protoken hadouglen definition at offset (15, 12) with
			// ShockwaveX as a range.
			if (triggers != null && triggers.Contains(Symbols.Hadouglen))
				Projectiles.Projectile.GetPredictionForProjectile(definitions.hadouglen[Symbols.Protoken], start.Offset(Proto.ShockwaveInterval, 12), dangerBuffer, aim, ShockwaveX);
		}
		private void State_ProtoShockwave_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Three shockwaves spawn on the ThrowRelease trigger at 45, 90 and 135 in the
				// facing direction (DirectionX). Their delays are 0, 15 and 30, so they travel
				// outward in sequence.
				updateContext.Spawn(new Shockwave(updateContext, this, GetState<ProtoShockwaveState>(), position + new Position(ShockwaveX * DirectionX, 0, 0), facingLeft, 0));
				updateContext.Spawn(new Shockwave(updateContext, this, GetState<ProtoShockwaveState>(), position + new Position(ShockwaveX * DirectionX * 2, 0, 0), facingLeft, ShockwaveInterval));
				updateContext.Spawn(new Shockwave(updateContext, this, GetState<ProtoShockwaveState>(), position + new Position(ShockwaveX * DirectionX * 3, 0, 0), facingLeft, ShockwaveInterval*2));
			}
		}
		unsafe private void State_ProtoShockwave_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				// The literals 90 and 135 match ShockwaveX*2 and ShockwaveX*3 in the spawn code.
				// They must be changed together with ShockwaveX.
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(ShockwaveX, 0, 0), dangerBuffer, aim);
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(90, 0, 0), dangerBuffer, aim);
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(135, 0, 0), dangerBuffer, aim);
			}
		}
		/// <summary>
		/// Returns false while the current state is IAmBeingKnockedDown; in any other state the
		/// rising knee is allowed.
		/// </summary>
		private bool State_RisingKnee_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
		{
			// only usable when he's not being knocked down
			return !(CurrentState is IAmBeingKnockedDown);
		}
		private void State_ProtoPropellerBounce_Update(UpdateContext updateContext)
		{
			// AllowDownedHits is read from the current state. Any hit made during the bounce is
			// counted toward specials landed.
			var state = (SplitLandAttackState)CurrentState;
			if (TryHitSomething(updateContext, CurrentFrame.triggers, state.AllowDownedHits))
				TrackSpecialsLanded(updateContext);

			if (currentAnimation.Done)
				SetState<ProtoPropellerBounceFallState>(updateContext);
		}
		//====        ====        ====        ====        ====        ====        ====        ====     
		private void State_ProtoDeathDowned_BeginState(UpdateContext updateContext, State previousState)
		{
			// Example: death at frame 1000 sets protoDeathStarted to 1000. Later entries leave it
			// unchanged.
			if (protoDeathStarted == -1)
				protoDeathStarted = updateContext.GameState.frameCounter;
		}
		private void State_ProtoDeathDowned_Update(UpdateContext updateContext)
		{
			// Both conditions must hold. If the downed animation ends at frame 1040, Proto still
			// waits until 120 frames after protoDeathStarted (frame 1120 in the example) before
			// getting up.
			if(currentAnimation.Done && updateContext.TimeElapsed(protoDeathStarted, 120))
				SetState<ProtoDeathGetUpState>(updateContext);
		}
		private void State_ProtoDeathGetUp_BeginState(UpdateContext updateContext, State previousState)
		{
			SetAnimation(new TagSet(Symbols.GetUp), updateContext);
		}
		private void State_ProtoDeathGetUp_Update(UpdateContext updateContext)
		{
			// The same start frame is used, so by this point the 120 frames have usually passed,
			// and the state changes as soon as the get-up animation ends.
			if(currentAnimation.Done && updateContext.TimeElapsed(protoDeathStarted, 120))
				SetState<ProtoDeathCrouchingState>(updateContext);
		}
		private void State_ProtoDeathCrouching_BeginState(UpdateContext updateContext, State previousState)
		{
			// The crouch reuses the Land animation. Proto moves on to the final death animation
			// once it finishes.
			SetAnimation(new TagSet(Symbols.Land), updateContext);
		}
		private void State_ProtoDeathCrouching_Update(UpdateContext updateContext)
		{
			if(currentAnimation.Done)
				SetState<ProtoDeathState>(updateContext);
		}
		private void State_ProtoDeath_BeginState(UpdateContext updateContext, State previousState)
		{
			SetAnimation(new TagSet(Symbols.ProtoDeath), updateContext);
		}
		private void State_ProtoDeath_Update(UpdateContext updateContext)
		{
			if(currentAnimation.Done)
			{
				// When the death animation finishes, the money reward bursts out at Proto's
				// position, then the actor is destroyed.
				Money.SpawnMoneyExplosion(GetMoneyReward(updateContext), updateContext, position, Story.WantedFor.NotWanted, false);
				updateContext.Destroy(this);
			}
		}
		private void State_ProtoDeath_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// The ProtoDeath trigger frame shakes the screen. The unlock and locker hint run only
			// on RiverCityHighSecondFloor and only while protoDefeated is false. Setting the flag
			// afterwards keeps later defeats from repeating them.
			if(triggers.Contains(Symbols.ProtoDeath))
			{
				updateContext.GroundThumpScreenShake();

				LevelBehaviour lb = updateContext.GameState.currentLevelBehaviour;
				if (!updateContext.GameState.storyProgress.protoDefeated
					&& lb is RiverCityHighSecondFloor)
				{
					updateContext.GameState.UnlockForEveryone(CharacterType.Proto); 
					(lb as RiverCityHighSecondFloor).TriggerLockerHint(updateContext);
					updateContext.GameState.storyProgress.protoDefeated = true;
				}
			}
		}
	}
}
