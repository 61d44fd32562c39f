/*
 * Base behaviour for pickup weapons: physics-driven props that a character can hold, swing, throw
 * or pitch, and that deal damage while swung or moving fast. Ownership follows the state machine:
 * BecomeHeld sets the owner and enters HeldState, the throw methods switch to ballistic or flying
 * states, and entering Idle or striking bare scenery clears it. Each Update runs base physics
 * first; then, when WillCauseDamage holds, TryHitSomething scans every actor and routes hits
 * through Ricochet and the TryTakeImpact overloads. hitByContinuousEffect keeps each actor to one
 * hit until the list is cleared. Static factories map a WeaponType to its animation set and
 * concrete subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Pixel3D.Animations;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public abstract class Weapon : PhysicsActor, IDodgableActor
	{
		/// <summary>
		/// When set, GetWeaponDamage returns 1 whoever the owner is.
		/// </summary>
		public bool fromTelekinesis;
		/// <summary>
		/// Latched true by Update on any tick the weapon is held; no code here resets it.
		/// </summary>
		public bool wasPickedUp;
		/// <summary>
		/// Squared speed limit in 1/65536 units, compared with vx*vx + vy*vy of the 1/256
		/// velocities. Example: vx 380, vy 0 gives 144400, which is above it, so the weapon
		/// damages; vx 300, vy 200 gives 130000, which does not. The same value is passed as
		/// finalReachY256 to the non-flying physics predictions.
		/// </summary>
		const int damageThresholdSq65536 = 144179;

		/// <summary>
		/// Tracks whether this weapon has hit something with a wide area effect and should only attempt to deal damage to each object once.
		/// </summary>
		public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

		/// <summary>
		/// Indexes the base damage table through BaseDamage.
		/// </summary>
		public abstract WeaponType Type { get; }

		/// <summary>
		/// Starts idle and marked as resting on the ground.
		/// </summary>
		public Weapon(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			SetState<IdleState>(updateContext);
			onGround = true;
		}

		/// <summary>
		/// Sets only the idle animation and the position; no state is entered here, which is why
		/// Create calls SetState&lt;IdleState&gt; afterwards.
		/// </summary>
		public Weapon(Position position, AnimationSet animationSet)
			: base(animationSet)
		{
			currentAnimation = new AnimationPlayer(animationSet[new TagSet(Symbols.Idle)]);
			this.position = position;
		}

		public virtual WeaponCategory Category
		{
			get { return WeaponCategory.Undefined; }
		}

		public virtual bool CanThrow
		{
			get { return true; }
		}

		public virtual bool IsExclusive
		{
			get { return false; }
		}

		public virtual bool IsHeavy {
			get { return false; }
		}

		public virtual int Mass {
			// Used by the weapon-on-weapon collision in TryTakeImpact, where a heavy weapon weighs
			// ten times a light one.
			get { return IsHeavy ? 20 : 2; }
		}


		/// <summary>
		/// Bounce factor out of 256, about 0.39; Ricochet uses half of it with the sign flipped.
		/// </summary>
		public override int CoefficientOfRestitution256
		{
			get
			{
				return 100;
			}
		}

		/// <summary>
		/// Out of 256; passed with the restitution into the physics predictions.
		/// </summary>
		public override int GroundFriction256
		{
			get
			{
				return 220;
			}
		}

		public override CharacterPhysicsInfo GetCharacterPhysicsInfo()
		{
			// Collision box spans x -11 to 12 around the position and is 24 high; owner ties the
			// box back to this actor.
			return new CharacterPhysicsInfo
			{
				startX = -11,
				endX = 12,
				height = 24,
				owner = this,

				// We're OK with the platforms being up to a pixel high, but not more!
				stairStepMaxHeight = 2,
			};
		}

		/// <summary>
		/// Plain assignment with no state change; callers pass null to release the weapon.
		/// </summary>
		public void SetOwner(Ambulator owner)
		{
			this.owner = owner;
		}

		public Ambulator owner;

		/// <summary>
		/// Reports the owner as the connected actor only while held; in flight the owner may still
		/// be set but is not reported here.
		/// </summary>
		public override Actor IncomingConnection
		{
			get { return IsHeld ? owner : null; }
		}

		/// <summary>
		/// Breaking the connection only clears the owner; the current state is left as it is.
		/// </summary>
		protected override void InternalBreakIncomingConnection(UpdateContext updateContext)
		{
			SetOwner(null);
		}

		/// <summary>
		/// Held weapons cast no shadow of their own.
		/// </summary>
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			if (IsHeld)
				return;

			base.RegisterShadow(shadowCasterList, definitions, sp);
		}

		/// <summary>
		/// Marker state with no logic; IsHeld and the other methods test for it.
		/// </summary>
		public class HeldState : State
		{
		}

		public bool IsHeld {
			get { return CurrentState is HeldState; }
		}

		/// <summary>
		/// A carried weapon is never treated as grounded.
		/// </summary>
		private void State_Held_BeginState(UpdateContext updateContext, State previousState)
		{
			onGround = false;
		}

		private void State_Held_EndState(UpdateContext updateContext, State nextState)
		{
		}

		/// <summary>
		/// Only a resting, sliding or rolling weapon, or one in the plain State, can be taken. The
		/// owner is set and the hit list and velocities are cleared before the state change, so the
		/// first held tick starts with no remembered hits. Otherwise it returns false and changes
		/// nothing.
		/// </summary>
		public bool BecomeHeld(Ambulator heldBy, UpdateContext updateContext)
		{
			if (CurrentState is IdleState || CurrentState is SlidingState || CurrentState is RollingState || CurrentState == GetState<State>())
			{
				SetOwner(heldBy);
				hitByContinuousEffect.Clear();
				velocityX.Reset();
				velocityY.Reset();
				SetState<HeldState>(updateContext);
				return true;
			}

			return false;
		}

		public void ProjectileImpact(UpdateContext updateContext, Actor attacker)
		{
			Ricochet(updateContext, attacker);
		}


		/// <summary>
		/// Delegates directly and keeps the current owner, so damage and combo tracking in flight
		/// still go through the thrower.
		/// </summary>
		public void Throw(UpdateContext updateContext, int velocityX256, int velocityY256)
		{
			ThrowNoOwner(updateContext, velocityX256, velocityY256);
		}

		/// <summary>
		/// Velocities are in 1/256 units; BallisticState takes over from here.
		/// </summary>
		public void ThrowNoOwner(UpdateContext updateContext, int velocityX256, int velocityY256)
		{
			this.velocityX = new PackedVelocity(velocityX256);
			this.velocityY = new PackedVelocity(velocityY256);
			SetState<BallisticState>(updateContext);
		}

		/// <summary>
		/// Sets only the horizontal velocity; the vertical velocity keeps its current value while
		/// FlyingState is entered.
		/// </summary>
		public void Pitch(UpdateContext updateContext, int velocity256)
		{
			this.velocityX = new PackedVelocity(velocity256);
			SetState<FlyingState>(updateContext);
		}

		public virtual ThrowInfo GetDefaultThrow()
		{
			// 512 on both axes, that is 2.0 in 1/256 units, before any facing direction is
			// applied.
			return ThrowInfo.Throw(velocityX256: 512, velocityY256: 512);
		}

		/// <summary>
		/// Entering Idle releases the owner and forgets earlier hits, so a resting weapon can be
		/// picked up or bumped afresh.
		/// </summary>
		protected void State_Idle_BeginState(UpdateContext updateContext, State previousState)
		{
			base.State_Idle_BeginState(updateContext, previousState);

			// Re-register for "incoming actor" physics.
			SetOwner(null);

			hitByContinuousEffect.Clear();
		}

		/// <summary>
		/// Checked each Update to decide whether TryHitSomething runs. A held weapon counts only
		/// while the owner is in SwingWeaponState, which needs owner set whenever the weapon is
		/// held. Flying always counts, and other physics states count only above the speed
		/// threshold.
		/// </summary>
		public bool WillCauseDamage {
			get
			{
				if (CurrentState is HeldState && owner.CurrentState is Character.SwingWeaponState)
					return true;

				if (CurrentState is FlyingState)
					return true;

				if (CurrentState is PhysicsState)
				{
					int vxSq = this.velocityX.Velocity256;
					int vySq = this.velocityY.Velocity256;
					int rsq65536 = vxSq * vxSq + vySq * vySq;

					if (rsq65536 > damageThresholdSq65536)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Dodging code sees the owner only when it is a Character; any other ambulator gives null.
		/// </summary>
		Character IDodgableActor.Owner
		{
			get { return owner as Character; }
		}

		/// <summary>
		/// Predicts the path a throw would take from a given start, not from this weapon's live
		/// velocities. Horizontal velocity is negated when facing left. A pitch uses zero vertical
		/// velocity and flying physics, while a normal throw uses the ThrowInfo vertical speed.
		/// Results go through the danger buffer and aim pointers, which must stay valid for the
		/// call.
		/// </summary>
		public unsafe void GetMovePredictionForThrow(PredictionStart start, ThrowInfo throwInfo, int groundY,
		                                             Animation thrownAnimation, byte* dangerBuffer, AimSetup* aim, int framesToPredict)
		{
			int directionMul = start.facingLeft ? -1 : 1;
			bool pitch = throwInfo.IsPitch;
			int finalReachY256 = pitch ? 1 : damageThresholdSq65536;
			PhysicsActor.PredictPhysics(
				ref start,
				velocityX: new PackedVelocity(throwInfo.velocityX256 * directionMul),
				velocityY: new PackedVelocity(throwInfo.IsPitch ? 0 : throwInfo.velocityY256),
				onGround: false,
				flying: pitch,
				coefficientOfRestitution: CoefficientOfRestitution256,
				groundFriction: GroundFriction256,
				estimatedNumberOfFrames: framesToPredict,
				finalReachY256: finalReachY256,
				lockSimulation: false,
				mainAnimation: new AnimationPlayer(thrownAnimation), // just so we get the move.
				groundY: groundY,
				dangerBuffer: dangerBuffer,
				aim: aim
				);
		}

		/// <summary>
		/// Predicts this weapon's own motion for 45 frames from its current velocities, only while
		/// it is in a physics state other than Idle; in any other state nothing is written.
		/// </summary>
		public unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
		{
			bool flying = CurrentState is FlyingState;
			if (CurrentState is PhysicsState && !(CurrentState is IdleState))
			{
				PredictionStart start = new PredictionStart(position: position, facingLeft: facingLeft, tick: tickOffset);
				PhysicsActor.PredictPhysics(
					ref start,
					velocityX: velocityX,
					velocityY: velocityY,
					onGround: onGround,
					flying: flying,
					coefficientOfRestitution: this.CoefficientOfRestitution256,
					groundFriction: this.GroundFriction256,
					estimatedNumberOfFrames: 45,
					finalReachY256: flying ? 1 : damageThresholdSq65536,
					lockSimulation: false,
					mainAnimation: currentAnimation,
					groundY: GroundHeight(updateContext.physics),
					dangerBuffer: dangerBuffer,
					aim: aim
					);
			}
		}

		/// <summary>
		/// Virtual so subclasses can replace the default hit sound.
		/// </summary>
		public virtual void OnHitByCharacter(UpdateContext updateContext)
		{
			updateContext.PlayCueWorld(CueName.CharacterObjectHitSound, this);
		}

		/// <summary>
		/// Ceiling and ground impacts both play the impact cue before the base bounce handling.
		/// </summary>
		protected override bool OnHitCeiling(UpdateContext updateContext)
		{
			PlayImpactCue(updateContext);
			return base.OnHitCeiling(updateContext);
		}

		protected override bool OnHitGround(UpdateContext updateContext)
		{
			PlayImpactCue(updateContext);
			return base.OnHitGround(updateContext);
		}

		/// <summary>
		/// Looks for an actor just past the leading edge in the direction of travel. It then either
		/// hands the impact to another weapon or hits a hittable actor with full weapon damage. The
		/// owner survives only if something was struck, and a bare wall clears it. The base wall
		/// handling still runs afterwards.
		/// </summary>
		protected override bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
		{
			bool becameHeld = false;

			int directionSign = Math.Sign(originalVelocityX.Velocity256);
			int searchPositionX;

			// Example: moving left at X 100 with physicsStartX -11 searches column 88, one pixel
			// outside the left edge; moving right searches at physicsEndX itself.
			if (directionSign < 0)
				searchPositionX = position.X + animationSet.physicsStartX - 1;
			else
				searchPositionX = position.X + animationSet.physicsEndX;

			// The column spans the weapon's full physics height and excludes the weapon itself.
			Actor actorHit = updateContext.physics.FindTypedColliderInColumn<Actor>(searchPositionX, position.Z, position.Y, position.Y + animationSet.physicsHeight, this);

			var weaponHit = actorHit as Weapon;
			var hittable = actorHit as IHittable;
			if (weaponHit != null)
			{
				// Restores the pre-impact horizontal speed so the other weapon's TryTakeImpact
				// exchanges momentum from the incoming velocity.
				this.velocityX = originalVelocityX;
				weaponHit.TryTakeImpact(updateContext, this);
				// Recorded so TryHitSomething does not strike the same actor again while the list
				// stands.
				hitByContinuousEffect.Add(weaponHit);
				becameHeld = true;
			}
			else if (hittable != null)
			{
				hitByContinuousEffect.Add(actorHit);

				TransformedMaskData sourceMask = this.GetOwnMask(Symbols.Attack);
				TransformedMaskData hitMask = actorHit.GetMask(Symbols.Hit);
				// Damage comes from GetWeaponDamage, so it is computed before the owner may be
				// cleared below.
				short weaponDamage = this.GetWeaponDamage(updateContext);
				hittable.TryTakeImpact(updateContext,
										this.currentAnimation.CurrentFrame.triggers,
										 sourceMask,
										 hitMask,
										 this,
										 weaponDamage,
										 true);

				becameHeld = true;
			}

			PlayImpactCue(updateContext);

			// becameHeld only records that something was struck; the weapon does not enter
			// HeldState here.
			if (!becameHeld)
				SetOwner(null);

			return base.OnHitWall(updateContext, originalVelocityX);
		}

		/// <summary>
		/// Telekinesis hits always do 1, a Character owner computes the damage itself, and
		/// otherwise the per-type base value applies, including when there is no owner.
		/// </summary>
		public short GetWeaponDamage(UpdateContext updateContext)
		{
			if (fromTelekinesis)
				return 1;

			var character = owner as Character;

			if (character != null)
				return character.GetWeaponDamage(updateContext, this);

			return BaseDamage;
		}

		public byte BaseDamage {
			// Looked up in a table indexed by the WeaponType value cast to a byte.
			get { return (byte)RPG.weaponBaseDamage[(byte)Type]; }
		}

		/// <returns>True if the object did not bounce.</returns>
		protected virtual bool OnHitObject(UpdateContext updateContext, Actor actorHit)
		{
			// The owner is kept while held or when the struck actor is a Character or a
			// StorageAirVent; any other object releases it. This base version always returns
			// false, so Ricochet turns a flying weapon ballistic.
			PlayImpactCue(updateContext);

			if (!IsHeld
				&& !(actorHit is Character)
				&& !(actorHit is IXNOLIX.Engine.Actors.Props.StorageAirVent))
			{
				SetOwner(null);
			}

			UpdateBallisticStateAnimation(updateContext);
			return false;
		}

		private void PlayImpactCue(UpdateContext updateContext)
		{
			// Uses the current animation's cue when it is not blank, otherwise the default bounce
			// sound.
			if (!string.IsNullOrWhiteSpace(this.currentAnimation.animation.cue))
				updateContext.PlayCueWorld(this.currentAnimation.animation.cue, this);
			else
				updateContext.PlayCueWorld(CueName.DefaultWeaponBounceSound, this);
		}

		/// <summary>
		/// Runs a fresh ground test against the physics world from the collision box, separate from
		/// the onGround field the states manage.
		/// </summary>
		public bool OnGround(UpdateContext updateContext)
		{
			CharacterPhysicsInfo cpi = GetCharacterPhysicsInfo();
			return CharacterPhysics.OnGround(ref cpi, updateContext.physics, position);
		}

		/// <summary>
		/// Base physics moves the weapon first, so the damage check sees the updated state and
		/// position; the flash countdown comes last.
		/// </summary>
		public override void Update(UpdateContext updateContext)
		{
			if (IsHeld)
				wasPickedUp = true;

			base.Update(updateContext);

			if (WillCauseDamage)
				TryHitSomething(updateContext);

			if(whiteFlashFrames > 0)
				whiteFlashFrames--;
		}

		/// <summary>
		/// Scans every actor in the game state once per call. A candidate can be handled up to
		/// three times, as a hittable, as a Character and as a Weapon, and each path that lands
		/// adds it to hitByContinuousEffect so later ticks skip it. The owner and the weapon itself
		/// are never struck.
		/// </summary>
		protected void TryHitSomething(UpdateContext updateContext)
		{
			TransformedMaskData ourAttackMask = GetOwnMask(Symbols.Attack);
			// Actors stacked on this weapon, gathered once before the loop for the heavy-weapon
			// check.
			GamePhysics.ChildListEnumerable childList = updateContext.physics.GetStackChildren(this);

			foreach (Actor other in updateContext.GameState.actors)
			{
				if (other == owner || other == this || !other.IsInAttackZRangeOf(this))
					continue;

				if (other.CurrentFrame.triggers != null && other.CurrentFrame.triggers.Contains(Symbols.Invincible))
					continue;

				// Don't hit more than once per action.
				if (hitByContinuousEffect.Contains(other))
					continue;

				// Don't hit us if swinging, since the hitbox changes location and it's unfair!
				if (IsHeld && owner != null && owner.currentAnimation.CurrentFrame.triggers != null)
				{
					if (owner.currentAnimation.CurrentFrame.triggers == null || !owner.currentAnimation.CurrentFrame.triggers.Contains(Symbols.SwingWeapon))
						continue;
				}

				TransformedMaskData theirHitMask = other.GetMask(Symbols.Hit);

				var hittable = other as IHittable;
				// On this path, an accepted impact with a held weapon cancels the owner's combo
				// counter, unlike the Character path below, which increments it.
				if (hittable != null && ourAttackMask.CollidesWith(theirHitMask))
				{
					short weaponDamage = this.GetWeaponDamage(updateContext);

					// Sneak: Make sure the touch records our bounce info before the hurtee - it may call us back.
					Ricochet(updateContext, other);

					hitByContinuousEffect.Add(other);

					if (hittable.TryTakeImpact(updateContext, currentAnimation.CurrentFrame.triggers, ourAttackMask, theirHitMask, this, weaponDamage, true))
					{
						if(IsHeld && owner != null)
						{
							var chr = owner as Character;
							if(chr != null)
							{
								chr.CancelComboCounter(updateContext);
							}
						}
					}
				}

				// Try to whack the player.
				var character = other as Character;
				if (character != null)
				{
					// Skips characters the owner may not target, those in a can't-be-hit state and
					// those IsInvincible reports as invincible.
					if ((IsHeld && owner != null && !character.IsTargetFor(owner, updateContext)) || character.CurrentState is Ambulator.ICantBeHit || character.IsInvincible(updateContext, 180))
						continue;

					// A knocked-down character that is also landing is left alone.
					if (character.CurrentState is Character.IAmBeingKnockedDown && character.CurrentState is Ambulator.IAmLanding)
						continue;

					// Heavy weapons must come from horizontal hits.
					if (IsHeavy)
					{
						// Characters standing on a heavy weapon are its stack children; they are
						// skipped so that only side-on contact hurts.
						bool edgewise = false;
						foreach (var item in childList)
						{
							if (item == character)
							{
								edgewise = true;
								break;
							}
						}

						if (edgewise)
							continue;
					}

					// OR If hit opposing team or neutral.
					if (ourAttackMask.CollidesWith(theirHitMask))
					{
						short weaponDamage = this.GetWeaponDamage(updateContext);

						// Damage tracking and the combo increment happen only when the impact is
						// accepted and the owner is a Character; the ricochet and the hit record
						// happen either way.
						if (character.TryTakeImpact(updateContext, currentAnimation.CurrentFrame.triggers, ourAttackMask, theirHitMask, this, weaponDamage, true))
						{
							var ownerChr = owner as Character;
							if (ownerChr != null)
							{
								ownerChr.TrackDamageDealt(updateContext, weaponDamage);
								ownerChr.IncrementComboCounter(updateContext);
							}
						}

						Ricochet(updateContext, character);
						hitByContinuousEffect.Add(other);
					}
				}

				// Check for melee impacts.
				Weapon weaponHit = other as Weapon;
				// Reuses the hit mask fetched above for this actor; the other weapon resolves the
				// exchange in TryTakeImpact(Weapon).
				if (weaponHit != null && ourAttackMask.CollidesWith(theirHitMask))
				{
					weaponHit.TryTakeImpact(updateContext, this);
					hitByContinuousEffect.Add(other);

					if (IsHeld && owner != null)
					{
						var chr = owner as Character;
						if (chr != null)
						{
							chr.CancelComboCounter(updateContext);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverses and damps the horizontal speed, then lets OnHitObject decide. With the base
		/// restitution of 100 the factor is -50, because -100/2 is taken before scaling. A flying
		/// weapon drops to ballistic when OnHitObject returns false.
		/// </summary>
		protected virtual void Ricochet(UpdateContext updateContext, Actor actorHit)
		{
			velocityX.Scale256(-CoefficientOfRestitution256 / 2);

			if(!OnHitObject(updateContext, actorHit))
			{
				if (CurrentState is FlyingState)
					SetState<BallisticState>(updateContext);
			}
		}

		/// <summary>
		/// Resolves this weapon being struck by another, and does nothing unless this weapon is in
		/// a physics state. Two loose weapons exchange horizontal momentum. Against a held weapon
		/// it either hits a home run or passes the blow on as if the holder struck it.
		/// </summary>
		public void TryTakeImpact(UpdateContext updateContext, Weapon otherWeapon)
		{
			if (!(CurrentState is PhysicsState))
				return;

			if (otherWeapon.CurrentState is PhysicsState)
			{
				hitByContinuousEffect.Add(otherWeapon);

				// 0.98 * 256 truncates to 250.
				const int CON = (int)(0.98f * 256); // Non-elastic, weapons have less bounce than your average bear.

				// Masses are 2 or 20, so a heavy weapon barely moves when a light one hits it.
				int m0 = Mass;
				int m1 = otherWeapon.Mass;

				int v0 = velocityX.Velocity256;
				int v1 = otherWeapon.velocityX.Velocity256;

				// v0 = ((m0 - cm1) * u0 + (1 + c) * m1 * u1) / (m0 + m1)
				int new_v0 = ((CON * m1 * (v1 - v0) + ((m0 * v0 + m1 * v1) << 8)) / (m0 + m1));

				// v1 = ((1 + c) * m0 * u0 + (m1 - cm0) * u1) / (m0 + m1)
				int new_v1 = ((CON * m0 * (v0 - v1) + ((m0 * v0 + m1 * v1) << 8)) / (m0 + m1));

				// Both results are 256 times too large, because the momentum term is shifted up 8
				// bits to match CON. Example: masses 2 and 2, v0 512, v1 0: (250*2*-512 +
				// (1024<<8)) / 4 = 1536, so this weapon keeps 6, and the other gets 129536 >> 8 =
				// 506.
				this.velocityX.Velocity256 = new_v0 >> 8;
				otherWeapon.velocityX.Velocity256 = new_v1 >> 8;

				// Take ownership of anything remotely controlled.
				// Whomever connects to weapons in the air retains control.
				// OR Whomever bumps an unclaimed object retains control.
				if (this.CurrentState is IdleState)
					SetOwner(otherWeapon.owner);
				else if (!object.ReferenceEquals(this.owner, otherWeapon.owner))
				{
					// A moving weapon hit by one with a different owner leaves both unowned; when
					// the owners match, both keep theirs.
					SetOwner(null);
					otherWeapon.SetOwner(null);
				}

				// Any such collision ends straight-line flight for either weapon.
				if (CurrentState is FlyingState)
					SetState<BallisticState>(updateContext);

				if (otherWeapon.CurrentState is FlyingState)
					otherWeapon.SetState<BallisticState>(updateContext);
			}
			else if (otherWeapon.IsHeld)
			{
				// Beat someone up with a bat?
				bool homerun = otherWeapon is Bat && this is Baseball;
				// Only a baseball struck by a held bat qualifies, and then only on the random
				// roll.
				if (homerun && updateContext.random.NextBoolean(10/* percent*/))
				{
					// The vertical boost is 12 times this roll, so a roll of 200 adds 2400; the
					// horizontal boost is 3072 in the holder's facing direction.
					int directionVelocity = updateContext.random.Next(150, 256);
					SetOwner(otherWeapon.owner);
					SetState<BallisticState>(updateContext);
					velocityX.Velocity256 += 3 * 1024 * otherWeapon.owner.DirectionX;
					velocityY.Velocity256 += 3 * 4 * directionVelocity;

					if(owner != null)
					{
						if(owner.IsPlayer)
						{
							// Recorded only for a player owner and only when an achievement
							// tracker exists.
							if (updateContext.achievementTracker != null)
								updateContext.achievementTracker.RegisterHomeRun(owner.GetPlayerIndex());
						}
					}
				}
				else
				{
					// Any other held weapon, or a failed roll, knocks this weapon as if the holder
					// had struck it.
					TryTakeImpact(updateContext, otherWeapon.owner);
				}
			}
		}

		/// <summary>
		/// Gives the weapon to the striker and adds 3072 (12.0 in 1/256 units) along the striker's
		/// facing; ignored outside physics states.
		/// </summary>
		public void TryTakeImpact(UpdateContext updateContext, Ambulator ambulator)
		{
			if (!(CurrentState is PhysicsState))
				return;

			SetOwner(ambulator);

			velocityX.Velocity256 += 3 * 1024 * ambulator.DirectionX;

			// The sound plays only when the striker can hold things and is not holding a weapon,
			// so a weapon-on-weapon blow stays silent here.
			var holder = ambulator as ICanHoldThings;
			if (holder != null && !(holder.HeldActor is Weapon))
				OnHitByCharacter(updateContext);
		}

		public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
		{
			// Weapons held don't have a meaningful draw position, so don't draw them. (The player holding them will draw the sprite).
			if (IsHeld)
				return;

			base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
		}

		/// <summary>
		/// Drawn at the smoothed render position, with a white tint of zero alpha while flash
		/// frames remain.
		/// </summary>
		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			Color white = Color.White;

			// White splash effect when weapon hits someone.
			if (whiteFlashFrames != 0)
				white = new Color(255, 255, 255, 0); // enter white - cool 'flash'

			currentAnimation.CurrentFrame.Draw(drawContext, this.GetRenderPosition(sp), facingLeft, white);
		}

		/// <summary>
		/// Counted down once per Update until it reaches zero; any non-zero value turns on the
		/// flash.
		/// </summary>
		public byte whiteFlashFrames;

		/// <summary>
		/// Count maps to the bat set; any value outside the listed cases throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static AnimationSet GetAnimationSetFor(Definitions definitions, WeaponType weaponType)
        {
            switch (weaponType)
            {
                case WeaponType.Bat:
                    return definitions.weaponBat;
                case WeaponType.Pipe:
                    return definitions.weaponPipe;
                case WeaponType.Baseball:
                    return definitions.weaponBaseball;
				case WeaponType.TrashCan:
					return definitions.weaponTrashCan;
				case WeaponType.Rock:
					return definitions.weaponRock;
				case WeaponType.Crate:
					return definitions.weaponCrate;
                case WeaponType.Tire:
					return definitions.weaponTire;
				case WeaponType.Snowball:
					return definitions.weaponSnowball;
                case WeaponType.IceBlock:
					return definitions.weaponIceBlock;
                case WeaponType.BrassKnuckles:
					return definitions.weaponBrassKnuckles;
                case WeaponType.FishBowl:
					return definitions.weaponFishBowl;
                case WeaponType.Blaive:
					return definitions.weaponBlaive;
                case WeaponType.Wrench:
					return definitions.weaponWrench;
                case WeaponType.Whip:
					return definitions.weaponWhip;
                case WeaponType.Boomerang:
					return definitions.weaponBoomerang;
                case WeaponType.Fish:
					return definitions.weaponFish;
				case WeaponType.Rake:
                    return definitions.weaponRake;
                case WeaponType.ExerciseBall:
                    return definitions.weaponExerciseBall;
                case WeaponType.BowlingBall:
					return definitions.weaponBowlingBall;
				case WeaponType.Barbell:
					return definitions.weaponBarbell;
                case WeaponType.Stick:
					return definitions.weaponStick;
				case WeaponType.GolfClub:
					return definitions.weaponGolfClub;
                case WeaponType.SteelChair:
					return definitions.weaponSteelChair;
				case WeaponType.Football:
					return definitions.weaponFootball;
				case WeaponType.Crowbar:
					return definitions.weaponCrowbar;
				case WeaponType.Dodgeball:
					return definitions.weaponDodgeball;
                case WeaponType.Basketball:
					return definitions.weaponBasketball;
				case WeaponType.Hat:
					return definitions.weaponHat;
				case WeaponType.Milk:
					return definitions.weaponMilk;
				case WeaponType.Yarn:
					return definitions.weaponYarn;
				case WeaponType.Mouse:
					return definitions.weaponMouse;
				case WeaponType.CatSword:
					return definitions.weaponCatSword;
				case WeaponType.GoldTrashCan:
					return definitions.weaponGoldTrashCan;
				case WeaponType.DoubleBat:
					return definitions.weaponDoubleBat;
				case WeaponType.MorningStar:
					return definitions.weaponMorningStar;
				case WeaponType.CompactDisc:
					return definitions.weaponCompactDisc;
				case WeaponType.Count:
					return definitions.weaponBat;

				default:
                    throw new ArgumentOutOfRangeException();
            }
		}

		/// <summary>
		/// Unlike GetAnimationSetFor, unknown types, Count included, fall back to a Bat instead of
		/// throwing.
		/// </summary>
		public static Weapon Create(UpdateContext updateContext, WeaponType weaponType, Position position)
		{
			Weapon weapon;
			switch (weaponType)
			{
				case WeaponType.Bat:
					weapon = new Bat(position: position, animationSet: updateContext.Definitions.weaponBat);
					break;
				case WeaponType.Pipe:
					weapon = new Pipe(position: position, animationSet: updateContext.Definitions.weaponPipe);
					break;
				case WeaponType.Baseball:
					weapon = new Baseball(position: position, animationSet: updateContext.Definitions.weaponBaseball);
					break;
				case WeaponType.TrashCan:
					weapon = new TrashCan(position: position, animationSet: updateContext.Definitions.weaponTrashCan);
					break;
				case WeaponType.Rock:
					weapon = new Rock(position: position, animationSet: updateContext.Definitions.weaponRock);
					break;
				case WeaponType.Crate:
					weapon = new Crate(position: position, animationSet: updateContext.Definitions.weaponCrate);
					break;
				case WeaponType.Tire:
					weapon = new Tire(position: position, animationSet: updateContext.Definitions.weaponTire);
					break;
				case WeaponType.IceBlock:
					weapon = new IceBlock(position: position, animationSet: updateContext.Definitions.weaponIceBlock);
					break;
				case WeaponType.BrassKnuckles:
					weapon = new BrassKnuckles(position: position, animationSet: updateContext.Definitions.weaponBrassKnuckles);
					break;
				case WeaponType.FishBowl:
					weapon = new FishBowl(position: position, animationSet: updateContext.Definitions.weaponFishBowl);
					break;
				case WeaponType.Blaive:
					weapon = new Blaive(position: position, animationSet: updateContext.Definitions.weaponBlaive);
					break;
				case WeaponType.Wrench:
					weapon = new Wrench(position: position, animationSet: updateContext.Definitions.weaponWrench);
					break;
				case WeaponType.Whip:
					weapon = new Whip(position: position, animationSet: updateContext.Definitions.weaponWhip);
					break;
				case WeaponType.Boomerang:
					weapon = new Boomerang(position: position, animationSet: updateContext.Definitions.weaponBoomerang);
					break;
				case WeaponType.Fish:
					weapon = new Fish(position: position, animationSet: updateContext.Definitions.weaponFish);
					break;
				case WeaponType.Rake:
					weapon = new Rake(position: position, animationSet: updateContext.Definitions.weaponRake);
					break;
				case WeaponType.ExerciseBall:
					weapon = new ExerciseBall(position: position, animationSet: updateContext.Definitions.weaponExerciseBall);
					break;
				case WeaponType.BowlingBall:
					weapon = new BowlingBall(position: position, animationSet: updateContext.Definitions.weaponBowlingBall);
					break;
				case WeaponType.Barbell:
					weapon = new Barbell(position: position, animationSet: updateContext.Definitions.weaponBarbell);
					break;
				case WeaponType.Stick:
					weapon = new Stick(position: position, animationSet: updateContext.Definitions.weaponStick);
					break;
				case WeaponType.GolfClub:
					weapon = new GolfClub(position: position, animationSet: updateContext.Definitions.weaponGolfClub);
					break;
				case WeaponType.Football:
					weapon = new Football(position: position, animationSet: updateContext.Definitions.weaponFootball);
					break;
				case WeaponType.Crowbar:
					weapon = new Crowbar(position: position, animationSet: updateContext.Definitions.weaponCrowbar);
					break;
				case WeaponType.Snowball:
					weapon = new Snowball(position: position, animationSet: updateContext.Definitions.weaponSnowball);
					weapon.SetState<IdleState>(updateContext); // Make sure it doesn't hit us at creation time.
					break;
				case WeaponType.Basketball:
					weapon = new Basketball(position: position, animationSet: updateContext.Definitions.weaponBasketball);
					break;
				case WeaponType.Dodgeball:
					weapon = new Dodgeball(position: position, animationSet: updateContext.Definitions.weaponDodgeball);
					break;
				case WeaponType.SteelChair:
					weapon = new SteelChair(position: position, animationSet: updateContext.Definitions.weaponSteelChair);
					break;
				case WeaponType.Hat:
					weapon = new Hat(position: position, animationSet: updateContext.Definitions.weaponHat);
					break;
				case WeaponType.Milk:
					weapon = new Milk(position: position, animationSet: updateContext.Definitions.weaponMilk);
					break;
				case WeaponType.Yarn:
					weapon = new Yarn(position: position, animationSet: updateContext.Definitions.weaponYarn);
					break;
				case WeaponType.Mouse:
					weapon = new Mouse(position: position, animationSet: updateContext.Definitions.weaponMouse);
					break;
				case WeaponType.CatSword:
					weapon = new CatSword(position: position, animationSet: updateContext.Definitions.weaponCatSword);
					break;
				case WeaponType.GoldTrashCan:
					weapon = new GoldTrashCan(position: position, animationSet: updateContext.Definitions.weaponGoldTrashCan);
					break;
				case WeaponType.DoubleBat:
					weapon = new DoubleBat(position: position, animationSet: updateContext.Definitions.weaponDoubleBat);
					break;
				case WeaponType.MorningStar:
					weapon = new MorningStar(position: position, animationSet: updateContext.Definitions.weaponMorningStar);
					break;
				case WeaponType.CompactDisc:
					weapon = new CompactDisc(position: position, animationSet: updateContext.Definitions.weaponCompactDisc);
					break;
				default:
                    weapon = new Bat(position: position, animationSet: updateContext.Definitions.weaponBat);
                    break;
            }

            // Every created weapon ends in IdleState, since the position constructor sets no
            // state; for Snowball this is its second switch to Idle.
            weapon.SetState<IdleState>(updateContext);
            return weapon;
        }
	}
}
