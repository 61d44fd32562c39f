/*
 * Defines the RichKid fighter. Its attack-state classes are bound to input by a static move table:
 * grapple moves from the front, punch chains ending in an uppercut, two specials, a running dice
 * roll and a jump punch. MoneyDown is split across three states linked through FallingSymbol and
 * LandingSymbol. Gravity is off only in the first of these, and all three allow downed hits.
 * Grapple states start through ExecuteGrapple with a victim state. The KO grapple hits, knocks out
 * and releases its victim when its animation raises the Attack trigger.
 */
using Pixel3D.Animations;
using Pixel3D;
using System;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Gangs
{
	public sealed class RichKid : Character, ICanBeCloned
	{
		class JabState : AttackState
		{
			public override string Symbol { get { return Symbols.Jab; } }

			public override byte BaseDamage { get { return 2; } }
		}

		class StraightState : AttackState
		{
			public override string Symbol { get { return Symbols.Straight; } }

			public override byte BaseDamage { get { return 2; } }
		}

		class UppercutState : AttackState
		{
			public override string Symbol { get { return Symbols.RichKidUppercut; } }

			public override byte BaseDamage { get { return 5; } }
		}

		class JumpPunchState : AirAttackState
		{
			public override string Symbol { get { return Symbols.JumpPunch; } }

			public override byte BaseDamage { get { return 5; } }
		}

		/// <summary>
		/// Its Symbol is GrapplePunch, but State_FamilyJewelsBreaker_BeginState passes
		/// Symbols.FamilyJewelsBreaker to ExecuteGrapple.
		/// </summary>
		class FamilyJewelsBreakerState : GrappleAttackState
		{
			public override string Symbol { get { return Symbols.GrapplePunch; } }

			public override byte BaseDamage { get { return 2; } }
		}

		/// <summary>
		/// Overrides ReleaseWhenDone to true and InterruptedByRelease to false. The hold is also
		/// released directly in State_GrappleKo_AnimationTriggers.
		/// </summary>
		class GrappleKoState : GrappleAttackState
		{
			public override string Symbol { get { return Symbols.GrappleKo; } }

			public override byte BaseDamage { get { return 5; } }

			public override bool ReleaseWhenDone { get { return true; } }

			public override bool InterruptedByRelease { get { return false; } }
		}

		/// <summary>
		/// Unlike the other running attacks in these files, it applies gravity during the roll, and
		/// it skips the slide stop.
		/// </summary>
		class DiceRollState : RunningAttackState
		{
			public override byte BaseDamage { get { return 2; } }

			public override string Symbol { get { return Symbols.DiceRoll; } }
			
			public override bool ApplyGravity { get { return true; } }

			public override bool SlideStop { get { return false; } }
		}

		/// <summary>
		/// The first of three MoneyDown states. FallingSymbol names MoneyDownFall, whose
		/// LandingSymbol in turn names MoneyDownLand.
		/// </summary>
		class MoneyDownState : SplitSpecialAttackState
		{
			public override byte Points { get { return 15; } }

			public override byte BaseDamage { get { return 5; } }

			public override string Symbol { get { return Symbols.MoneyDown; } }

			public override string FallingSymbol { get { return Symbols.MoneyDownFall; } }

			public override bool ApplyGravity { get { return false; } }

			public override bool AllowDownedHits { get { return true; } }
		}

		/// <summary>
		/// Turns gravity back on after the gravity-free opening state.
		/// </summary>
		class MoneyDownFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage { get { return 5; } }

			public override string Symbol { get { return Symbols.MoneyDownFall; } }

			public override string LandingSymbol { get { return Symbols.MoneyDownLand; } }

			public override bool ApplyGravity { get { return true; } }

			public override bool AllowDownedHits { get { return true; } }
		}

		class MoneyDownLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage { get { return 5; } }

			public override string Symbol { get { return Symbols.MoneyDownLand; } }

			public override bool AllowDownedHits { get { return true; } }
		}

		/// <summary>
		/// CanCancel is true, and its update simply delegates to the shared special-attack update.
		/// </summary>
		class BankrupunchState : SpecialAttackState
		{
			public override string Symbol { get { return Symbols.Bankrupunch; } }

			public override byte Points { get { return 15; } }

			public override byte BaseDamage { get { return 5; } }

			public override bool CanCancel { get { return true; } }
		}

		/// <summary>
		/// Shared by every RichKid instance. It is assigned only through SetupMoveTable's
		/// MoveTableBuilder.Create call, so it is null before that runs.
		/// </summary>
		private static MoveTable moveTable;

		public override CharacterType Type { get { return CharacterType.RichKid; } }

		bool ICanBeCloned.IsClone { get; set; }

		public RichKid(AnimationSet animationSet)
			: base(animationSet)
		{ }

		public RichKid(Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			SetState<Ambulator.IdleState>(updateContext);
		}

		#region Factory

		public static RichKid Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var richKid = CharacterFactory.Character<RichKid>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.richKidSkins);
			return richKid;
		}

		public static RichKid CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var richKid = CharacterFactory.Character<RichKid>(updateContext, position, NamingType.None, controllerType, team, new AnimationSet[] { updateContext.GameState.definitions.richKidClone });
			(richKid as ICanBeCloned).IsClone = true;
			return richKid;
		}
		#endregion

		#region Moves
		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<RichKid> builder;
			MoveTableBuilder<RichKid>.Create(out moveTable, out builder);

			MoveTableAddStandardMoves(builder);

			// From a front grapple, Punch gives the jewels breaker and Kick gives the KO throw.
			builder.Add<FamilyJewelsBreakerState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			builder.Add<GrappleKoState>(MoveFlags.GrappleFront, PlayerButton.Kick);

			{
				var seq = builder.CreateSequencer(MoveFlags.Grounded);

				// A standalone Kick on the ground gives the uppercut.
				seq.Sequence<UppercutState>(PlayerButton.Kick);
				seq.Sequence<BankrupunchState>(PlayerButton.Special);
				seq.Sequence<MoneyDownState>(Combine(PlayerButton.Up, PlayerButton.Special));
				{
					// Kick finishes every punch chain defined below with an uppercut: after Jab,
					// Jab, Straight, after Jab, Jab, and after a single Jab.
					var twoHit1 = seq.Sequence<JabState>(PlayerButton.Punch);
					var twoHit2 = twoHit1.Sequence<JabState>(PlayerButton.Punch);
					var twoHit3 = twoHit2.Sequence<StraightState>(PlayerButton.Punch);
					twoHit3.Sequence<UppercutState>(PlayerButton.Kick);

					var threeHit1 = seq.Sequence<JabState>(PlayerButton.Punch);
					var threeHit2 = threeHit1.Sequence<JabState>(PlayerButton.Punch);
					var threeHit3 = threeHit2.Sequence<UppercutState>(PlayerButton.Kick);
				}
				{
					var isolated2 = seq.Sequence<JabState>(PlayerButton.Punch).Sequence<UppercutState>(PlayerButton.Kick);
				}
			}

			{
				var seq = builder.CreateSequencer(MoveFlags.Running);
				seq.Sequence<DiceRollState>(PlayerButton.Punch);
				seq.Sequence<DiceRollState>(PlayerButton.Kick);
			}

			{
				var seq = builder.CreateSequencer(MoveFlags.Airborne);
				seq.Sequence<JumpPunchState>(PlayerButton.Punch);
				seq.Sequence<JumpPunchState>(PlayerButton.Kick);
			}

			return moveTable;
		}
		#endregion

		void State_FamilyJewelsBreaker_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<FamilyJewelsBreakerVictimState>(updateContext, Symbols.FamilyJewelsBreaker);
		}
		void State_GrappleKo_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<GrappleKoVictimState>(updateContext, Symbols.GrappleKo);
		}
		/// <summary>
		/// Everything happens on the animation frame that raises the Attack trigger.
		/// </summary>
		void State_GrappleKo_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.Attack))
			{
				var thrown = HeldActor as Character;
				// If the hold is gone or is not a Character, the move aborts into GrabFailState
				// and the victim is left untouched.
				if (thrown == null)
				{
					SetState<GrabFailState>(updateContext);
					return;
				}

				// Applies the hit using this state's damage before the victim is switched to
				// KoPunchState.
				GrappleAttackTick(updateContext, (GrappleKoState)CurrentState, thrown);

				thrown.SetState<KoPunchState>(updateContext);

				// HeldActor is read again because the hit and the victim's state change run in
				// between, and the hold is released only if it still exists.
				if (HeldActor != null)
				{
					ReleaseHoldOn(updateContext, HeldActor);
				}
			}
		}

		void State_Bankrupunch_Update(UpdateContext updateContext)
		{
			State_SpecialAttack_Update(updateContext);
		}
	}
}
