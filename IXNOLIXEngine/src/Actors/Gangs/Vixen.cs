/*
 * Defines a fighter that can double jump and, while in that double jump, tries a special-move hit
 * on each jump update through an acro circus tick. Two factory methods build instances through
 * CharacterFactory. One uses random naming and the normal skins. The other is unnamed, uses the
 * clone definitions and is flagged as a clone. Attack states are small nested classes that only
 * override symbols, damage, points and flags, and SetupMoveTable wires them to buttons in one
 * static table shared by every instance; the jumping and jump-falling handlers wrap the base ones
 * to reset, drive and end the acro circus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Gangs
{
	public sealed class Vixen : Character, ICanBeCloned, IAmFemale
	{
		#region Constructor
		/// <summary>
		/// Builds from an animation set only and picks no initial state; the other constructor puts
		/// the character into IdleState.
		/// </summary>
		public Vixen(AnimationSet animationSet)
			: base(animationSet)
		{
		}

		/// <summary>
		/// Builds from a level Thing and enters IdleState right after base construction, so the
		/// character starts idle.
		/// </summary>
		public Vixen(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			SetState<IdleState>(updateContext);
			return;
		}

		/// <summary>
		/// Creates a normal Vixen with a random name and one of the skins listed in the game
		/// definitions.
		/// </summary>
		public static Vixen Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Vixen vixen = CharacterFactory.Character<Vixen>(
				updateContext,
				position,
				NamingType.Random,
				controllerType,
				team,
                updateContext.GameState.definitions.vixenSkins
				);

			return vixen;
		}

		/// <summary>
		/// Creates an unnamed copy from the clone definitions, then marks it through the explicit
		/// interface, since IsClone is not visible on Vixen itself.
		/// </summary>
		public static Vixen CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Vixen vixen = CharacterFactory.Character<Vixen>(
				updateContext,
				position,
                NamingType.None,
				controllerType,
				team,
                updateContext.GameState.definitions.vixenClone
				);

			((ICanBeCloned)vixen).IsClone = true;
			return vixen;
		}

		#endregion

		public override CharacterType Type
		{
			get { return CharacterType.Vixen; }
		}

		/// <summary>
		/// Explicit interface auto-property, false by default; in this class only CreateClone sets
		/// it.
		/// </summary>
		bool ICanBeCloned.IsClone { get; set; }

		public override bool CanDoubleJump
		{
			get
			{
				return true;
			}
		}

		#region Move Table
		/// <summary>
		/// Shared by every Vixen; filled through the builder's out parameter in SetupMoveTable and
		/// null until that has run.
		/// </summary>
		private static MoveTable moveTable;

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		/// <summary>
		/// Each nested state below only supplies the animation symbol, damage and flags that its
		/// base attack state reads.
		/// </summary>
		private class PunchState : AttackState
		{
			public override string Symbol { get { return Symbols.Punch; } }
			public override byte BaseDamage { get { return 2; } }
		}
		private class HammerPunchState : AttackState
		{
			public override string Symbol { get { return Symbols.HammerPunch; } }
			public override byte BaseDamage { get { return 2; } }
		}
		private class HighKickState : AttackState
		{
			public override string Symbol { get { return Symbols.HighKick; } }
			public override byte BaseDamage { get { return 2; } }
		}

		private class RunningFlipKickState : RunningAttackState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.RunningFlipKick; } }
			public override bool ApplyGravity { get { return true; } }
			public override bool SlideStop { get { return false; } }
		}
		/// <summary>
		/// First part of a three-part move: FallingSymbol names the fall state, whose LandingSymbol
		/// names the land state, giving RunningHighFlipKick, then RunningHighFlipKickFall, then
		/// RunningHighFlipKickLand. All three carry damage 5 and allow downed hits; only this first
		/// part sets Points.
		/// </summary>
		private class RunningHighFlipKickState : SplitSpecialAttackState
		{
			public override byte Points { get { return 15; } }
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.RunningHighFlipKick; } }
			public override string FallingSymbol { get { return Symbols.RunningHighFlipKickFall; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool AllowDownedHits { get { return true; } }
		}
		private class RunningHighFlipKickFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.RunningHighFlipKickFall; } }
			public override string LandingSymbol { get { return Symbols.RunningHighFlipKickLand; } }
			public override bool ApplyGravity { get { return true; } }
			public override bool AllowDownedHits { get { return true; } }
		}
		private class RunningHighFlipKickLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.RunningHighFlipKickLand; } }
			public override bool AllowDownedHits { get { return true; } }
		}

		/// <summary>
		/// Same three-part chain as the running high flip kick but with damage 2 and 7 points:
		/// DiveKick, DiveKickFall, DiveKickLand.
		/// </summary>
		private class DiveKickState : SplitSpecialAttackState
		{
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.DiveKick; } }
			public override string FallingSymbol { get { return Symbols.DiveKickFall; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool AllowDownedHits { get { return true; } }
		}
		private class DiveKickFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.DiveKickFall; } }
			public override string LandingSymbol { get { return Symbols.DiveKickLand; } }
			public override bool ApplyGravity { get { return true; } }
			public override bool AllowDownedHits { get { return true; } }
		}
		private class DiveKickLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.DiveKickLand; } }
			public override bool AllowDownedHits { get { return true; } }
		}

		private class WhipState : SpecialAttackState
		{
			public override byte Points { get { return 15; } }
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.Whip; } }
			public override bool InterruptedByGravity { get { return true; } }
			public override bool CanCancel { get { return true; } }
		}

		/// <summary>
		/// Standard moves go in first, then Vixen's own. Grounded: Kick gives HighKick, Special
		/// gives Whip, Up with Special gives DiveKick, and Punch, Punch, Kick runs PunchState,
		/// HammerPunchState, HighKickState. Running: Punch gives the high flip kick and Kick the
		/// plain flip kick.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<Vixen> moveTableBuilder = new MoveTableBuilder<Vixen>(out moveTable);

			MoveTableAddStandardMoves(moveTableBuilder);

			// Either attack button during a front grapple performs HighKick.
			moveTableBuilder.Add<HighKickState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			moveTableBuilder.Add<HighKickState>(MoveFlags.GrappleFront, PlayerButton.Kick);

			MoveSequencer<Vixen> rootSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Grounded);

			rootSequencer.Sequence<HighKickState>(PlayerButton.Kick);
			rootSequencer.Sequence<WhipState>(PlayerButton.Special);
			rootSequencer.Sequence<DiveKickState>(Combine(PlayerButton.Up, PlayerButton.Special));

			var punchSequencer =
			rootSequencer.Sequence<PunchState>(PlayerButton.Punch);

			var hammerPunchSequencer =
			punchSequencer.Sequence<HammerPunchState>(PlayerButton.Punch);

			hammerPunchSequencer.Sequence<HighKickState>(PlayerButton.Kick);

			// Adds the shorter Punch then Kick branch from the grounded root.
			rootSequencer.Sequence<PunchState>(PlayerButton.Punch).Sequence<HighKickState>(PlayerButton.Kick);
			
			MoveSequencer<Vixen> runningMovesSequencer;

			runningMovesSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Running);
			
			runningMovesSequencer.Sequence<RunningHighFlipKickState>(PlayerButton.Punch);
			runningMovesSequencer.Sequence<RunningFlipKickState>(PlayerButton.Kick);

			return moveTable;
		}
		#endregion
		#region State_Jumping
		/// <summary>
		/// After the base setup, a double jump clears the frame tracker so AcroCircusTick counts
		/// from zero; with the last frame null, the first tick always counts as a new frame.
		/// </summary>
		protected void State_Jumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			base.State_Jumping_BeginState(updateContext, previousState);

			if (didDoubleJump)
			{
				acroCircusLastFrame = null;
				acroCircusFrameCount = 0;
			}
		}
		protected void State_Jumping_Update(UpdateContext updateContext)
		{
			// The acro circus hit check runs before the base jump update on every tick.
			AcroCircusTick(updateContext);
			base.State_Jumping_Update(updateContext);
		}
		#endregion
		#region State_JumpFalling

		protected void State_JumpFalling_Update(UpdateContext updateContext)
		{
			AcroCircusTick(updateContext);
			base.State_JumpFalling_Update(updateContext);
		}

		/// <summary>
		/// Reuses the falling end handler, then clears attack state only when the jump was a double
		/// jump, ending the acro circus attack.
		/// </summary>
		protected void State_JumpFalling_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			State_Falling_EndState(updateContext, nextState);

			if (didDoubleJump)
			{
				ResetAttackState();
			}
		}

		#endregion

		/// <summary>
		/// True for as long as didDoubleJump is set; AcroCircusTick does nothing otherwise.
		/// </summary>
		public bool IsInAcroCircus
		{
			get
			{
				return didDoubleJump;
			}
		}

		#region AcroCircus
		/// <summary>
		/// Supplies symbol, damage and points for the acro circus hits; it is not added to the move
		/// table here, and AcroCircusTick reads its damage through GetSpecialMoveDamage.
		/// </summary>
		public class AcroCircusState : SpecialAttackState, ICanBeJumpedOn
		{
			public override string Symbol { get { return Symbols.Rolling; } }
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
		}

		/// <summary>
		/// Trigger lists used on even and odd counted frames; the odd list adds ClearEffect.
		/// </summary>
		private static readonly List<string> AcroCircusTriggersEven = new List<string>() { Symbols.Punch, Symbols.Attack, };
		private static readonly List<string> AcroCircusTriggersOdd = new List<string>() { Symbols.Punch, Symbols.Attack, Symbols.ClearEffect, };

		/// <summary>
		/// Counts animation frame changes and picks the trigger list by parity. Example: after the
		/// reset, a first frame F1 raises the count to 1, so the odd list is used; further ticks on
		/// F1 keep 1; moving to F2 gives 2 and the even list. Each tick tries a hit with the acro
		/// circus damage and records a landed special when it connects.
		/// </summary>
		private void AcroCircusTick(UpdateContext updateContext)
		{
			if (IsInAcroCircus)
			{
				if (CurrentFrame != acroCircusLastFrame)
					acroCircusFrameCount++;

				acroCircusLastFrame = CurrentFrame;

				var triggers = (acroCircusFrameCount % 2 == 0) ? AcroCircusTriggersEven : AcroCircusTriggersOdd;
				short damage = GetSpecialMoveDamage<AcroCircusState>(updateContext);

				if (TryHitSomething(updateContext, triggers, false, false, damage))
				{
					TrackSpecialsLanded(updateContext);
				}
			}
		}

		/// <summary>
		/// Frame changes seen since the last double-jump reset; only its parity is used.
		/// </summary>
		private int acroCircusFrameCount;
		/// <summary>
		/// Frame seen on the previous tick; null right after a reset.
		/// </summary>
		private AnimationFrame acroCircusLastFrame;
		#endregion
	}
}
