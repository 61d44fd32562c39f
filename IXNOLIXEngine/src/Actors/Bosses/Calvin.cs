/*
 * Calvin fights in two modes switched by inLifter. While it is set he cannot run, climb, block or
 * jump on heads, combat effects are ignored, every hit drains lifterStamina instead of health, and
 * UseAltMoves selects the alternate move set of heavy attacks. When lifterStamina reaches zero, or
 * a player presses Punch+Jump, EjectingState spawns a MightyLifter, clears inLifter and runs the
 * launch, fall and face-down landing chain. Out of the lifter, Update refills lifterStamina and
 * steers the boss AI toward the MightyLifter, while MountState sets inLifter again. Attack states
 * spawn effects from animation triggers, and matching MovePrediction methods give the AI the same
 * effects at the same offsets.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Bosses
{
	/// <summary>
	/// Boss character whose behaviour is split by the inLifter flag; the nested state classes carry
	/// marker interfaces such as ICantBeGrabbed and ICantBeHit, and each state's BeginState, Update
	/// and AnimationTriggers handlers follow the State_Name_Event naming pattern used below.
	/// </summary>
	public sealed class Calvin : Character
	{
		// States
		public class InTheBoxState : StateProvider.State, ICantBeGrabbed, ICantBeHit { }
		/// <summary>
		/// Not hittable, not grabbable and deaf to outside input, so the eject animation cannot be
		/// interrupted before the lifter is spawned.
		/// </summary>
		public class EjectingState : StateProvider.State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed {}
		class EjectLaunchState : StateProvider.State, ICantBeGrabbed {}
		class EjectLaunchFallState : StateProvider.State {}
		class EjectLaunchLandState : LandingState {}


        public class MountState : StateProvider.State, ICantBeGrabbed { }

		/// <summary>
		/// Calvin's only entries in the regular move table, on both Punch and Kick while grounded.
		/// </summary>
		class NervousFartState : AttackState
		{
			public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.NervousFart; } }
		}
		class JabState : AttackState, ICantBeGrabbed
		{
			public override string Symbol				{ get { return Symbols.Jab; } }
			public override byte BaseDamage				{ get { return 5; } }
			public override bool AllowDownedHits		{ get { return true; } }
		}
		class StompState : AttackState, ICantBeGrabbed
		{
			public override string Symbol				{ get { return Symbols.Stomp; } }
			public override byte BaseDamage				{ get { return 5; } }
			public override bool AllowDownedHits		{ get { return true; } }
		}
		/// <summary>
		/// The lifter's throw, chosen only while holding a weapon or grappling; throws whatever is
		/// held in one trigger.
		/// </summary>
		public class MightyThrowState : AttackState, ICantBeGrabbed, ICantRespondToOutsideInput, IAmAThrowingAttack
		{
			public override string Symbol				{ get { return Symbols.Throw; } }
			public override byte BaseDamage				{ get { return 10; } }
		}
		public class BlowTorchState : SpecialAttackState, ICantBeGrabbed
		{
			public override string Symbol				{ get { return Symbols.BlowTorch; } }
			public override byte BaseDamage				{ get { return 5; } }
			public override byte Points					{ get { return 15; } }
		}
		public class LaserCutterState : SpecialAttackState, ICantBeGrabbed
		{
			public override string Symbol				{ get { return Symbols.LaserCutter; } }
			public override byte BaseDamage				{ get { return 5; } }
			public override byte Points					{ get { return 15; } }
		}
		class LungePunchState : SpecialAttackState, ICantBeGrabbed
		{
			public override string Symbol				{ get { return Symbols.LungePunch; } }
			public override byte BaseDamage				{ get { return 10; } }
			public override byte Points					{ get { return 31; } }
		}

		/// <summary>
		/// True while Calvin is inside the lifter; nearly every override below branches on it.
		/// </summary>
		public bool inLifter;
		/// <summary>
		/// Hit points of the lifter rather than of Calvin; zero triggers ejection, and it refills
		/// only while Calvin is outside.
		/// </summary>
		public short lifterStamina;

		/// <summary>
		/// Cached lazily by Update on first use and never refreshed, so it keeps whichever hold tag
		/// was current at that first lookup.
		/// </summary>
		Animation lifterIdleAnimation;
		/// <summary>
		/// Frames counted by Update's lifter catch-all; a byte, but the 120 limit resets it long
		/// before it could wrap.
		/// </summary>
		byte calvinSafetyTimer;

		/// <summary>
		/// Twice the player's maxStamina for a player-controlled Calvin, otherwise twice the enemy
		/// max power from RPG, e.g. maxStamina 50 gives 100. Recomputed each Update, so changes to
		/// either source take effect at once.
		/// </summary>
		public short GetMightyLifterMaxStamina(UpdateContext updateContext)
		{
			var pc = this.controller as PlayerController;
			if (pc != null)
				return (short)(pc.maxStamina * 2);

			return (short)(RPG.GetEnemyMaxPower(updateContext.GameState, this) * 2);
		}

		public override CharacterType Type	{ get { return CharacterType.Calvin; } }
		protected override bool CanJumpOnHeads { get { return !inLifter; } }


		#region Entrance
		void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}
		#endregion


		#region General
		public override bool CanBlock
		{
			get
			{
				if (this.inLifter)
					return false;

				return base.CanBlock;
			}
		}
		/// <summary>
		/// In the lifter the base context is replaced, not extended: the tags are Lifter, One, Two,
		/// Three and a hold tag that is HoldingHeavyItem whenever anything is held, even a
		/// character.
		/// </summary>
		public override TagSet AddContextTo(TagSet tagSet)
		{
			if (inLifter)
			{
				return new TagSet(tagSet, Symbols.Lifter, Symbols.One, Symbols.Two, Symbols.Three, HeldActor != null ? Symbols.HoldingHeavyItem : Symbols.HoldingNothing);
			}

			return base.AddContextTo(tagSet);
		}
		#endregion


		#region Walk
		void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.Walk), updateContext);

			// Walking in the lifter starts the walk animation at frame 2 instead of its first
			// frame.
			if (inLifter)
				this.currentAnimation.frame = 2;
		}
		#endregion


		#region Grab
		/// <summary>
		/// Once the grab animation ends without anything held, Idle is set first and then the
		/// general-state choice is made, so the grab never loops.
		/// </summary>
		void State_GrabCharacter_Update(UpdateContext updateContext)
		{
			base.State_GrabCharacter_Update(updateContext);

			if (HeldActor == null && currentAnimation.Done)
			{
				didWalk = false;
				SetState<IdleState>(updateContext);
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}
		void State_GrabCharacter_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (!inLifter)
			{
				base.State_GrabCharacter_AnimationTriggers(triggers, updateContext);
				return;
			}

			// Characters are tried before weapons; a successful character grab goes to Idle
			// without resetting the animation, while a weapon must both be grabbed and then
			// accepted by TryHoldWeapon.
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				var character = TryGrabCharacter(updateContext, false);
				if (character != null)
				{
					SetState<IdleState>(updateContext, false);
					return;
				}

				if (TryGrabWeapon(updateContext, false))
				{
					if (TryHoldWeapon(updateContext))
						SetState<IdleState>(updateContext);
				}
			}
		}
		/// <summary>
		/// In the lifter, a held weapon that refuses BecomeHeld is dropped and Calvin leaves the
		/// grab, returning false. Otherwise the result is true, including when the held actor is
		/// not a weapon, and a held weapon forces walking.
		/// </summary>
		protected override bool TryHoldWeapon(UpdateContext updateContext)
		{
			if (!inLifter)
				return base.TryHoldWeapon(updateContext);

			var weapon = HeldActor as Weapon;
			if (weapon != null)
			{
				if (!weapon.BecomeHeld(this, updateContext))
				{
					HeldActor = null;
					this.ReplaceWithGeneralStateOrJump(updateContext);
					return false;
				}

				this.ForceWalk();
			}
			return true;
		}
		/// <summary>
		/// The lifter skips the base choice between weapon and character and always enters
		/// GrabCharacterState, whose triggers above decide what is picked up.
		/// </summary>
		protected override void GrabWeaponOrCharacter(UpdateContext updateContext)
		{
			if (!inLifter)
			{
				base.GrabWeaponOrCharacter(updateContext);
				return;
			}
			
			SetState<GrabCharacterState>(updateContext, false);
		}
		#endregion


		#region Hurt
		/// <summary>
		/// A standing hurt in the lifter plays no hurt reaction and returns straight to the general
		/// state.
		/// </summary>
		void State_StandingHurt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (!inLifter)
				base.State_StandingHurt_BeginState(updateContext, previousState);
			else
				this.GoToGeneralState(updateContext);
		}
		public override void ReplaceWithGeneralStateOrJump(UpdateContext updateContext)
		{
			// This is used when Calvin is stunned while in the lifter
			if (inLifter)
				this.SetState<IdleState>(updateContext);

			base.ReplaceWithGeneralStateOrJump(updateContext);
		}
		#endregion


		public Calvin(AnimationSet animationSet) : base(animationSet) {}
		public Calvin(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			SetState<IdleState>(updateContext, false);
		}



		/// <summary>
		/// Bosses start inside the lifter with full lifter stamina; stamina is read after inLifter
		/// is set and after the controller exists, since the maximum depends on it.
		/// </summary>
		public static Calvin CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			var calvin = CharacterFactory.Boss<Calvin>(updateContext, position, team, new[] { updateContext.GameState.definitions.calvin });
			calvin.inLifter = true;
			calvin.lifterStamina = calvin.GetMightyLifterMaxStamina(updateContext);

			return calvin;
		}


		#region Run
		public override bool CanRun					{ get { return !inLifter; } }
		#endregion


		#region Climb
		public override bool CanClimb
		{
			get
			{
				if (this.inLifter)
					return false;

				return true;
			}
		}
		#endregion


		public override void ApplyCombatEffect(Actor attacker, UpdateContext updateContext, List<string> triggers)
		{
			if (!inLifter)
				base.ApplyCombatEffect(attacker, updateContext, triggers);
		}


		/// <summary>
		/// In the lifter every hit is reported as taken and flashes red for 2 frames, but hitHead,
		/// hitHeavy, bumpX and triggers are ignored and only lifter stamina is reduced.
		/// </summary>
		public override bool TryTakeDamage(UpdateContext updateContext, bool hitHead, bool hitHeavy, short damage, int bumpX, Actor hitBy, List<string> triggers = null)
		{
			if (!inLifter)
				return base.TryTakeDamage(updateContext, hitHead, hitHeavy, damage, bumpX, hitBy, triggers);

			// When in the lifter Calvin just takes the damage itself
			redFlashFrames = 2;
			TakeLifterDamage(updateContext, damage, hitBy);

			return true;
		}
		/// <summary>
		/// Damage first empties lifter stamina and only the overflow is reported as a damage event.
		/// With stamina 10 and damage 15, stamina becomes 0, Calvin starts ejecting and an event of
		/// 5 is added; with damage 4, stamina drops to 6 and no event is added.
		/// </summary>
		public void TakeLifterDamage(UpdateContext updateContext, short damage, Actor attacker)
		{
			// With zeroDamage on, a zero damage event is logged and stamina, last attacker and the
			// ejection check are all left untouched.
			if (updateContext.GameState.zeroDamage)
			{
				updateContext.GameState.damageEvents.Add(new DamageEvent(this, 0));
				return;
			}

			SetLastHitBy(attacker);

			// This is safe of "damage" goes negative
			if (this.lifterStamina - damage < 0)
			{
				damage -= this.lifterStamina;
				this.lifterStamina = 0;
			}
			else
			{
				this.lifterStamina -= damage;
				damage = 0;
			}

			// Ejection starts the moment stamina reaches exactly zero, also when damage was
			// exactly equal to the remaining stamina.
			if (this.lifterStamina == 0)
				this.SetState<EjectingState>(updateContext, false);

			updateContext.AlertUnpauseIfPlayer(this);

			if (damage > 0)
				updateContext.GameState.damageEvents.Add(new DamageEvent(this, damage));
		}
		/// <summary>
		/// The team marker shadow is registered before the body shadow. The lifter body shadow is
		/// used only when the animation set provides shadow layers; otherwise the generic character
		/// shadow is used even in the lifter.
		/// </summary>
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			var rp = this.GetRenderPosition(sp);
			RegisterTeamShadow(shadowCasterList, definitions, rp);

			if (inLifter && this.animationSet.shadowLayers != null)
			{
				// In the lifter, use the boss' shadow but adjust the offset
				var offset = this.CurrentFrame.shadowOffset;
				offset.Y -= 3;
				shadowCasterList.AddShadowCaster(this.animationSet.shadowLayers, this.animationSet.cachedShadowBounds, this.animationSet.physicsStartX, this.animationSet.physicsEndX, rp, offset, this.facingLeft);
			}
			else
			{
				// Otherwise, use the default shadow
				shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, this.animationSet.physicsStartX, this.animationSet.physicsEndX,
					rp, this.CurrentFrame.shadowOffset, this.facingLeft);
			}
		}


		protected override void RegisterTeamShadow(ShadowCasterList shadowCasterList, Definitions definitions, Position rp)
		{
			if (!inLifter)
			{
				base.RegisterTeamShadow(shadowCasterList, definitions, rp);
				return;
			}

			// Only arena teams get a marker ring in the lifter; any other team gets no team shadow
			// at all.
			if (!this.team.IsArena())
				return;

			List<ShadowLayer> shadowLayers;
			// Arena1 to Arena4 map to shadow ring entries 4 to 7 in order, with the lifter's own
			// ring bounds. An arena team outside these four reaches the default branch and throws.
			switch (this.team)
			{
				case Team.Arena1:
					shadowLayers = definitions.shadowRings[4];
					break;
				case Team.Arena2:
					shadowLayers = definitions.shadowRings[5];
					break;
				case Team.Arena3:
					shadowLayers = definitions.shadowRings[6];
					break;
				case Team.Arena4:
					shadowLayers = definitions.shadowRings[7];
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}

			// offset it a bit closer to ground
			var offset = this.CurrentFrame.shadowOffset;
			offset.Y -= 5;

			shadowCasterList.AddShadowCaster(shadowLayers, definitions.shadowRingBoundsLifter,
					animationSet.physicsStartX, animationSet.physicsEndX, rp, offset, facingLeft);
		}


		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			// Downed states are cancelled immediately, and Idle resets the safety timer. Standing,
			// wander and standing-on-someone states are left alone.
			if (inLifter)
			{
				// This is a catch-all for moves that don't naturally complete when done or that may loop backwards eternally
				if (this.CurrentState is DownedState)
				{
					this.SetState<IdleState>(updateContext, false);
				}
				else if (this.CurrentState is IdleState)
				{
					this.calvinSafetyTimer = 0;
				}
				else if (!(this.CurrentState is StandingState) && !(this.CurrentState is WanderState) && !(this.CurrentState is StandingOnSomeoneState))
				{
					// Retrieves and stores the appropriate animation
					if (this.lifterIdleAnimation == null)
						this.lifterIdleAnimation = this.animationSet[AddContextTo(new TagSet(Symbols.Idle))];

					// Count the frames spent in the lifter idle animation
					if (ReferenceEquals(this.lifterIdleAnimation, this.currentAnimation.animation))
						this.calvinSafetyTimer++;

					// After 120 frames, force Calvin back to the idle state
					if (this.calvinSafetyTimer >= 120)
					{
						this.calvinSafetyTimer = 0;
						this.SetState<IdleState>(updateContext, false);
					}
				}
			}

			// Mightily recover stamina
			var maxStamina = GetMightyLifterMaxStamina(updateContext);
			// Refill happens only outside the lifter and stops at the current maximum; one point
			// is added whenever DutyCycle passes with rate 2 for a boss or 4 otherwise.
			if (!inLifter && this.lifterStamina < maxStamina)
			{
                var recoverRate = IsBoss ? 2 : 4;
				if (updateContext.DutyCycle(recoverRate))
					this.lifterStamina++;
			}

			// AI: When out of the lifter, prioritize hitting the Lifter
			if (!inLifter && IsBoss)
			{
				var combatController = this.controller as CombatController;
				if (!(combatController.Target is MightyLifter))
				{
					foreach (var a in updateContext.GameState.actors)
					{
						if (a is MightyLifter)
						{
							combatController.SetTarget(a);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects the alternate move table built below while Calvin is in the lifter.
		/// </summary>
		public override bool UseAltMoves()
		{
			return this.inLifter;
		}

		#region MoveTables
		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		/// <summary>
		/// Filled through the out parameter of MoveTableBuilder in SetupMoveTable and shared by
		/// every Calvin instance.
		/// </summary>
		static MoveTable moveTable;
		static MoveTable SetupMoveTable()
		{
			var b = new MoveTableBuilder<Calvin>(out moveTable);
			MoveTableAddStandardMoves<Calvin>(b);

			b.Add<NervousFartState>(MoveFlags.Grounded,											PlayerButton.Punch, 255);
			b.Add<NervousFartState>(MoveFlags.Grounded,											PlayerButton.Kick,  255);

			var alt = b.CreateAltMoveBuilder();
			const MoveFlags mightyFlags = MoveFlags.Weapon | MoveFlags.GrappleFront | MoveFlags.GrappleBack;
			alt.Add<MightyThrowState>(mightyFlags,												PlayerButton.Punch, 255);
			// Holding-nothing categories with weapon and both grapples removed, so the lifter's
			// punch, kick and special moves apply only with empty hands while MightyThrowState
			// covers the holding cases.
			const MoveFlags unmightyFlags = (MoveFlags)(MoveFlags.CategoriesHoldingNothing & ~mightyFlags);
			alt.Add<JabState>(unmightyFlags,													PlayerButton.Punch, 255);
			alt.Add<StompState>(unmightyFlags,													PlayerButton.Kick, 255);
			alt.Add<BlowTorchState>(unmightyFlags,												PlayerButton.Special, 255);
			alt.Add<LaserCutterState>(unmightyFlags,											Combine(PlayerButton.Down, PlayerButton.Special), 255);
			alt.Add<LungePunchState>(unmightyFlags,												Combine(PlayerButton.Right, PlayerButton.Special), 255);
			// Ejecting is also offered as a move, but its move condition lets only a player choose
			// it.
			alt.Add<EjectingState>(unmightyFlags,												Combine(PlayerButton.Punch, PlayerButton.Jump), 255);

            // Grabbing in the lifter goes through GrabAction gated by GrabMoveCondition, for the
            // empty-handed categories only.
            alt.AddStatelessAction(GrabAction, MoveFlags.CategoriesHoldingNothing, 0, PlayerButton.Grab.AsInput(), 255, null, GrabMoveCondition);

			return moveTable;
		}
		#endregion


		#region InTheBoxState
		void State_InTheBox_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}
		/// <summary>
		/// Intentionally empty; no movement or falling happens while in the box, and Draw skips
		/// Calvin entirely in this state.
		/// </summary>
		void State_InTheBox_Update(UpdateContext updateContext){}
		#endregion


        #region Eject
        /// <summary>
        /// Passes only for a player-controlled Calvin; TakeLifterDamage enters EjectingState
        /// directly, so it does not check this condition.
        /// </summary>
        bool State_Ejecting_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection) { return IsPlayer; }
		void State_Ejecting_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.Eject), updateContext);
		}
		void State_Ejecting_Update(UpdateContext updateContext)
		{
			this.MoveTryFallToGround(updateContext);

			// MightyLifter.Create runs before the position shift and before inLifter is cleared,
			// so the lifter is built from Calvin's lifter-mode position and state. Calvin is then
			// moved 5 in his facing direction, 30 up in Y and 1 back in Z for the launch.
			if (this.currentAnimation.OnLastFrame)
			{
				var mightyLifter = MightyLifter.Create(updateContext, this);
				updateContext.Spawn(mightyLifter);

				var tweak = this.position;
				tweak.X += 5 * DirectionX;
				tweak.Y += 30;
				tweak.Z -= 1;
				this.position = tweak;

				this.inLifter = false;
				this.SetState<EjectLaunchState>(updateContext);
			}
		}
		#endregion


		#region EjectLaunchState
		void State_EjectLaunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.EjectLaunch), updateContext);
		}
		void State_EjectLaunch_Update(UpdateContext updateContext)
		{
			// After the launch animation, an airborne Calvin falls and a grounded one lands
			// directly.
			if (this.currentAnimation.Done)
			{
				if (this.OnGround == false)
					this.SetState<EjectLaunchFallState>(updateContext, false);
				else
					this.SetState<EjectLaunchLandState>(updateContext, false);
			}
		}
		#endregion


		#region EjectLaunchFallState
		void State_EjectLaunchFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.EjectLaunchFall), updateContext);
			// Vertical velocity is cleared and didUserJump is set when the fall begins, so the
			// fall starts from rest rather than from any speed left from earlier states.
			this.velocityY.Reset();
			this.didUserJump = true;
		}
		void State_EjectLaunchFall_Update(UpdateContext updateContext)
		{
			this.MoveTryFallToGround(updateContext);

			if (this.OnGround)
				SetState<EjectLaunchLandState>(updateContext, false);
		}
		#endregion


		#region EjectLaunchLandState
		void State_EjectLaunchLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Landing reuses the face-down knockdown landing, then leaves Calvin in FaceDownState.
			this.SetAnimation(new TagSet(Symbols.KnockDownLand, Symbols.FaceDown), updateContext);
		}
		void State_EjectLaunchLand_Update(UpdateContext updateContext)
		{
			this.MoveTryFallToGround(updateContext);

			if (this.currentAnimation.Done)
				SetState<FaceDownState>(updateContext, false);
		}
		#endregion


		#region MountState
		void State_Mount_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// inLifter is set at the start of the mount animation; lifterStamina is not touched,
			// so he remounts with whatever Update refilled while he was outside.
			this.inLifter = true;
			this.SetAnimation(new TagSet(Symbols.Mount), updateContext);
		}
		void State_Mount_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);
			if (this.currentAnimation.Done)
				GoToGeneralState(updateContext);
		}
		#endregion


		#region NervousFartState
		void State_NervousFart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.NervousFart);
		}
		void State_NervousFart_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}
		void State_NervousFart_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// The fart is spawned at offset -17, -4 from Calvin, the same offset its
			// MovePrediction uses.
			if (triggers.Contains(Symbols.ThrowRelease))
				updateContext.Spawn(new NervousFart(updateContext, this, this.GetState<NervousFartState>(), -17, -4));
		}
		unsafe void State_NervousFart_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
				MovePrediction.GetPredictionForEffectAnimation(definitions.fart.DefaultAnimation, start.Offset(-17, -4, 0), dangerBuffer, aim, 0, 0);
		}
		#endregion


		#region JabState
		void State_Jab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.Jab);
		}
		#endregion


		#region StompState
		void State_Stomp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.Stomp);
		}
		/// <summary>
		/// Each Stomp trigger spawns one GroundSmash 40 units ahead in the facing direction.
		/// </summary>
		void State_Stomp_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (!triggers.Contains(Symbols.Stomp))
				return;

			updateContext.Spawn(GroundSmash.Create(updateContext, this, 40 * DirectionX, 0, facingLeft));
		}
		#endregion


		#region MightyThrowState
		void State_MightyThrow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.Lifter, Symbols.Throw), updateContext);
		}
		void State_MightyThrow_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// A held weapon is thrown with horizontal speed 512 times the negated DirectionX and
			// 2560 as the second component, then released. A held character goes ragdoll and is
			// thrown with MightyThrowState's special damage. The final release covers whatever is
			// still held.
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var weapon = HeldActor as Weapon;
				if (weapon != null)
				{
					// Throw weapon
					weapon.Throw(updateContext, 512 * -DirectionX, 2560);
					ReleaseHoldOn(updateContext, weapon);
				}

				var character = HeldActor as Character;
				if (character != null)
				{
					// Throw character
					character.StartRagDoll();

					var damage = GetSpecialMoveDamage<MightyThrowState>(updateContext);
                    ThrowCharacterMightily(updateContext, character, damage);
				}
				ReleaseHoldOn(updateContext, HeldActor);
			}
		}
		#endregion


		#region BlowTorchState
		void State_BlowTorch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.BlowTorch);
		}
		void State_BlowTorch_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
				updateContext.Spawn(new FireBlast(updateContext, this, this.GetState<BlowTorchState>(), 58, 47));
		}
		unsafe void State_BlowTorch_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
				MovePrediction.GetPredictionForEffectAnimation(definitions.fireBlast.DefaultAnimation, start.Offset(58, 47, 0), dangerBuffer, aim, 0, 0);
		}
		#endregion


		#region LaserCutterState
		/// <summary>
		/// Frames whose triggers include LaserCutterEffect get a second draw entry for Calvin with
		/// tag 14532, which Draw recognises; its order is forced relative to Calvin's own tag 0
		/// entry.
		/// </summary>
		public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
		{
			base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);

			// Only use this if on the shockwave frames
			if (currentAnimation.CurrentFrame.triggers != null && currentAnimation.CurrentFrame.triggers.Contains(Symbols.LaserCutterEffect))
			{
				// Register the shockwave to the draw list
				var renderPosition = this.GetRenderPosition(sp);
				sortedDrawList.Add(this, 14532, renderPosition, this.facingLeft, this.animationSet, this.animationSet[Symbols.LaserCutterEffect]);

				// Connect it's drawing to Calvin
				sortedDrawList.ForceDrawOrderDeferred(this, 0, this, 14532);
			}
		}
		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
            // Nothing is drawn in the box, including the laser effect and the base sprite.
            if (this.CurrentState is InTheBoxState)
                return;

			if (tag == 14532)
			{
				// Shockwave effect
				var frameNumber = currentAnimation.frame - 7;
				var renderPosition = this.GetRenderPosition(sp);
				animationSet.animations[Symbols.LaserCutterEffect].Frames[frameNumber].Draw(drawContext, renderPosition, this.facingLeft);
			}
			base.Draw(drawContext, tag, sp);
		}
		void State_LaserCutter_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.LaserCutter);
		}
		void State_LaserCutter_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))	
			{
				// Four shockwaves are placed 40 units apart from 64 to 184 ahead of Calvin in his
				// facing direction, with power rising by 10 from 10 to 40.
				updateContext.Spawn(new Shockwave(updateContext, this, this.GetState<LaserCutterState>(), position + new Position(this.DirectionX * 64, 0, 0), facingLeft, power: 10));
				updateContext.Spawn(new Shockwave(updateContext, this, this.GetState<LaserCutterState>(), position + new Position(this.DirectionX * 104, 0, 0), facingLeft, power: 20));
				updateContext.Spawn(new Shockwave(updateContext, this, this.GetState<LaserCutterState>(), position + new Position(this.DirectionX * 144, 0, 0), facingLeft, power: 30));
				updateContext.Spawn(new Shockwave(updateContext, this, this.GetState<LaserCutterState>(), position + new Position(this.DirectionX * 184, 0, 0), facingLeft, power: 40));
			}
		}
		unsafe void State_LaserCutter_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
		{
			// These offsets mirror the spawned waves. Change both lists together.
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				// Each predicted wave is first put on the ground at groundY and then offset, while
				// the spawned waves use Calvin's position without grounding.
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(64, 0, 0), dangerBuffer, aim, 0, 0);
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(104, 0, 0), dangerBuffer, aim, 0, 0);
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(144, 0, 0), dangerBuffer, aim, 0, 0);
				MovePrediction.GetPredictionForEffectAnimation(definitions.shockWave.DefaultAnimation, start.Grounded(groundY).Offset(184, 0, 0), dangerBuffer, aim, 0, 0);
			}
		}
		#endregion


		#region LungePunchState
		void State_LungePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			didWalk = false;
			ResetAnimation(updateContext, Symbols.LungePunch);
		}
		void State_LungePunch_Update(UpdateContext updateContext)
		{
			// Lunge movement and ending are left entirely to the shared special attack update.
			State_SpecialAttack_Update(updateContext);
		}
        #endregion
    }
}
