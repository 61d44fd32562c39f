/*
 * Builds a practice and trap target that never speaks and has a small set of moves. The two static
 * factories make it from the same definition. The trap version gets a combat controller on
 * Team.Bad, and the training version gets no controller on Team.Training. Every path shown here
 * that takes an update context starts it in FallingState. When it dies, it is destroyed at once.
 */
using System;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;

namespace IXNOLIX.Engine.Actors.Gangs
{
	public sealed class Dummy : Character, IDontSpeak
	{
		#region-------- Fields --------

		/// <summary>
		/// Shared by every Dummy. Only SetupMoveTable writes it, through the builder's out
		/// parameter, so it stays null until that method has run.
		/// </summary>
		static MoveTable moveTable;

		#endregion

		public override CharacterType Type { get { return CharacterType.Dummy; } }
		#region-------- Constructors --------

		public Dummy(AnimationSet animationSet) : base(animationSet) { }
		public Dummy(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			SetState<FallingState>( updateContext, false);
		}
		#endregion
		#region-------- Methods --------

        /// <summary>
        /// The dead dummy is removed from the world immediately instead of being left in the level.
        /// </summary>
        protected override void AfterDeath(UpdateContext updateContext)
        {
            updateContext.Destroy(this);
        }

		public static Dummy CreateForTrap(UpdateContext updateContext, Position position)
		{
			// A combat controller on Team.Bad lets this version fight. CreateForTraining below
			// differs only in its controller and team.
			Dummy dummy = CharacterFactory.Character<Dummy>(updateContext, position, NamingType.None, 
                ControllerType.Combat, Team.Bad, 
                new[] { updateContext.GameState.definitions.dummy, });

			dummy.SetState<FallingState>(updateContext, false);
            
            return dummy;
		}

        public static Dummy CreateForTraining(UpdateContext updateContext, Position position)
        {
            var dummy = CharacterFactory.Character<Dummy>(updateContext, position, NamingType.None,
                ControllerType.None, Team.Training,
                new[] { updateContext.GameState.definitions.dummy, });

            dummy.SetState<FallingState>(updateContext, false);

            return dummy;
        }

		#endregion
		#region-------- Static Methods --------

		/// <summary>
		/// Returns the shared static table, which is null until SetupMoveTable has run.
		/// </summary>
		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		static MoveTable SetupMoveTable()
		{
			// An out argument must be assigned before the builder's constructor returns, so the
			// sequences added below go into the table that GetMoveTable hands out.
			MoveTableBuilder<Dummy> builder = new MoveTableBuilder<Dummy>(out moveTable);

			MoveTableAddStandardMoves(builder);

			// On the ground, Punch, Kick and Special start PunchState, KickState and SlashState.
			MoveSequencer<Dummy> ground = builder.CreateSequencer(MoveFlags.Grounded, 255);
			ground.Sequence<PunchState>(PlayerButton.Punch);
			ground.Sequence<KickState>(PlayerButton.Kick);
			ground.Sequence<SlashState>(PlayerButton.Special);

			// In the air, Kick and Punch both lead to the same JumpAttackState.
			MoveSequencer<Dummy> air = builder.CreateSequencer(MoveFlags.Airborne, 255);
			air.Sequence<JumpAttackState>(PlayerButton.Kick);
			air.Sequence<JumpAttackState>(PlayerButton.Punch);

			return moveTable;
		}
		#endregion
		// ReSharper disable InconsistentNaming
		#region-------- Kick State Timelines --------

		void State_Kick_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.Kick);
		}

		#endregion
		#region-------- JumpAttack State Timelines --------

		void State_JumpAttack_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpAttack);
		}

		#endregion
		#region-------- Slash State Timelines --------

		void State_Slash_BeginState(UpdateContext updateContext, State previousState)
		{
			ResetAnimation(updateContext, Symbols.Slash);
		}

		#endregion
		// ReSharper restore InconsistentNaming
	

		#region-------- Inner Classes --------

		class PunchState : AttackState
		{
			public override string Symbol { get { return Symbols.Punch; } }
			/// <summary>
			/// Base damage runs from 2 for punch and kick, through 5 for the jump attack, to 10 for
			/// the slash.
			/// </summary>
			public override byte BaseDamage { get { return 2; } }
		}

		public class KickState : AttackState
		{
			public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
		}

		class JumpAttackState : AirAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.JumpAttack; } }
		}
		
		class SlashState : AttackState
		{
			public override string Symbol { get { return Symbols.Slash; } }
			public override byte BaseDamage { get { return 10; } }
		}

		#endregion
	}
}
