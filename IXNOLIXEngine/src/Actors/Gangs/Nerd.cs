/*
 * Defines the Nerd fighter. Its attack-state classes are bound to input by a static move table for
 * grounded, running and airborne play. Per-state hooks play animations, test hits, move the body
 * and switch states on each update. The three toss specials spawn a projectile when their
 * animation raises the ThrowRelease trigger. Matching MovePrediction hooks pass the same offset
 * and values to that projectile's Predict, so AI danger estimates follow the real throw. The
 * running flail punch ends in a downed landing that becomes FaceDownState, while the head hop
 * bounces back up after an air hit.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using Pixel3D;
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors.Gangs
{
	public sealed class Nerd : Character, ICanBeCloned
	{
		/// <summary>
		/// Carries Ambulator.ICantBeHurt for as long as the scared animation entered from EmoteFlee
		/// is playing.
		/// </summary>
		class ScaredState : StateProvider.State, Ambulator.ICantBeHurt { }

		class PantsKickState : AttackState
		{
			public override string Symbol { get { return Symbols.PantsKick; } }

			public override byte BaseDamage { get { return 2; } }
		}

		class RunningFlailPunchState : RunningAttackState
		{
			public override string Symbol { get { return Symbols.RunningFlailPunch; } }

			public override byte BaseDamage { get { return 2; } }

			public override bool SlideStop { get { return false; } }
		}

		/// <summary>
		/// Its interfaces mark the landing after a flail punch as downed, ungrabbable and an AI
		/// deprioritised target. State_RunningFlailPunchLand_Update moves it on to FaceDownState.
		/// </summary>
		class RunningFlailPunchLandState : Ambulator.LandingState, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget { }

		class HeadHopState : AirAttackState, Ambulator.ICantRespondToOutsideInput
		{
			public override string Symbol { get { return Symbols.HeadHop; } }

			public override byte BaseDamage { get { return 2; } }
		}

		class HeadHopHitState : StateProvider.State, Ambulator.ICantRespondToOutsideInput { }

		/// <summary>
		/// Replaces default gravity with a fixed CustomGravity value while this state is active.
		/// </summary>
		class HeadHopFallState : Ambulator.FallingState
		{
			public override int? CustomGravity
			{
				get { return -230; }
			}
		}

		/// <summary>
		/// The three toss specials differ in Points cost, symbol and spawned projectile, and each
		/// sets InterruptedByGravity. Only this one overrides BaseDamage, setting it to 0.
		/// </summary>
		public class NitrogenTossState : SpecialAttackState
		{
			public override byte BaseDamage { get { return 0; } }

			public override byte Points { get { return 7; } }

			public override string Symbol { get { return Symbols.NitrogenToss; } }

			public override bool InterruptedByGravity { get { return true; } }
		}

		public class XenoAcidTossState : SpecialAttackState
		{
			public override byte Points { get { return 15; } }

			public override string Symbol { get { return Symbols.XenoAcidToss; } }

			public override bool InterruptedByGravity { get { return true; } }
		}

		public class PropaneTossState : SpecialAttackState
		{
			public override byte Points { get { return 31; } }

			public override string Symbol { get { return Symbols.PropaneToss; } }

			public override bool InterruptedByGravity { get { return true; } }
		}

		/// <summary>
		/// Shared by every Nerd instance. It is filled through the out parameter of
		/// MoveTableBuilder.Create inside SetupMoveTable, so GetMoveTable returns null until
		/// SetupMoveTable has run.
		/// </summary>
		private static MoveTable moveTable;

		public override CharacterType Type { get { return CharacterType.Nerd; } }

		/// <summary>
		/// Set to true only by CreateClone in this class.
		/// </summary>
		bool ICanBeCloned.IsClone { get; set; }

		public Nerd(AnimationSet animationSet)
			: base(animationSet)
		{ }

		/// <summary>
		/// A Nerd placed from level data starts in IdleState. The AnimationSet constructor above
		/// sets no state.
		/// </summary>
		public Nerd(Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			SetState<Ambulator.IdleState>(updateContext);
		}

		#region Factory

		/// <summary>
		/// Uses a random name and picks from the full Nerd skin list.
		/// </summary>
		public static Nerd Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var nerd = CharacterFactory.Character<Nerd>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.nerdSkins);
			return nerd;
		}

		/// <summary>
		/// Gets no name and a one-element skin array holding the clone animation set. IsClone is
		/// set after the factory returns, so anything the factory does runs while it is still
		/// false.
		/// </summary>
		public static Nerd CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var nerd = CharacterFactory.Character<Nerd>(updateContext, position, NamingType.None, controllerType, team, new AnimationSet[] { updateContext.GameState.definitions.nerdClone });
			(nerd as ICanBeCloned).IsClone = true;
			return nerd;
		}
		#endregion

		protected override void AfterDeath(UpdateContext updateContext)
		{
			base.AfterDeath(updateContext);

			// Credits the achievement only when lastHitBy is a Weapon that is no longer held and a
			// tracker exists. The index passed is the player index of lastDamageSource.
			if (lastDamageSource != null)
			{
				var thrown = lastHitBy as Weapon;
				if (thrown != null && !thrown.IsHeld && updateContext.achievementTracker != null)
				{
					var victimIndex = lastDamageSource.GetPlayerIndex();
					updateContext.achievementTracker.RegisterNerdDefeatedWithProjectile(victimIndex);
				}
			}
		}

		#region Moves
		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		/// <summary>
		/// Standard moves are added first. Then both Punch and Kick from a front grapple map to
		/// PantsKickState, and grounded, running and airborne sequencers are added.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<Nerd> builder;
			MoveTableBuilder<Nerd>.Create(out moveTable, out builder);

			MoveTableAddStandardMoves(builder);

			builder.Add<PantsKickState>(MoveFlags.Grounded | MoveFlags.GrappleFront, PlayerButton.Punch);
			builder.Add<PantsKickState>(MoveFlags.Grounded | MoveFlags.GrappleFront, PlayerButton.Kick);

			{
				var seq = builder.CreateSequencer(MoveFlags.Grounded);

				seq.Sequence<NitrogenTossState>(PlayerButton.Special);
				// Right+Special selects XenoAcid and Down+Special selects Propane, while a bare
				// Special selects Nitrogen.
				seq.Sequence<XenoAcidTossState>(Combine(PlayerButton.Right, PlayerButton.Special));
				seq.Sequence<PropaneTossState>(Combine(PlayerButton.Down, PlayerButton.Special));
			}

			{
				var seq = builder.CreateSequencer(MoveFlags.Running);
				seq.Sequence<RunningFlailPunchState>(PlayerButton.Kick);
				seq.Sequence<RunningFlailPunchState>(PlayerButton.Punch);
			}

			{
				var seq = builder.CreateSequencer(MoveFlags.Airborne);
				seq.Sequence<HeadHopState>(PlayerButton.Punch);
				seq.Sequence<HeadHopState>(PlayerButton.Kick);
			}

			return moveTable;
		}
		#endregion

		/// <summary>
		/// Only a grounded Nerd switches to ScaredState. The base flee behaviour runs either way.
		/// </summary>
		public override void EmoteFlee(UpdateContext updateContext, Character fleeFrom)
		{
			if (OnGround)
			{
				SetState<ScaredState>(updateContext);
			}
			base.EmoteFlee(updateContext, fleeFrom);
		}
		void State_Scared_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(Symbols.Scared, updateContext);
		}
		/// <summary>
		/// Stays scared until the animation finishes, then hands control back through
		/// ReplaceWithGeneralStateOrJump.
		/// </summary>
		void State_Scared_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		/// <summary>
		/// Hit tests run on every update using the current frame's triggers. The landing state
		/// starts only when the animation is done and the body is on the ground, so a punch that
		/// ends in the air waits until touchdown.
		/// </summary>
		void State_RunningFlailPunch_Update(UpdateContext updateContext)
		{
			TryHitSomething(updateContext, CurrentFrame.triggers);
			MoveTryFallToGround(updateContext);

			if (currentAnimation.Done
				&& OnGround)
			{
				SetState<RunningFlailPunchLandState>(updateContext);
			}
		}
		void State_RunningFlailPunchLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(Symbols.RunningFlailPunchLand, updateContext);
		}
		void State_RunningFlailPunchLand_Update(UpdateContext updateContext)
		{
			// While a grabber holds the Nerd it is not dropped by gravity here.
			if (grabbedBy == null)
				MoveTryFallToGround(updateContext);

			// Waiting until past frame 0 means the landing animation shows at least its first
			// frame before FaceDownState. After that, landing or being grabbed both end the state.
			if (currentAnimation.frame > 0)
			{
				if (OnGround
					|| grabbedBy != null)
				{
					SetState<FaceDownState>(updateContext);
				}
			}
		}

		/// <summary>
		/// The head hop can be selected only while Velocity256 is negative. The same test gates hit
		/// checks in State_HeadHop_Update.
		/// </summary>
		bool State_HeadHop_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			return velocityY.Velocity256 < 0;
		}
		void State_HeadHop_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.HeadHop);
		}
		void State_HeadHop_Update(UpdateContext updateContext)
		{
			if (velocityY.Velocity256 < 0)
			{
				// A successful air hit switches to HeadHopHitState. The update then still runs the
				// ground, input and fall steps below.
				if (TryHitSomethingInAir(updateContext))
				{
					SetState<HeadHopHitState>(updateContext);
				}
			}

			// Landing returns before horizontal input is applied, so no steering happens on the
			// frame of touchdown.
			if (OnGround)
			{
				SetState<Ambulator.LandingState>(updateContext);
				return;
			}

			MoveHorizontalByInput(updateContext, movement);

			if (MoveTryFallToGround(updateContext))
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		void State_HeadHopHit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Relaunches the body with the standard jump start velocity and clears didUserJump,
			// producing a bounce off the hit target.
			velocityY = new PackedVelocity(JumpStartVelocity256);
			didUserJump = false;
		}
		void State_HeadHopHit_Update(UpdateContext updateContext)
		{
			// Horizontal drift in DirectionX runs only on updates where DutyCycle(2) is true, not
			// on every update.
			if (updateContext.DutyCycle(2))
			{
				MoveTryHorizontal(updateContext, DirectionX, 0);
			}

			if (MoveTryFallToGround(updateContext))
			{
				SetState<Ambulator.LandingState>(updateContext);
				return;
			}

			// Once vertical velocity turns negative, the generic FallingState takes over.
			if (velocityY.Velocity256 < 0) SetState<Ambulator.FallingState>(updateContext);
		}

		void State_NitrogenToss_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.NitrogenToss);
		}
		/// <summary>
		/// The projectile spawns on the frame that raises ThrowRelease. C# has no octal literals,
		/// so 030 is 30, which matches the Offset(0, 30, 0) used in the prediction below. The
		/// trailing 384 and 768 are likewise repeated there.
		/// </summary>
		void State_NitrogenToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				updateContext.Spawn(new Nitrogen(updateContext, this, GetState<NitrogenTossState>(), 0, 030, 384, 768));
			}
		}

		/// <summary>
		/// triggers can be null on this path, so it is checked before Contains. The prediction
		/// writes into dangerBuffer and aim only on the release frame.
		/// </summary>
		unsafe void State_NitrogenToss_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				Nitrogen.Predict(definitions, start.Offset(0, 30, 0), groundY, 384, 768, dangerBuffer, aim);
			}
		}

		void State_XenoAcidToss_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.XenoAcidToss);
		}
		void State_XenoAcidToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Same pattern as the nitrogen toss, with its own two trailing values, which the
				// prediction below repeats.
				updateContext.Spawn(new XenoAcid(updateContext, this, GetState<XenoAcidTossState>(), 0, 030, 1280, 768));
			}
		}
		unsafe void State_XenoAcidToss_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				XenoAcid.Predict(definitions, start.Offset(0, 30, 0), groundY, 1280, 768, dangerBuffer, aim);
			}
		}

		void State_PropaneToss_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.PropaneToss);
		}
		void State_PropaneToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Same pattern again, with values matched by State_PropaneToss_MovePrediction.
				updateContext.Spawn(new Propane(updateContext, this, GetState<PropaneTossState>(), 0, 030, 1536, 256));
			}
		}
		unsafe void State_PropaneToss_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				Propane.Predict(definitions, start.Offset(0, 30, 0), groundY, 1536, 256, dangerBuffer, aim);
			}
		}
	}
}
