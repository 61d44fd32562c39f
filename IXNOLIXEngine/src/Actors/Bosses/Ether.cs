/*
 * Ether is a playable and boss character whose moves are nested state classes paired with methods
 * named State_<state>_<event>. A static move table maps buttons, button combinations, combos and
 * charge times to those states. Most special attacks spawn a separate effect actor (geyser, skull
 * fountain, vortex rune, cherub, wrath or portal) when the animation raises a trigger. A matching
 * MovePrediction method marks the same offsets in the AI danger buffer. Two fields carry state
 * between events: target is written when the spiral teleport starts and read when it exits, and
 * vortexRuneRotations counts how many more times the rune animation should loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Bosses
{
	public class Ether : Character
	{
		/// <summary>
		/// Charge thresholds in frames, checked against frameCounter minus lastKickButtonTime. The
		/// same three values feed both the FlashTick flashes and the AddChargeMove registrations,
		/// so changing one changes both the flash and the move it announces.
		/// </summary>
		private const int charge1Time = 180;
		private const int charge2Time = 300;
		private const int charge3Time = 420;
		private const int SkullFountainX = 55;
		/// <summary>
		/// Used as the stagger argument for the second skull fountain in its spawn and its
		/// prediction, and as the base damage of GeyserState and WrathState.
		/// </summary>
		private const int SkullFountainInterval = 10;
		/// <summary>
		/// Filled through the out parameter of the MoveTableBuilder constructor in SetupMoveTable
		/// and returned by GetMoveTable; it stays null until SetupMoveTable has run.
		/// </summary>
		private static MoveTable moveTable;

		public override CharacterType Type { get { return CharacterType.Ether; } }

		/// <summary>
		/// Landing spot for the spiral teleport, written by NexusSpiralEnter's begin or by
		/// NexusSpiralEnterState.SetTarget and consumed when NexusSpiralExit begins.
		/// </summary>
		private Pixel3D.Position target;
		/// <summary>
		/// Remaining plays of the VortexRune animation; set to 2 at the start of the state and
		/// decremented each time the animation finishes.
		/// </summary>
		private byte vortexRuneRotations;
		
		/// <summary>
		/// Builds the character from an animation set only; unlike the Thing constructor, it enters
		/// no state.
		/// </summary>
		public Ether(AnimationSet animationSet)
			: base(animationSet) { }

		public Ether(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			SetState<IdleState>(updateContext, false);
		}

		/// <summary>
		/// Thin wrapper that passes the Ether definition to the shared boss factory.
		/// </summary>
		public static Ether CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			var boss = CharacterFactory.Boss<Ether>(updateContext, position, team, updateContext.GameState.definitions.ether);
			return boss;
		}
		
		/// <summary>
		/// Non-boss Ethers fall back to the base dialogue. A boss cues a side-specific Hurt line
		/// first, then a general Ether Hurt line, in that order.
		/// </summary>
		protected override void CueDefeatedDialogue(UpdateContext updateContext)
		{
			if (!IsBoss)
			{
				base.CueDefeatedDialogue(updateContext);
				return;
			}
			
			// Scrape together the PCs for last time.
			bool side1 = false;
			// Stops at the first player of one of the four listed hero types. With no players, or
			// none of those types, side1 stays false and the Future tag is used.
			foreach (Character pc in updateContext.players)
			{
				if (pc is Kunio || pc is Riki || pc is Alex || pc is Ryan)
				{
					side1 = true;
					break;
				}
			}

			LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.Ether, Symbols.Hurt, side1 ? Symbols.Original : Symbols.Future), null, true);
			LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.Ether, Symbols.Hurt), null, true);
		}
		
		/// <summary>
		/// Entrance hands over to this state when its animation ends; it only switches to the idle
		/// animation.
		/// </summary>
		void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}


		void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Entrance), updateContext);
		}

		/// <summary>
		/// Keeps pulling Ether down to the ground while the entrance animation plays, then moves to
		/// TalkingState once the animation reports Done.
		/// </summary>
		void State_Entrance_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);
			if (currentAnimation.Done)
			{
				SetState<TalkingState>(updateContext);
			}
		}

		/// <summary>
		/// The plain attack states differ only in animation symbol and base damage; the move table
		/// decides which button or combo reaches each one.
		/// </summary>
		private class JabState : AttackState
		{
			public override string Symbol { get { return Symbols.Jab; } }
			public override byte BaseDamage { get { return 2; } }
		}

		private class OverheadSwingState : AttackState
		{
			public override string Symbol { get { return Symbols.OverheadSwing; } }
			public override byte BaseDamage { get { return 5; } }
		}

		private class MopSwingState : AttackState
		{
			public override string Symbol { get { return Symbols.MopSwing; } }
			public override byte BaseDamage { get { return 5; } }
		}

		private class JumpKickState : AirAttackState
		{
			public override string Symbol { get { return Symbols.JumpKick; } }
			
			public override byte BaseDamage { get { return 2; } }
		}

		private class JumpSwingState : AirAttackState
		{
			public override string Symbol { get { return Symbols.JumpSwing; } }
			
			public override byte BaseDamage { get { return 5; } }
		}

		private class FatalSweepState : RunningAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.FatalSweep; } }
			/// <summary>
			/// With SlideStop false, the running sweep does not use the stop-on-slide behaviour of
			/// the base running attack.
			/// </summary>
			public override bool SlideStop { get { return false; } }
		}
		
		// Grab from behind and throw.
		private class NexusThrowBehindState : GrappleAttackState, IAmAThrowingAttack
		{
			/// <summary>
			/// Releases the victim when the throw animation finishes.
			/// </summary>
			public override string Symbol { get { return Symbols.NexusThrow; } }
			public override byte BaseDamage { get { return 0; } }
			public override bool ReleaseWhenDone => true;
		}

		// Grab from the front and throw.
		private class NexusThrowState : GrappleAttackState
		{
			public override string Symbol { get { return Symbols.NexusThrow; } }
			public override byte BaseDamage { get { return 0; } }
			public override bool ReleaseWhenDone => true;
			/// <summary>
			/// Unlike the rear throw, this throw keeps going if the hold is released or the victim
			/// is defeated mid-animation.
			/// </summary>
			public override bool InterruptedByRelease => false;
			public override bool InterruptedByVictimDefeat => false;
		}

		public class GeyserState : SpecialAttackState
		{
			public override byte Points { get { return 31; } }

			public override byte BaseDamage { get { return SkullFountainInterval; } }
			public override string Symbol { get { return Symbols.Geyser; } }
			/// <summary>
			/// Gravity is off while the geyser is cast, so Ether holds its height during the
			/// animation.
			/// </summary>
			public override bool ApplyGravity { get { return false; } }
		}

		void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpKick);
		}

		void State_NexusThrowBehind_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The explicit cast throws if HeldActor is not a Character, whereas NexusThrow's begin
			// uses as and passes null instead. The portal opens 64 units along DirectionX; for
			// example, at X=100 with DirectionX 1 it opens at X=164.
			Character victim = (Character)HeldActor;
			SetAnimation(new TagSet(Symbols.NexusThrowBehind), updateContext);
			updateContext.Spawn(NexusPortal.Create(updateContext, this, victim, new Position(position.X + 64 * DirectionX, position.Y, position.Z)));
		}

		void State_NexusThrow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.NexusThrow), updateContext);
			updateContext.Spawn(NexusPortal.Create(updateContext, this, HeldActor as Character, new Position(position.X + 64 * DirectionX, position.Y, position.Z)));
		}

		void State_Geyser_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Geyser);
		}

		/// <summary>
		/// The geyser appears only on the ThrowRelease trigger, 24 units ahead along DirectionX.
		/// Its Y comes from a ground-height lookup at that X/Z starting from Ether's own Y, and its
		/// Z is one less than Ether's.
		/// </summary>
		void State_Geyser_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Position spawnAt = position;
				spawnAt.X += 24 * DirectionX;
				spawnAt.Y = updateContext.physics.GetGroundHeightAt(spawnAt.X, spawnAt.Z, spawnAt.Y, spawnAt.Y + 1, null, false);
				spawnAt.Z -= 1;
				updateContext.Spawn(new Geyser(updateContext, this, GetState<GeyserState>(), spawnAt, this.facingLeft));
			}
		}

		unsafe void State_Geyser_MovePrediction(PredictionStart start, int groundY,
												Animation animation, int frameNumber, List<string> triggers,
												Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			// Mirrors the spawn: on the frame carrying ThrowRelease, the geyser effect animation
			// is predicted grounded and offset 24 in X. The null check covers frames with no
			// trigger list.
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.geyser.DefaultAnimation, start.Grounded(groundY).Offset(24, 0, 0), dangerBuffer, aim);
			}
		}

		protected void State_Falling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			base.State_Falling_BeginState(updateContext, previousState);
			// After the base falling setup, the animation is replaced with the special free-fall
			// one.
			SetAnimation(new TagSet(Symbols.FreeFall, Symbols.Special), updateContext);
		}
		
		protected void State_Falling_Update(UpdateContext updateContext)
		{
			FallingTick(updateContext, -17);
			
			// Steering input is read every falling tick, after FallingTick has run.
			movement = updateContext.input.GetSimpleMovement();
		}
		
		protected void State_JumpFalling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			base.State_JumpFalling_BeginState(updateContext, previousState);
			SetAnimation(new TagSet(Symbols.FreeFall, Symbols.Special), updateContext);
		}
		
		protected void State_JumpFalling_Update(UpdateContext updateContext)
		{
			// If a double jump replaces this state, returning here keeps the falling tick from
			// running for the state that was just left.
			if (TryReplaceWithDoubleJump(updateContext))
			{
				return;
			}
			
			movement = updateContext.input.GetSimpleMovement();
			// Reuses the plain falling update, which reads movement again after the tick.
			State_Falling_Update(updateContext);
		}

		protected override int ChargeKickTime { get { return charge3Time; } }

		/// <summary>
		/// The else-if chain tests thresholds in ascending order and sets at most one flash length
		/// per tick (4, 6 or 8 frames).
		/// </summary>
		protected override void FlashTick(UpdateContext updateContext)
		{
			if (DidKickBecomeCharged(updateContext, charge1Time))
			{
				whiteFlashFrames = 4;
			}
			else if (DidKickBecomeCharged(updateContext, charge2Time))
			{
				whiteFlashFrames = 6;
			}
			else if (DidKickBecomeCharged(updateContext, charge3Time))
			{
				whiteFlashFrames = 8;
			}
			else
			{
				// If queued, flash in preparation
				if (IsBoss && IsBuildingCharge(updateContext))
				{
					int queuedFrames = updateContext.GameState.frameCounter - this.lastKickButtonTime;
					ChargeKickShouldFlash(queuedFrames);
				}
			}
		}

		public override MoveTable GetMoveTable() { return moveTable; }

		private static MoveTable SetupMoveTable()
		{
			// The builder writes the static field through the out parameter, so moveTable already
			// points at the table being filled before the method returns it.
			var builder = new MoveTableBuilder<Ether>(out moveTable);
			MoveTableAddStandardMoves<Ether>(builder);

			// Add the special moves here.
			builder.Add<NexusThrowState>(MoveFlags.GrappleFront, PlayerButton.Kick);
			builder.Add<NexusThrowBehindState>(MoveFlags.GrappleBack, PlayerButton.Kick);
			
			builder.Add<JabState>(MoveFlags.Grounded, PlayerButton.Punch);
			builder.Add<MopSwingState>(MoveFlags.Grounded, PlayerButton.Kick);
			// Direction plus Special picks the special: Right gives the rune, Down the spiral, Up
			// the geyser, and Kick or Punch with Special give spirits or wrath.
			builder.Add<VortexRuneState>(MoveFlags.Grounded, Combine(PlayerButton.Right, PlayerButton.Special));
			// AiDodge marks the spiral as a move the AI may use to dodge. NexusSpiralEnterState's
			// SetTarget lets the AI choose the landing point.
			builder.Add<NexusSpiralEnterState>(MoveFlags.Grounded | MoveFlags.AiDodge, Combine(PlayerButton.Down, PlayerButton.Special));
			builder.Add<GeyserState>(MoveFlags.Grounded, Combine(PlayerButton.Up, PlayerButton.Special));
			builder.Add<SpiritsState>(MoveFlags.Grounded, Combine(PlayerButton.Kick, PlayerButton.Special));
			builder.Add<WrathState>(MoveFlags.Grounded, Combine(PlayerButton.Punch, PlayerButton.Special));

			// Standing
			MoveSequencer<Ether> groundedSequencer = builder.CreateSequencer(MoveFlags.Grounded);
			// The two grounded combos share their first two inputs: Punch, Punch, Punch ends in
			// OverheadSwing, and Punch, Punch, Kick ends in MopSwing.
			var abiDabiSequencer = groundedSequencer.Sequence<JabState>(PlayerButton.Punch)
													.Sequence<JabState>(PlayerButton.Punch)
													.Sequence<OverheadSwingState>(PlayerButton.Punch);
			groundedSequencer.Sequence<JabState>(PlayerButton.Punch)
							 .Sequence<JabState>(PlayerButton.Punch)
							 .Sequence<MopSwingState>(PlayerButton.Kick);

			// Running
			var runSequencer = builder.CreateSequencer(MoveFlags.Running);
			// While running, either attack button gives the same FatalSweep.
			runSequencer.Sequence<FatalSweepState>(PlayerButton.Punch);
			runSequencer.Sequence<FatalSweepState>(PlayerButton.Kick);
			
			// Air Attacks
			builder.Add<JumpSwingState>(MoveFlags.Standard | MoveFlags.Special | MoveFlags.Airborne, PlayerButton.Punch);
			builder.Add<JumpKickState>(MoveFlags.Standard | MoveFlags.Special | MoveFlags.Airborne, PlayerButton.Kick);

			// The usual charge attacks.
			builder.AddChargeMove<FinalitySweepOneState>(MoveFlags.Grounded, PlayerButton.Kick, charge1Time);
			builder.AddChargeMove<FinalitySweepTwoState>(MoveFlags.Grounded, PlayerButton.Kick, charge2Time);
			builder.AddChargeMove<FinalitySweepThreeState>(MoveFlags.Grounded, PlayerButton.Kick, charge3Time);

			return moveTable;
		}


		public class NexusSpiralEnterState : SpecialAttackState, Ambulator.IAiTeleportMove
		{
			public override byte Points { get { return 15; } }
			public override byte BaseDamage { get { return 5; } }
			
			public override string Symbol { get { return Symbols.NexusSpiralEnter; } }

			/// <summary>
			/// Casts the owner to Ether, so this only works when the AI owner is an Ether; any
			/// other owner makes the cast throw.
			/// </summary>
			public void SetTarget(Ambulator owner, Position target)
			{
				((Ether)owner).target = target;
			}
		}

		public class NexusSpiralExitState : AttackState, IIgnoreMoveList
		{
			public override string Symbol { get { return Symbols.NexusSpiralExit; } }
		}
		
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			// No shadow is drawn for entrance frames 0 to 32 or during either spiral state.
			if (this.CurrentState is EntranceState && this.currentAnimation.frame < 33)
			{
				return;
			}
			if (this.CurrentState is NexusSpiralEnterState || this.CurrentState is NexusSpiralExitState)
			{
				return;
			}
			base.RegisterShadow(shadowCasterList, definitions, sp);
		}
		
		void State_NexusSpiralEnter_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Find somebody to eat...
			Character target = NavigationHelpers.GetClosestViableTarget(this, updateContext, true, true);
			
			if (target == null)
			{
				// With no viable target, Ether lands where it started.
				this.target = this.position;
			}
			else
			{
				// The landing point keeps the target's X and Z but takes its Y from a ground
				// lookup under the target bounded by 10000.
				int groundY = updateContext.physics.GetGroundHeightAt(target.position.X, target.position.Z, target.position.Y, 10000, this, false);
				this.target = new Position(target.position.X, groundY, target.position.Z);
			}

			ResetAnimation(updateContext, Symbols.NexusSpiralEnter);
		}

		void State_NexusSpiralEnter_Update(UpdateContext updateContext)
		{
			// The enter animation plays out fully before the exit state teleports Ether.
			if (currentAnimation.Done)
			{
				SetState<NexusSpiralExitState>(updateContext);
			}
		}
		
		/// <summary>
		/// The teleport happens in one step at the start of the exit state, before the exit
		/// animation is set.
		/// </summary>
		void State_NexusSpiralExit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Warp to anti-target
			position = target;

			// Do the appropriate reversal animation
			SetAnimation(new TagSet(Symbols.NexusSpiralExit), updateContext);
		}

		/// <summary>
		/// Base for the three charge levels, which differ only in their trigger handlers and
		/// predictions. All fountains reference this base state's instance, whichever level spawned
		/// them.
		/// </summary>
		public class FinalitySweepState : SpecialAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
			public override string Symbol { get { return Symbols.FinalitySweepStart; } }
			public override bool ApplyGravity { get { return false; } }
		}
		
		private class FinalitySweepThreeState : FinalitySweepState
		{
		}
		
		private class FinalitySweepTwoState : FinalitySweepState
		{
		}

		private class FinalitySweepOneState : FinalitySweepState
		{
		}

		/// <summary>
		/// Level one spawns a single fountain at Ether's position with no stagger when the One
		/// trigger fires.
		/// </summary>
		void State_FinalitySweepOne_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.One))
			{
				updateContext.Spawn(new SkullFountain(updateContext, this, GetState<FinalitySweepState>(), this.position, this.facingLeft, 0));
			}
		}

		void State_FinalitySweepTwo_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.Two))
			{
				// Level two spawns fountains at -15 and +40 along DirectionX, the second staggered
				// by SkullFountainInterval.
				updateContext.Spawn(new SkullFountain(updateContext, this, GetState<FinalitySweepState>(), this.position + new Position(DirectionX * -15, 0, 0), this.facingLeft, 0));
				updateContext.Spawn(new SkullFountain(updateContext, this, GetState<FinalitySweepState>(), this.position + new Position(DirectionX * 40, 0, 0), this.facingLeft, SkullFountainInterval));
			}
		}

		void State_FinalitySweepThree_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.Three))
			{
				// Level three spawns fountains at -25, +30 and +85 with staggers 0, 10 and 20. For
				// example, at X=200 with DirectionX -1 they land at 225, 170 and 115.
				updateContext.Spawn(new SkullFountain(updateContext, this, GetState<FinalitySweepState>(), this.position + new Position(DirectionX * -25, 0, 0), this.facingLeft, 0));
				updateContext.Spawn(new SkullFountain(updateContext, this, GetState<FinalitySweepState>(), this.position + new Position(DirectionX * 30, 0, 0), this.facingLeft, SkullFountainInterval));
				updateContext.Spawn(new SkullFountain(updateContext, this, GetState<FinalitySweepState>(), this.position + new Position(DirectionX * 85, 0, 0), this.facingLeft, 20));
			}
		}

		unsafe void State_FinalitySweepOne_MovePrediction(PredictionStart start, int groundY,
														  Animation animation, int frameNumber, List<string> triggers,
														  Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.One))
			{
				// Each prediction uses the same trigger and X offsets as its spawn handler. The
				// third Offset argument carries the same stagger values as the spawns.
				MovePrediction.GetPredictionForEffectAnimation(definitions.skullFountain.DefaultAnimation, start.Grounded(groundY), dangerBuffer, aim);
			}
		}

		unsafe void State_FinalitySweepTwo_MovePrediction(PredictionStart start, int groundY,
														  Animation animation, int frameNumber, List<string> triggers,
														  Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.Two))
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.skullFountain.DefaultAnimation, start.Grounded(groundY).Offset(-15, 0, 0), dangerBuffer, aim);
				MovePrediction.GetPredictionForEffectAnimation(definitions.skullFountain.DefaultAnimation, start.Grounded(groundY).Offset(40, 0, SkullFountainInterval), dangerBuffer, aim);
			}
		}

		unsafe void State_FinalitySweepThree_MovePrediction(PredictionStart start, int groundY,
															Animation animation, int frameNumber, List<string> triggers,
															Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.Three))
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.skullFountain.DefaultAnimation, start.Grounded(groundY).Offset(-25, 0, 0), dangerBuffer, aim);
				MovePrediction.GetPredictionForEffectAnimation(definitions.skullFountain.DefaultAnimation, start.Grounded(groundY).Offset(30, 0, SkullFountainInterval), dangerBuffer, aim);
				MovePrediction.GetPredictionForEffectAnimation(definitions.skullFountain.DefaultAnimation, start.Grounded(groundY).Offset(85, 0, 20), dangerBuffer, aim);
			}
		}
		
		public class VortexRuneState : SpecialAttackState
		{
			public override byte Points { get { return 31; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.VortexRune; } }
		}

		void State_VortexRune_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The counter is set before the rune spawns, and the rune spawns only once here, no
			// matter how many loops follow.
			this.vortexRuneRotations = 2;
			// The rune is placed 35 units above Ether's position, matching the prediction offset.
			updateContext.Spawn(new VortexRune(updateContext, this, GetState<VortexRuneState>(), this.position + new Position(0, 35, 0), false));
			State_SpecialAttack_BeginState(updateContext, previousState);
		}
		
		void State_VortexRune_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				// Trace: 2 becomes 1 on the first finish and the animation restarts, then 0 on the
				// second finish with no restart, so the animation plays twice.
				vortexRuneRotations--;
				
				if (vortexRuneRotations > 0)
				{
					// Repeat.
					currentAnimation.frame = 0;
				}
			}

			// The shared special-attack update runs every tick, including the tick a loop
			// restarts.
			State_SpecialAttack_Update(updateContext);
		}
		
		unsafe void State_VortexRune_MovePrediction(PredictionStart start, int groundY,
			Animation animation, int frameNumber, List<string> triggers,
			Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			// Just ignore updates, assume the rune spawns instantly at the start.
			if (frameNumber == 0)
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.vortexRune.DefaultAnimation, start.Offset(0, 35, 0), dangerBuffer, aim);
			}
		}

		private class SpiritsState : SpecialAttackState
		{
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.Spirits; } }
		}

		void State_Spirits_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Delegates entirely to the shared special-attack begin.
			State_SpecialAttack_BeginState(updateContext, previousState);
		}

		void State_Spirits_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var cherub = Cherub.Create(updateContext, this, GetState<SpiritsState>());
				// The cherub starts 33 units ahead along DirectionX and 33 units up.
				cherub.position = new Position(this.position.X + 33 * DirectionX, this.position.Y + 33, this.position.Z);

				// The cherub is put into SeekingState before Spawn, so it enters the world already
				// seeking.
				cherub.SetState<Cherub.SeekingState>(updateContext);

				updateContext.Spawn(cherub);
			}
		}
		
		public class WrathState : SpecialAttackState
		{
			public override byte Points { get { return 31; } }
			public override byte BaseDamage { get { return SkullFountainInterval; } }
			public override string Symbol { get { return Symbols.Wrath; } }
		}

		void State_Wrath_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Wrath);
		}

		void State_Wrath_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Two wraths are tried, 75 units behind and 75 units ahead along DirectionX. Each
				// goes through TrySpawnWrath, which can skip either one alone.
				Position left = position;
				left.X -= 75 * DirectionX;
				TrySpawnWrath(updateContext, left);

				Position right = position;
				right.X += 75 * DirectionX;
				TrySpawnWrath(updateContext, right);
			}
		}

		void TrySpawnWrath(UpdateContext updateContext, Position p)
		{
			// Ground is searched from p.Y up to p.Y plus the wrath's physicsHeight. A result of
			// 10000 is treated as no ground found, and that wrath is not spawned.
			p.Y = updateContext.physics.GetGroundHeightAt(p.X, p.Z, p.Y, p.Y + updateContext.Definitions.wrath.physicsHeight, null);
			if (p.Y != 10000)
			{
				updateContext.Spawn(new Wrath(updateContext, this, GetState<WrathState>(), p, this.facingLeft));
			}
		}
		
		unsafe void State_Wrath_MovePrediction(PredictionStart start, int groundY,
											   Animation animation, int frameNumber, List<string> triggers,
											   Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			// Predict at animation start
			if (frameNumber == 0)
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.wrath.DefaultAnimation, start.Grounded(groundY).Offset(1*75, 0, 0), dangerBuffer, aim);
				MovePrediction.GetPredictionForEffectAnimation(definitions.wrath.DefaultAnimation, start.Grounded(groundY).Offset(-1*75, 0, 0), dangerBuffer, aim);
			}
		}
	}
}
