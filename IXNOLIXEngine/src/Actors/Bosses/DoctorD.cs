/*
 * Defines the final boss: its attack and special states, the shared move table mapping inputs and
 * combos to them, and the per-state hooks that animate and advance each state. Each frame, Update
 * counts down the teleport limiter and, for an Evil boss under a CombatController, swaps the AI
 * personality by remaining stamina before the base update. Defeat goes through a chain: AfterDeath
 * starts a downed state, then a timed get-up, a crouch and a two-part transform, and only at
 * TransformEnd's end are the defeat awarded and base death logic run. Orb moves spawn projectiles
 * on a ThrowRelease trigger, with matching offsets for AI prediction.
 */
using Pixel3D;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;
using System.Collections.Generic;
using System;
using Pixel3D.Animations;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Bosses
{
	/// <summary>
	/// The final boss in the story line.
	/// </summary>
	public sealed class DoctorD : Character
	{
		public override CharacterType Type
		{
			get { return CharacterType.DoctorD; }
		}

		/// <summary>
		/// Entry state set by CreateBoss; while the boss is in it, the begin hook below plays the
		/// idle animation.
		/// </summary>
		public class InterruptibleEntranceState : StateProvider.State, Character.ICantBeGrabbed, Ambulator.ICantRespondToOutsideInput
		{

		}

		void State_InterruptibleEntrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}

		void State_DefeatedCleanup_BeginState (UpdateContext updateContext, StateProvider.State previousState)
		{
			//bc this is the final boss, we dont want them to do their death loop.
		}

		/// <summary>
		/// Frame at which the downed state began; it is the start of the 120 timeout in both the
		/// downed and get-up updates, and stays -1 until the first defeat.
		/// </summary>
		int doctorDDeathStartedAt = -1;

		/// <summary>
		/// The three death states and the transform states all carry ICantRespondToOutsideInput,
		/// ICantBeHit and ICantBeGrabbed.
		/// </summary>
		private class DoctorDDeathDownedState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed
		{

		}

		private class DoctorDDeathGetUpState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed
		{

		}

		private class DoctorDDeathCrouchingState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed
		{

		}

		private class TransformStartState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed
		{

		}

		/// <summary>
		/// Last state of the defeat chain; RegisterShadow skips the shadow while it is active.
		/// </summary>
		public class TransformEndState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed, Character.INeedToResetAfterRespawning
		{

		}

		public class StoryLaughState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed
		{

		}

		/// <summary>
		/// Teleport departure move, also flagged AiDodge in the move table and gated by
		/// State_TeleportStart_MoveCondition.
		/// </summary>
		private class TeleportStartState : Character.SpecialAttackState, Ambulator.ICantBeHit, Character.ICantBeGrabbed, Ambulator.IAiTeleportMove
		{
			public override byte Points
			{
				get { return 7; }
			}

			public override byte BaseDamage
			{
				get { return 0; }
			}

			public override string Symbol
			{
				get { return Symbols.TeleportStart; }
			}

			/// <summary>
			/// Writes the same target field that State_TeleportStart_BeginState fills and
			/// State_TeleportEnd_BeginState moves to; the cast requires the owner to be a DoctorD.
			/// </summary>
			public void SetTarget(Ambulator owner, Position target)
			{
				((DoctorD)owner).target = target;
			}
		}

		/// <summary>
		/// Arrival half of the teleport; its begin hook snaps position to the stored target.
		/// </summary>
		private class TeleportEndState : Character.AttackState, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed, Character.IIgnoreMoveList
		{
			public override string Symbol
			{
				get { return Symbols.TeleportEnd; }
			}
		}

		private class QuickKickState : Character.AttackState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override string Symbol
			{
				get { return Symbols.QuickKick; }
			}
		}

		private class RoundhouseState : Character.AttackState
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.Roundhouse; }
			}
		}

		private class JabPunchState : Character.AttackState
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}

			public override string Symbol
			{
				get { return Symbols.JabPunch; }
			}
		}

		private class UppercutState : Character.AttackState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override string Symbol
			{
				get { return Symbols.DoctorDUppercut; }
			}
		}

		private class BackhandState : Character.SecondaryAttackState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override byte Points
			{
				get { return 15; }
			}

			public override string Symbol
			{
				get { return Symbols.Backhand; }
			}
		}

		/// <summary>
		/// FloatThru, GlitchBlade and the air Viper Sunset all return false for ApplyGravity while
		/// their state runs.
		/// </summary>
		private class FloatThruState : Character.AttackState
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}

			public override string Symbol
			{
				get { return Symbols.FloatThru; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}
		}

		private class GlitchBladeState : Character.SpecialAttackState
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override byte Points
			{
				get { return 31; }
			}

			public override bool CanCancel
			{
				get { return true; }
			}

			public override string Symbol
			{
				get { return Symbols.GlitchBlade; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}
		}

		/// <summary>
		/// Run and air versions share the ViperSunset symbol and damage; the run version returns
		/// false for SlideStop.
		/// </summary>
		private class ViperSunsetRunState : Character.RunningAttackState
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.ViperSunset; }
			}

			public override bool SlideStop
			{
				get { return false; }
			}
		}

		private class ViperSunsetAirState : Character.AirAttackState
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.ViperSunset; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}
		}

		/// <summary>
		/// Glitch orb that when thrown becomes an orb that hits toward the upper part of the screen
		/// </summary>
		public class GlitchOrbUpperState : Character.SpecialAttackState, Character.IAmAPinnedAttack
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}

			public override byte Points
			{
				get { return 7; }
			}

			public override string Symbol
			{
				get  { return Symbols.GlitchOrbUpper; }
			}
		}
		/// <summary>
		/// Glitch orb that goes straight through the path of the attack
		/// </summary>
		public class GlitchOrbStraightState : Character.SpecialAttackState, Character.IAmAPinnedAttack
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}

			public override byte Points
			{
				get { return 7; }
			}

			public override string Symbol
			{
				get { return Symbols.GlitchOrbStraight; }
			}
		}

		/// <summary>
		/// Charge move (held Punch, 300 in the move table) whose ThrowRelease trigger scrambles
		/// controllers; it is a plain state, so it defines no damage.
		/// </summary>
		private class ScrambleState : StateProvider.State, StateProvider.IHaveSymbol, Ambulator.ICantRespondToOutsideInput
		{
			public string Symbol
			{
				get { return Symbols.Scramble; }
			}
		}

		public DoctorD(AnimationSet animationSet) : base(animationSet)
		{ }

		/// <summary>
		/// Constructor used for spawning from a serialized Thing
		/// </summary>
		public DoctorD(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			// Spawned from a serialized Thing, the boss starts idle instead of in the entrance
			// state CreateBoss uses.
			SetState<Ambulator.IdleState>(updateContext);
		}

		/// <summary>
		/// Shared by all instances; filled through the out parameter of MoveTableBuilder in
		/// SetupMoveTable and returned by GetMoveTable.
		/// </summary>
		static MoveTable moveTable;

		/// <summary>
		/// Teleport destination, chosen when TeleportStart begins (or set through SetTarget) and
		/// applied when TeleportEnd begins.
		/// </summary>
		Position target;

		/// <summary>
		/// List reused across teleports as the buffer for GetRandomViableTarget.
		/// </summary>
		readonly List<Character> workingBuffer = new List<Character>();
		public static DoctorD CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			// Spawn a new DoctorD
			DoctorD doctorD = CharacterFactory.Boss<DoctorD>(updateContext, position, team, updateContext.GameState.definitions.doctorD);
			doctorD.SetState<InterruptibleEntranceState>(updateContext);
			return doctorD;
		}

		protected override void CueDefeatedDialogue(UpdateContext updateContext)
		{
			// Defeat dialogue is skipped when this is a boss; a non-boss DoctorD uses the base
			// behaviour.
			if (!IsBoss)
				base.CueDefeatedDialogue(updateContext);
		}

		protected override void AfterDeath(UpdateContext updateContext)
		{
			// Replaces the base death handling with the downed, get-up, crouch and transform
			// chain; base.AfterDeath is called only from State_TransformEnd_Update once that chain
			// finishes.
			SetState<DoctorDDeathDownedState>(updateContext);
		}

		void State_DoctorDDeathDowned_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			doctorDDeathStartedAt = updateContext.GameState.frameCounter;
		}

		void State_DoctorDDeathDowned_Update(UpdateContext updateContext)
		{
			// Needs both the downed animation finished and TimeElapsed to report 120 since
			// doctorDDeathStartedAt.
			if (currentAnimation.Done && updateContext.TimeElapsed(doctorDDeathStartedAt, 120))
				SetState<DoctorDDeathGetUpState>(updateContext);
		}

		void State_DoctorDDeathGetUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.GetUp), updateContext);
		}

		void State_DoctorDDeathGetUp_Update(UpdateContext updateContext)
		{
			// Uses the same start stamp as the downed state, so the 120 counts from when the boss
			// went down; since the downed state already waited for it, the get-up in effect ends
			// when its animation does.
			if (currentAnimation.Done && updateContext.TimeElapsed(doctorDDeathStartedAt, 120))
				SetState<DoctorDDeathCrouchingState>(updateContext);
		}

		void State_DoctorDDeathCrouching_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Land), updateContext);
		}

		void State_DoctorDDeathCrouching_Update(UpdateContext updateContext)
		{
			// The crouch leads into the transform rather than to a normal defeated state.
			if (currentAnimation.Done)
				SetState<TransformStartState>(updateContext);
		}

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			// No shadow is registered while the transform ends or during either teleport state.
			if (this.CurrentState is TransformEndState)
				return;
			if (this.CurrentState is TeleportStartState || this.CurrentState is TeleportEndState) return;
			base.RegisterShadow(shadowCasterList, definitions, sp);
		}

		byte teleportMoveCount;
		byte teleportMoveTimer;

		/// <summary>
		/// The Scramble charge move below is registered with the same 300.
		/// </summary>
		protected override int ChargePunchTime { get { return 300; } }

		protected override void FlashTick(UpdateContext updateContext)
		{
			FlashTickPunch(updateContext);
		}

		//Switch out combat personalities depending on hp level
		public override void Update(UpdateContext updateContext)
		{
			// Each teleport reloads teleportMoveTimer to 240, and it drops by one on frames where
			// DutyCycle(8) is true; only once it reaches 0 is the teleport count reset, so the
			// three-teleport cap lifts after a full quiet period.
			if (teleportMoveTimer > 0)
			{
				if (updateContext.DutyCycle(8))
					teleportMoveTimer--;
			}
			else
				teleportMoveCount = 0;

			// Personality switching applies only to an Evil boss whose controller is a
			// CombatController; otherwise the controller is left as is.
			if (this.team == Team.Evil)
			{
				CombatController controller = this.controller as CombatController;
				if (controller != null)
				{
					string cp = CombatPersonality(updateContext);
					// Reloads only when the stage name differs, so InitFromPersonality runs once
					// per threshold crossing rather than each frame; if the named personality is
					// not found, the current one stays.
					if (controller.personality.name != cp)
					{
						Personality p = updateContext.GameState.allPersonalities.GetPersonalityCollection(moveTable.ownerName).GetNamedPersonality(updateContext, cp);
						if (p != null)
						{
							controller.personality = p;
							controller.InitFromPersonality(updateContext, this);
						}
					}
				}
			}
			base.Update(updateContext);
		}

		/// <summary>
		/// Maps stamina to one of four personality names using integer fractions of max power. With
		/// max 1000 the thresholds are 750, 500 and 200, so stamina 800 gives Start, 600 gives 75,
		/// 300 gives 50, and exactly 200 gives 20, since each test is strictly greater.
		/// </summary>
		public string CombatPersonality(UpdateContext updateContext)
		{
			//check max hp
			int enemyMaxPower = RPG.GetEnemyMaxPower(updateContext.GameState, this);

			int maxHpThreeQuarters = enemyMaxPower / 2 + enemyMaxPower / 4;
			int maxHpHalf = enemyMaxPower / 2;
			// The lowest threshold is a fifth of max power, by integer division.
			int maxHpQuarter = enemyMaxPower / 5;

			if (stamina > maxHpThreeQuarters)
				return "DoctorD Start";
			else if (stamina > maxHpHalf)
				return "DoctorD 75";
			else if (stamina > maxHpQuarter)
				return "DoctorD 50";
			else
				return "DoctorD 20";
		}

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		/// <summary>
		/// Builds the shared table: standard moves, single-input specials, combo trees per stance,
		/// then the charge move. Grounded combos: Kick starts QuickKick, then Kick gives Roundhouse
		/// or Punch gives Uppercut; Punch starts JabPunch, a second Punch adds another jab, then
		/// Kick gives QuickKick followed by Kick for Roundhouse or Punch for Uppercut.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			MoveTableBuilder<DoctorD> moveBuilder = new MoveTableBuilder<DoctorD>(out moveTable);
			MoveTableAddStandardMoves<DoctorD>(moveBuilder);
			
			moveBuilder.Add<UppercutState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			
			moveBuilder.Add<RoundhouseState>(MoveFlags.GrappleFront, PlayerButton.Kick);
			
			moveBuilder.Add<GlitchBladeState>(MoveFlags.Grounded, PlayerButton.Special);
			
			moveBuilder.Add<BackhandState>(MoveFlags.Grounded, PlayerButton.Punch | PlayerButton.Kick);
			
			moveBuilder.Add<GlitchOrbUpperState>(MoveFlags.Grounded, PlayerButton.Up | PlayerButton.Special);
			
			moveBuilder.Add<GlitchOrbStraightState>(MoveFlags.Grounded, PlayerButton.Right | PlayerButton.Special);

			moveBuilder.Add<FloatThruState>(MoveFlags.Grounded, PlayerButton.Punch | PlayerButton.Special);
			
			// The Down+Special teleport also carries MoveFlags.AiDodge.
			moveBuilder.Add<TeleportStartState>(MoveFlags.Grounded | MoveFlags.AiDodge, PlayerButton.Down | PlayerButton.Special);

			MoveSequencer<DoctorD> baseSequencer = moveBuilder.CreateSequencer(MoveFlags.Grounded);

				MoveSequencer<DoctorD> st1 = baseSequencer.Sequence<QuickKickState>(PlayerButton.Kick);
				st1.Sequence<RoundhouseState>(PlayerButton.Kick);

				MoveSequencer<DoctorD> st2 = baseSequencer.Sequence<QuickKickState>(PlayerButton.Kick);
				st2.Sequence<UppercutState>(PlayerButton.Punch);

				MoveSequencer<DoctorD> st3 = baseSequencer.Sequence<JabPunchState>(PlayerButton.Punch);
					MoveSequencer<DoctorD> st31 = st3.Sequence<JabPunchState>(PlayerButton.Punch);
						MoveSequencer<DoctorD> st311 = st31.Sequence<QuickKickState>(PlayerButton.Kick);
						st311.Sequence<RoundhouseState>(PlayerButton.Kick);

					MoveSequencer<DoctorD> st32 = st3.Sequence<JabPunchState>(PlayerButton.Punch);
						MoveSequencer<DoctorD> st321 = st32.Sequence<QuickKickState>(PlayerButton.Kick);
						st321.Sequence<UppercutState>(PlayerButton.Punch);

			// Running and airborne stances map both Punch and Kick to the same Viper Sunset state.
			MoveSequencer<DoctorD> baseRunSequencer = moveBuilder.CreateSequencer(MoveFlags.Running);
				baseRunSequencer.Sequence<ViperSunsetRunState>(PlayerButton.Punch);
				baseRunSequencer.Sequence<ViperSunsetRunState>(PlayerButton.Kick);

			MoveSequencer<DoctorD> baseAirSequencer = moveBuilder.CreateSequencer(MoveFlags.Airborne);
				baseAirSequencer.Sequence<ViperSunsetAirState>(PlayerButton.Kick);
				baseAirSequencer.Sequence<ViperSunsetAirState>(PlayerButton.Punch);

			// Holding Punch for 300 triggers Scramble, the same value as ChargePunchTime.
			moveBuilder.AddChargeMove<ScrambleState>(MoveFlags.Grounded, PlayerButton.Punch, 300);

			return moveTable;
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			// These draw calls don't do anything except:
			//	begin and end a batch if needed.
			int fadeLevel = GetFadeLevel();
			// Begin and End are paired under the same fade check, so the doctor effect wraps the
			// base draw only at fade level 0 and a fading boss draws without it.
			if (fadeLevel == 0)
			{
				drawContext.BeginDoctorEffect();
			}
			base.Draw(drawContext, tag, sp);
			if (fadeLevel == 0)
				drawContext.EndDoctorEffect();
		}

		bool DoStoryEnding(UpdateContext updateContext)
		{
			// True only for a boss in the UndergroundBaseCryoLab level when that level's IsArena
			// is false; it gates the story transform and base-destruct steps.
			return IsBoss && updateContext.GameState.currentLevelBehaviour is UndergroundBaseCryoLab && updateContext.GameState.currentLevelBehaviour.IsArena == false;
		}


		void State_TransformStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (DoStoryEnding(updateContext))
			{
				UndergroundBaseCryoLab undergroundBase = updateContext.GameState.currentLevelBehaviour as UndergroundBaseCryoLab;
				// In the story ending, the level's transform sequence starts here, before the
				// transform animation is set.
				undergroundBase.StartTransformSequence(updateContext);
			}
			SetAnimation(new TagSet(Symbols.TransformStart), updateContext);
		}

		void State_TransformStart_Update(UpdateContext updateContext)
		{
			// Outside the story ending the transform moves to TransformEnd on the next update; in
			// the story ending nothing in this class leaves TransformStart.
			if (!DoStoryEnding(updateContext))
			{
				SetState<TransformEndState>(updateContext);
			}
		}

		void State_TransformEnd_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.TransformEnd), updateContext);
		}

		void State_TransformEnd_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				if (DoStoryEnding(updateContext))
				{
					// Story ending: stamps the base-destruct start with the current frame, records
					// the defeat in story progress and cues the bomb lines to random players.
					updateContext.GameState.storyProgress.baseDestructStartedAt = updateContext.GameState.frameCounter;
					updateContext.GameState.storyProgress.UpdateStoryProgressForDefeatedEnemy(this);
					updateContext.GameState.currentLevelBehaviour.CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.UndergroundBaseBomb), null, true);
				}
				// AwardDefeat and base.AfterDeath run in every ending; calling the overridden
				// AfterDeath instead would restart the downed chain.
				AwardDefeat(updateContext);
				base.AfterDeath(updateContext);
			}
		}

		void State_TransformEnd_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{

		}

		void State_StoryLaugh_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Laugh), updateContext);
		}

		void State_StoryLaugh_Update(UpdateContext updateContext)
		{
			// After the laugh animation the boss moves to MortalHost.TalkingState.
			if (currentAnimation.Done)
				SetState<MortalHost.TalkingState>(updateContext);
		}

		bool State_TeleportStart_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			CombatController controller = this.controller as CombatController;

			// An owner without a CombatController can always teleport; the AI is limited to fewer
			// than three teleports within the timer window and needs stamina above 100.
			return controller == null || ((teleportMoveCount < 3) && stamina > 100);
		}

		void State_TeleportStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Each teleport counts toward the cap and refills the timer to 240, so back-to-back
			// teleports keep the window open.
			teleportMoveCount++;
			teleportMoveTimer = 240;
			// The target is a random viable one, not necessarily the closest; with none found the
			// boss reappears where it stands.
			Character closestCharacter = NavigationHelpers.GetRandomViableTarget(this, updateContext, workingBuffer);
			if (closestCharacter == null)
				target = position;
			else
			{
				// Arrival uses the target's X and Z with the ground height found there, so the
				// boss lands at ground level under the target.
				int groundY = updateContext.physics.GetGroundHeightAt(closestCharacter.position.X, closestCharacter.position.Z, closestCharacter.position.Y, 10000, this, false);
				target = new Position(closestCharacter.position.X, groundY, closestCharacter.position.Z);
			}
			SetAnimation(new TagSet(Symbols.TeleportStart), updateContext);
		}

		void State_TeleportStart_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<TeleportEndState>(updateContext);
		}

		void State_TeleportEnd_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Position jumps to the stored target at once; the start animation played at the old
			// spot.
			position = target;
			SetAnimation(new TagSet(Symbols.TeleportEnd), updateContext);
		}

		void State_QuickKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.QuickKick);
		}

		void State_JabPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JabPunch);
		}

		void State_FloatThru_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.FloatThru);
		}

		void State_GlitchOrbUpper_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.GlitchOrbUpper);
		}

		void State_GlitchOrbUpper_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Spawns the orb at offset (35, 21); the move prediction below uses the same
				// offset, so the two must change together to keep the AI's danger map in line with
				// the real projectile.
				updateContext.Spawn(new GlitchOrbUpper(updateContext, this, this.GetState<DoctorD.GlitchOrbUpperState>(), 35, 21));
			}
		}

		unsafe void State_GlitchOrbUpper_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			// Checks triggers for null before looking for ThrowRelease.
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.glitchOrbUpper.DefaultAnimation, start.Offset(35, 21, 0), dangerBuffer, aim);
			}
		}

		void State_GlitchOrbStraight_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.GlitchOrbStraight);
		}

		void State_GlitchOrbStraight_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// The straight orb uses offset (33, 31), mirrored in its prediction below.
				updateContext.Spawn(new GlitchOrbStraight(updateContext, this, this.GetState<DoctorD.GlitchOrbStraightState>(), 33, 31));
			}
		}

		unsafe void State_GlitchOrbStraight_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.glitchOrbStraight.DefaultAnimation, start.Offset(33, 31, 0), dangerBuffer, aim);
			}
		}

		void State_Scramble_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Scramble), updateContext);
		}

		void State_Scramble_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Scrambling is toggled on the game state, then every player is rumbled.
				updateContext.GameState.ToggleScrambleControllers(updateContext);
				
				foreach (Character character in updateContext.players)
				{
					PlayerController controller = character.controller as PlayerController;
					if (controller != null)
					{
						// Raises high rumble to at least 60 for each player with a
						// PlayerController, without lowering a stronger rumble already running.
						controller.highRumble = Math.Max(controller.highRumble, (byte)60);
					}
				}
			}
		}

		void State_Scramble_Update(UpdateContext updateContext)
		{
			// Keeps pulling the boss toward the ground during the move, then returns to the
			// grounded general state once the animation ends.
			MoveTryFallToGround(updateContext);
			if (currentAnimation.Done)
				GoToGeneralStateOnGround(updateContext);
		}
	}
}
