/*
 * Defines a fighter whose airborne special, the bat attack, floats for a fixed number of updates
 * while a separate effect animation plays and spawns a Bats projectile at that effect's frame
 * index 2. The effect player is created when the state begins, ticked in the state update, drawn
 * through an extra draw entry tagged 7 and rewound when the state ends. AI move prediction uses
 * the same frame and spark offset, so it lines up with the real spawn. The rest follows the same
 * pattern as other characters: factory methods for normal and clone instances, nested attack
 * states and a static move table wiring them to buttons.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Gangs
{
	public sealed class Warlock : Character, ICanBeCloned
	{
		#region Constructor
		public Warlock(AnimationSet animationSet)
			: base(animationSet)
		{
		}

		/// <summary>
		/// Builds from a level Thing and enters IdleState right after base construction.
		/// </summary>
		public Warlock(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			SetState<IdleState>(updateContext);
			return;
		}

		public static Warlock Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Warlock warlock = CharacterFactory.Character<Warlock>(
				updateContext,
				position,
				NamingType.Random,
				controllerType,
				team,
                updateContext.GameState.definitions.warlockSkins
				);

			return warlock;
		}

		/// <summary>
		/// Creates an unnamed copy from the clone definitions and sets IsClone through the explicit
		/// interface.
		/// </summary>
		public static Warlock CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Warlock warlock = CharacterFactory.Character<Warlock>(
				updateContext,
				position,
                NamingType.None,
				controllerType,
				team,
                updateContext.GameState.definitions.warlockClone
				);

			((ICanBeCloned)warlock).IsClone = true;
			return warlock;
		}

		#endregion

		public override CharacterType Type
		{
			get { return CharacterType.Warlock; }
		}

		bool ICanBeCloned.IsClone { get; set; }
		#region Draw

		/// <summary>
		/// While the bat effect is still playing, calls ForceDrawOrder and adds the effect as an
		/// extra entry tagged 7, which Draw routes to the effect player; the base call still
		/// registers the character itself.
		/// </summary>
		public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
		{
			if (CurrentState is BattackState && !battackPlayer.Done)
			{
				sortedDrawList.ForceDrawOrder(1, 0);
				sortedDrawList.Add(this, 7, GetRenderPosition(sp), facingLeft, animationSet, battackPlayer.animation);
			}

			base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
		}

		/// <summary>
		/// Offset of the effect and the spawned bats from the render position; X is multiplied by
		/// DirectionX so it follows facing.
		/// </summary>
		private const int battackSparkOffsetX = 20;
		private const int battackSparkOffsetY = 2;

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			switch (tag)
			{
				// Tag 7 comes only from RegisterToDraw and draws the effect's current frame at the
				// spark offset, mirrored with facing.
				case 7:
					battackPlayer.CurrentFrame.Draw(
						drawContext, 
						GetRenderPosition(sp) + new Position(battackSparkOffsetX * DirectionX, battackSparkOffsetY, 0),
						facingLeft);

					break;

				default:
					base.Draw(drawContext, tag, sp);
					break;
			}
		}

		#endregion
		#region Move Table
		/// <summary>
		/// Shared by every Warlock; filled through the builder's out parameter in SetupMoveTable
		/// and null until that has run.
		/// </summary>
		private static MoveTable moveTable;

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		private class BloodSlapState : AttackState
		{
			public override string Symbol { get { return Symbols.BloodSlap; } }
			public override byte BaseDamage { get { return 2; } }
		}
		private class BloodSlashState : AttackState
		{
			public override string Symbol { get { return Symbols.BloodSlash; } }
			public override byte BaseDamage { get { return 5; } }
		}
		private class RunningSlashState : RunningAttackState
		{
			public override string Symbol { get { return Symbols.RunningSlash; } }
			public override byte BaseDamage { get { return 5; } }
			public override bool InterruptedByGravity { get { return true; } }
			public override bool SlideStop { get { return false; } }
		}

		/// <summary>
		/// Grapple throw that puts the victim into HelldriverVictimState when it begins and
		/// releases the victim when done.
		/// </summary>
		private class HelldriverState : GrappleAttackState
		{
			public override string Symbol { get { return Symbols.Helldriver; } }
			public override byte BaseDamage { get { return 5; } }
			public override bool ReleaseWhenDone { get { return true; } }
		}

		/// <summary>
		/// Hits only downed characters, matching the flag it is registered under.
		/// </summary>
		private class DownAttackState : AttackState
		{
			public override string Symbol { get { return Symbols.DownAttack; } }
			public override byte BaseDamage { get { return 2; } }
			public override bool AllowDownedHits { get { return true; } }
			public override bool DownedHitsOnly { get { return true; } }
		}

		public class HellTickleState : SpecialAttackState
		{
			public override string Symbol { get { return Symbols.HellTickle; } }
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
			public override bool CanCancel { get { return true; } }
		}

		public class BattackState : SpecialAirAttackState
		{
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
			public override string Symbol { get { return Symbols.Float; } }
		}

		/// <summary>
		/// Grapple: Punch gives Helldriver. Grounded: Kick gives BloodSlash, Right with Special
		/// gives HellTickle, and Punch, Punch, Kick or Punch, Kick run BloodSlap chains ending in
		/// BloodSlash. Running: Punch or Kick gives RunningSlash. Airborne: Special, Punch or Kick
		/// all start the bat attack.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<Warlock> moveTableBuilder = new MoveTableBuilder<Warlock>(out moveTable);

			MoveTableAddStandardMoves(moveTableBuilder);

			moveTableBuilder.Add<HelldriverState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
			moveTableBuilder.Add<HelldriverState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
			
			MoveSequencer<Warlock> rootSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Grounded);

			rootSequencer.Sequence<BloodSlashState>(PlayerButton.Kick);
			rootSequencer.Sequence<HellTickleState>(Combine(PlayerButton.Right, PlayerButton.Special));

			rootSequencer.Sequence<BloodSlapState>(PlayerButton.Punch).Sequence<BloodSlapState>(PlayerButton.Punch).Sequence<BloodSlashState>(PlayerButton.Kick);
			rootSequencer.Sequence<BloodSlapState>(PlayerButton.Punch).Sequence<BloodSlashState>(PlayerButton.Kick);

			// Registered outside the grounded sequencer, for Punch when an attack could hit a
			// downed character.
			moveTableBuilder.Add<DownAttackState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Punch);

			MoveSequencer<Warlock> runningMovesSequencer;

			runningMovesSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Running);

			runningMovesSequencer.Sequence<RunningSlashState>(PlayerButton.Punch);
			runningMovesSequencer.Sequence<RunningSlashState>(PlayerButton.Kick);

			MoveSequencer<Warlock> airMovesSequencer;

			airMovesSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Airborne);
			
			airMovesSequencer.Sequence<BattackState>(PlayerButton.Special);
			airMovesSequencer.Sequence<BattackState>(PlayerButton.Punch);
			airMovesSequencer.Sequence<BattackState>(PlayerButton.Kick);

			return moveTable;
		}
		#endregion
		#region State_BloodSlap
		private void State_BloodSlap_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.BloodSlap);
		}
		#endregion
		#region State_BloodSlash
		private void State_BloodSlash_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.BloodSlash);
		}
		#endregion
		#region State_Helldriver
		private void State_Helldriver_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<HelldriverVictimState>(updateContext, new TagSet(Symbols.Helldriver));
		}
		#endregion
		#region State_DownAttack
		private void State_DownAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.DownAttack);
		}
		#endregion

		#region State_Battack

		/// <summary>
		/// Key for the effect animation, looked up in the definitions' effects each time the state
		/// begins.
		/// </summary>
		private static readonly TagSet BattackTagSet = new TagSet(Symbols.Battack);
		private AnimationPlayer battackPlayer;
		/// <summary>
		/// Updates left before the float ends; set to 60 on begin, so the 60th update switches to
		/// FallingState.
		/// </summary>
		private byte battackCountDown;

		/// <summary>
		/// Plays the float pose on the character and starts a fresh player for the separate bat
		/// effect.
		/// </summary>
		private void State_Battack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Float);
			battackCountDown = 60;

			battackPlayer = new AnimationPlayer(updateContext.Definitions.effects[BattackTagSet]);
		}

		/// <summary>
		/// Bats spawn when the effect player sits on tick 0 of frame 2, checked before Tick
		/// advances it, so the spawn happens on the first update of that frame. The countdown then
		/// drops and, on reaching zero, switches to FallingState.
		/// </summary>
		private void State_Battack_Update(UpdateContext updateContext)
		{
			if (battackPlayer.tick == 0 && battackPlayer.frame == 2)
			{
				Bats bats = new Bats(updateContext, this, GetState<BattackState>(), battackSparkOffsetX, battackSparkOffsetY);

				updateContext.Spawn(bats);
			}

			battackPlayer.Tick();

			if (battackCountDown > 0)
				battackCountDown--;

			if (battackCountDown == 0)
				SetState<FallingState>(updateContext, false);
		}

		/// <summary>
		/// Rewinds the effect player and resets vertical velocity, so the next state does not start
		/// from the float's velocity.
		/// </summary>
		private void State_Battack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			battackPlayer.frame = 0;
			battackPlayer.tick = 0;
			velocityY.Reset();
		}
		/// <summary>
		/// Predicts the bats only for frame 2 and at the spark offset, matching when and where
		/// State_Battack_Update spawns them.
		/// </summary>
		private unsafe void State_Battack_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (frameNumber == 2)
			{
				Bats.GetPredictionForBats(definitions.effects[Symbols.Bats], start.Offset(battackSparkOffsetX, battackSparkOffsetY, 0), groundY, dangerBuffer, aim, 45);
			}
		}
		#endregion
	}
}
