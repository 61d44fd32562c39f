/*
 * Builds the Luchador fighter: factory methods create normal or clone instances, a static move
 * table maps inputs to attacks, and nested state classes pair with State_<Name>_BeginState/Update
 * methods that run each move. Most attacks call TryHitSomething every update and, once their
 * animation ends, go to a Fall state if airborne or a Land state if grounded. Fall states reset
 * vertical velocity and keep calling MoveTryFallToGround until grounded. Land states hand control
 * back through ReplaceWithGeneralStateOrJump when their animation ends. Clones differ only in
 * naming, skin definitions and the IsClone flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Gangs
{
	public sealed class Luchador :
		Character,
		ICanBeCloned
	{
		/// <summary>
		/// Static, so every Luchador shares one table; it is assigned through the builder's out
		/// parameter in SetupMoveTable.
		/// </summary>
		private static MoveTable moveTable;
		public override CharacterType Type { get { return CharacterType.Luchador; } }
		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an ICanBeCloned cast,
		/// as CreateClone does.
		/// </summary>
		bool ICanBeCloned.IsClone { get; set; }

		/// <summary>
		/// Unlike the Thing-based constructor, this one sets no initial state.
		/// </summary>
		public Luchador(AnimationSet animationSet)
			: base(animationSet)
		{ }

		/// <summary>
		/// Puts the character into IdleState at once, so its first update runs the idle logic.
		/// </summary>
		public Luchador(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			this.SetState<IdleState>(updateContext);
		}

		public static Luchador Create(UpdateContext updateContext,
			Position position,
			ControllerType controllerType,
			Team team)
		{
			// Regular instances get a random name and a skin from the luchaSkins definitions.
			return CharacterFactory.Character<Luchador>(updateContext,
				position,
				NamingType.Random,
				controllerType,
				team,
				updateContext.GameState.definitions.luchaSkins);
		}

		public static Luchador CreateClone(UpdateContext updateContext,
			Position position,
			ControllerType controllerType,
			Team team)
		{
			// Clones get no name and use the luchaClone definitions instead of luchaSkins; the
			// flag is set through the interface cast before returning.
			var clone = CharacterFactory.Character<Luchador>(updateContext,
				position,
				NamingType.None,
				controllerType,
				team,
				updateContext.GameState.definitions.luchaClone);
			((ICanBeCloned)clone).IsClone = true;
			return clone;
		}

		/// <summary>
		/// Same 90 as the charge time given to the Moonsault in SetupMoveTable; changing one
		/// without the other makes them disagree.
		/// </summary>
		protected override int ChargePunchTime { get { return 90; } }

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		private static MoveTable SetupMoveTable()
		{
			// The builder's out parameter assigns the static moveTable here, so all Add and
			// Sequence calls below fill that shared table.
			var builder = new MoveTableBuilder<Luchador>(out moveTable);

			// All these states are repeats of the standard set:
			MoveTableAddStandardMoves(builder);

			// A front grapple with Punch gives the Brainbuster; with Kick it gives the Dropkick,
			// the same state the grounded Kick uses.
			builder.Add<BrainbusterState>(
				MoveFlags.GrappleFront,
				PlayerButton.Punch);

			builder.Add<DropkickState>(
				MoveFlags.GrappleFront,
				PlayerButton.Kick);

			// Grounded attacks: Punch and Kick together give FlipKick, Kick alone Dropkick, Punch
			// alone EuroUppercut.
			var sequencerGround = builder.CreateSequencer(
				MoveFlags.Grounded);
			sequencerGround.Sequence<FlipKickState>(
				Combine(PlayerButton.Punch, PlayerButton.Kick));
			sequencerGround.Sequence<DropkickState>(PlayerButton.Kick);
			sequencerGround.Sequence<EuroUppercutState>(PlayerButton.Punch);

			var sequencerDash = builder.CreateSequencer(
				MoveFlags.Running);
			// While running, either button gives the Tornado Clothesline.
			sequencerDash.Sequence<TornadoClotheslineState>(PlayerButton.Kick);
			sequencerDash.Sequence<TornadoClotheslineState>(PlayerButton.Punch);

			var sequencerAir = builder.CreateSequencer(
				MoveFlags.Airborne);
			// In the air, either button gives the Jumping Knee.
			sequencerAir.Sequence<JumpingKneeState>(PlayerButton.Kick);
			sequencerAir.Sequence<JumpingKneeState>(PlayerButton.Punch);

			// Holding Punch while grounded charges the Moonsault, using 90 as the charge time.
			builder.AddChargeMove<MoonsaultState>(
				MoveFlags.Grounded,
				PlayerButton.Punch,
				90);

			// Returns the same instance that GetMoveTable serves afterwards.
			return moveTable;
		}

		//==================================
		// Luchador states
		//==================================

		private class DropkickState
			: AttackState
		{
			public override string Symbol { get { return Symbols.Dropkick; } }
			public override byte BaseDamage { get { return 5; } }
		}

		/// <summary>
		/// Hit checks use the triggers of the current frame, so only frames with triggers can land
		/// a hit. When the animation ends, being airborne picks the fall state and being grounded
		/// skips straight to landing.
		/// </summary>
		void State_Dropkick_Update(UpdateContext updateContext)
		{
			TryHitSomething(updateContext,
				CurrentFrame.triggers);
			if(currentAnimation.Done)
			{
				if(!OnGround)
					this.SetState<DropkickFallState>(updateContext);
				else
					this.SetState<DropkickLandState>(updateContext);
			}
		}

		// ===============================
		// Dropkick Fall
		// ===============================

		class DropkickFallState
			: State,
			ICantRespondToOutsideInput
		{ }

		private void State_DropkickFall_BeginState(
			UpdateContext updateContext,
			State previousState)
		{
			// Zeroing vertical velocity makes the fall start from rest, whatever motion the
			// dropkick had.
			this.SetAnimation(new TagSet(Symbols.DropkickFall), updateContext);
			velocityY.Reset();
			didUserJump = true;
		}

		private void State_DropkickFall_Update(UpdateContext updateContext)
		{
			// Both conditions are needed: a finished animation in mid-air keeps falling, and
			// touching ground early waits for the animation. MoveTryFallToGround still runs in the
			// update that changes state.
			if(currentAnimation.Done && OnGround)
				this.SetState<DropkickLandState>(updateContext);

			MoveTryFallToGround(updateContext);
		}

		// ===============================
		// Dropkick Land
		// ===============================

		class DropkickLandState
			: LandingState,
			ICantRespondToOutsideInput
		{ }

		private void State_DropkickLand_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.DropkickLand), updateContext);
		}

		private void State_DropkickLand_Update(UpdateContext updateContext)
		{
			// Movement continues only while the landing animation plays; when it ends the landing
			// is replaced with no further movement.
			if(currentAnimation.Done)
				this.ReplaceWithGeneralStateOrJump(updateContext);
			else
				MoveTryFallToGround(updateContext);
		}

		// ===============================
		// Euro Uppercut
		// ===============================

		private class EuroUppercutState
			: AttackState
		{
			public override string Symbol { get { return Symbols.EuroUppercut; } }
			public override byte BaseDamage { get { return 2; } }
			/// <summary>
			/// Gravity applies during this attack, so a EuroUppercut started mid-air keeps falling.
			/// </summary>
			public override bool ApplyGravity { get { return true; } }
		}

		void State_EuroUppercut_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.ResetAnimation(updateContext, Symbols.EuroUppercut);
		}

		//  ==============================
		//  Moonsault
		//  ==============================

		private class MoonsaultState
			: AttackState
		{
			public override string Symbol { get { return Symbols.Moonsault; } }
			public override byte BaseDamage { get { return 2; } }
		}

		void State_Moonsault_BeginState(
			UpdateContext updateContext, State previousState)
		{
			// The facing flips before the animation resets, so the Moonsault plays turned away
			// from the direction the character faced when the charge fired.
			this.facingLeft = !this.facingLeft;
			this.ResetAnimation(updateContext, Symbols.Moonsault);
		}

		/// <summary>
		/// Same airborne/grounded choice as the other attacks, but into Moonsault Fall and Land
		/// states that stay attack states.
		/// </summary>
		void State_Moonsault_Update(UpdateContext updateContext)
		{
			this.TryHitSomething(updateContext,
				this.CurrentFrame.triggers);
			if(this.currentAnimation.Done)
			{
				if(!this.OnGround)
					this.SetState<MoonsaultFallState>(updateContext);
				else
					this.SetState<MoonsaultLandState>(updateContext);
			}
		}

		/// <summary>
		/// Unlike the other fall states this one is an AttackState and keeps checking for hits,
		/// dealing 1 instead of the Moonsault's 2.
		/// </summary>
		private class MoonsaultFallState
			: AttackState
		{
			public override byte BaseDamage { get { return 1; } }
			public override string Symbol { get { return Symbols.MoonsaultFall; } }
		}

		void State_MoonsaultFall_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.MoonsaultFall), updateContext);
			this.velocityY.Reset();
			this.didUserJump = true;
		}

		void State_MoonsaultFall_Update(UpdateContext updateContext)
		{
			this.TryHitSomething(updateContext,
				this.CurrentFrame.triggers);
			// Landing needs both a finished animation and ground contact; the fall movement still
			// runs in the update that switches state.
			if(this.currentAnimation.Done && OnGround)
				this.SetState<MoonsaultLandState>(updateContext);
			MoveTryFallToGround(updateContext);
		}

		/// <summary>
		/// Defines no BaseDamage, so the base AttackState value applies, yet its update still calls
		/// TryHitSomething.
		/// </summary>
		private class MoonsaultLandState
			: AttackState, IAmLanding
		{
			public override string Symbol { get { return Symbols.MoonsaultLand; } }
		}

		void State_MoonsaultLand_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.MoonsaultLand), updateContext);
		}

		void State_MoonsaultLand_Update(UpdateContext updateContext)
		{
			this.TryHitSomething(updateContext,
				this.CurrentFrame.triggers);
			if(this.currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
			else
				MoveTryFallToGround(updateContext);
		}

		// ===============================
		// FlipKick
		// ===============================

		private class FlipKickState
			: SecondaryAttackState
		{
			/// <summary>
			/// FlipKickState is a SecondaryAttackState that keeps its post-attack orientation,
			/// since ReverseAfterCompleting is false.
			/// </summary>
			public override byte Points { get { return 7; } }
			public override bool ReverseAfterCompleting { get { return false; } }
			public override string Symbol { get { return Symbols.FlipKick; } }
			public override byte BaseDamage { get { return 5; } }
		}

		/// <summary>
		/// Routes to FlipKickFall when airborne at the end of the animation, otherwise straight to
		/// FlipKickLand.
		/// </summary>
		void State_FlipKick_Update(UpdateContext updateContext)
		{
			TryHitSomething(updateContext,
				CurrentFrame.triggers);
			if(currentAnimation.Done)
			{
				if(!OnGround)
					this.SetState<FlipKickFallState>(updateContext);
				else
					this.SetState<FlipKickLandState>(updateContext);
			}
		}

		// ===============================
		// Flip Kick Fall
		// ===============================

		class FlipKickFallState
			: State,
			ICantRespondToOutsideInput
		{ }

		private void State_FlipKickFall_BeginState(
			UpdateContext updateContext,
			State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.FlipKickFall), updateContext);
			velocityY.Reset();
			didUserJump = true;
		}

		private void State_FlipKickFall_Update(UpdateContext updateContext)
		{
			// Waits for both the fall animation to end and ground contact before landing.
			if(currentAnimation.Done && OnGround)
				this.SetState<FlipKickLandState>(updateContext);

			MoveTryFallToGround(updateContext);
		}

		// ===============================
		// Flip Kick Land
		// ===============================

		class FlipKickLandState
			: LandingState
		{ }

		private void State_FlipKickLand_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.FlipKickLand), updateContext);
		}

		/// <summary>
		/// Movement continues only while the landing animation plays; its end hands control back to
		/// a general state or a jump.
		/// </summary>
		private void State_FlipKickLand_Update(UpdateContext updateContext)
		{
			if(currentAnimation.Done)
				this.ReplaceWithGeneralStateOrJump(updateContext);
			else
				MoveTryFallToGround(updateContext);
		}

		// ===============================
		// JumpingKnee
		// ===============================

		private class JumpingKneeState
			: AirAttackState
		{
			public override string Symbol { get { return Symbols.JumpingKnee; } }
			public override byte BaseDamage { get { return 2; } }
		}

		private void State_JumpingKnee_BeginState(
			UpdateContext updateContext,
			State previousState)
		{
			this.ResetAnimation(updateContext, Symbols.JumpingKnee);
		}

		void State_JumpingKnee_Update(UpdateContext updateContext)
		{
			// The checks run in this order: finished in the air goes to FallingState, any ground
			// contact goes to LandingState even mid-animation, and otherwise the knee keeps
			// flying.
			this.TryHitSomethingInAir(updateContext);
			if(this.currentAnimation.Done && !this.OnGround)
				this.SetState<FallingState>(updateContext);
			else if(this.OnGround)
				this.SetState<LandingState>(updateContext);
			else
			{
				// Frames 0 to 2 apply no movement here; from frame 3 on, each update falls with
				// -230 and moves 3 × DirectionX horizontally, e.g. 3 units when DirectionX is 1.
				if(this.currentAnimation.frame > 2)
				{
					this.MoveTryFallToGround(updateContext, -230);
					this.MoveTryHorizontal(updateContext, 3 * this.DirectionX, 0);
				}
			}
		}

		// ===============================
		// TornadoClothesline
		// ===============================

		private class TornadoClotheslineState
			: AttackState
		{
			public override string Symbol { get { return Symbols.TornadoClothesline; } }
			public override byte BaseDamage { get { return 2; } }
		}

		void State_TornadoClothesline_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.ResetAnimation(updateContext, Symbols.TornadoClothesline);
		}

		/// <summary>
		/// Hits are checked every update until the animation ends, then the character falls or
		/// lands as with the other attacks.
		/// </summary>
		void State_TornadoClothesline_Update(UpdateContext updateContext)
		{
			TryHitSomething(updateContext,
				CurrentFrame.triggers);
			if(currentAnimation.Done)
			{
				if(!OnGround)
					this.SetState<TornadoClotheslineFallState>(updateContext);
				else
					this.SetState<TornadoClotheslineLandState>(updateContext);
			}
		}

		// ===============================
		// Tornado Clothesline Fall
		// ===============================

		class TornadoClotheslineFallState
			: State,
			ICantRespondToOutsideInput
		{ }

		private void State_TornadoClotheslineFall_BeginState(
			UpdateContext updateContext,
			State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.TornadoClotheslineFall), updateContext);
			velocityY.Reset();
			didUserJump = true;
		}

		private void State_TornadoClotheslineFall_Update(UpdateContext updateContext)
		{
			// Unlike the other fall states, this lands as soon as the character is grounded,
			// without waiting for the fall animation.
			if(OnGround)
				this.SetState<TornadoClotheslineLandState>(updateContext);

			MoveTryFallToGround(updateContext);
		}

		// ===============================
		// Tornado Clothesline Land
		// ===============================

		class TornadoClotheslineLandState
			: LandingState
		{ }

		private void State_TornadoClotheslineLand_BeginState(
			UpdateContext updateContext, State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.TornadoClotheslineLand), updateContext);
		}

		/// <summary>
		/// Movement continues only while the landing animation plays.
		/// </summary>
		private void State_TornadoClotheslineLand_Update(UpdateContext updateContext)
		{
			if(currentAnimation.Done)
				this.ReplaceWithGeneralStateOrJump(updateContext);
			else
				MoveTryFallToGround(updateContext);
		}

		// ===============================
		// Brainbuster
		// ===============================

		private class BrainbusterState
			: GrappleAttackState
		{
			public override string Symbol { get { return Symbols.Brainbuster; } }
			public override byte BaseDamage { get { return 5; } }
			/// <summary>
			/// Set to true so the grapple is released when the move finishes.
			/// </summary>
			public override bool ReleaseWhenDone { get { return true; } }
		}

		void State_Brainbuster_BeginState(
			UpdateContext updateContext, State previousState)
		{
			// Starts the grapple with the Brainbuster tag and puts the grabbed character into
			// BrainbusterVictimState.
			this.ExecuteGrapple<BrainbusterVictimState>(
				updateContext,
				new TagSet(Symbols.Brainbuster));
		}

		void State_Brainbuster_Update(UpdateContext updateContext)
		{
			// The shared grapple-attack update runs first, then the grappler falls toward the
			// ground in the same update.
			State_GrappleAttack_Update(updateContext);
			MoveTryFallToGround(updateContext);
		}
	}
}
