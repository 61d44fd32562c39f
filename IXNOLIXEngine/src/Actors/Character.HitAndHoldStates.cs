/*
 * Runs a character's per-tick state logic for being knocked into walls, burned, electrocuted,
 * KO-punched, headbutted or blasted by nitrogen. It also covers both sides of grapples, ground
 * pounds, full nelsons and throws. Each state is a set of methods named State_Name_BeginState,
 * _Update, _EndState and sometimes _AnimationTriggers or _MoveCondition. BeginState picks an
 * animation and records start frames. Update checks currentAnimation.Done, OnGround and grabbedBy,
 * then chains to the next state through SetState, often ending in FaceUpState, FaceDownState or a
 * general state. Grabber and victim share HeldActor/grabbedBy and the victim's pendingHitDamage,
 * which the grabber sets and GrappleAttackTick consumes once per victim. The hitByContinuousEffect
 * list records which victims have already been damaged.
 */
using System;
using System.Collections.Generic;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using Pixel3D;
using IXNOLIX.Engine.Audio;
using fwd.rollback;

namespace IXNOLIX.Engine.Actors
{
	public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
	{
		private void State_WallHitFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Resets vertical velocity so the fall starts from rest, not from whatever speed the
			// wall hit left. didUserJump is the same flag State_Roadkill_Update reads to pick -102
			// instead of -40 as its gravity.
			SetAnimation(new TagSet(Symbols.WallHitBackFall), updateContext);
			velocityY.Reset();
			didUserJump = true;
		}

		private void State_WallHitLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(new TagSet(Symbols.WallHitBackLand), updateContext);
		}
		
		/// <summary>
		/// Shared by the face and back wall-hit states. Ragdoll hits are taken only while the hit
		/// animation runs. Once it is done, OnGround picks fall versus land and the CurrentState
		/// type picks the face or back variant.
		/// </summary>
		protected void State_WallHit_Update(UpdateContext updateContext)
		{
			if (!this.currentAnimation.Done)
			{
				this.TryHitAsRagDoll(updateContext);
			}
			
			if (this.currentAnimation.Done)
			{
				if (!this.OnGround)
				{
					if (this.CurrentState is WallHitFaceState)
					{
						this.SetState<WallHitFaceFallState>(updateContext);
					}
					else
					{
						this.SetState<WallHitFallState>(updateContext);
					}
				}
				else
				{
					if (this.CurrentState is WallHitFaceState)
					{
						this.SetState<WallHitFaceLandState>(updateContext);
					}
					else
					{
						this.SetState<WallHitLandState>(updateContext);
					}
				}
			}
		}

		private void State_WallHitFall_Update(UpdateContext updateContext)
		{
			// The landing SetState comes before MoveTryFallToGround, so the fall movement still
			// runs on the tick the character lands.
			this.TryHitAsRagDoll(updateContext);
			if (OnGround)
			{
				if (this.CurrentState is WallHitFaceFallState)
				{
					SetState<WallHitFaceLandState>(updateContext);
				}
				else
				{
					SetState<WallHitLandState>(updateContext);
				}
				
			}
			// Even if we're blocked, fall to the ground.
			MoveTryFallToGround(updateContext);
		}

		private void State_WallHitLand_Update(UpdateContext updateContext)
		{
			// Ragdoll hits are checked only on the first tick of the landing animation, not on
			// every tick of it.
			if (this.currentAnimation.tick == 0)
			{
				this.TryHitAsRagDoll(updateContext);
			}
			
			if (this.grabbedBy == null)
			{
				// Like wall hit fall, even if we're blocked we should still fall
				//  as about 1/3 of some stages are blocked.
				this.MoveTryFallToGround(updateContext);
			}

			// A held victim counts as landed, so being grabbed mid-landing still lets the
			// animation finish into a downed state. The face variant ends face up, the back
			// variant face down.
			if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)
			{
				if (CurrentState is WallHitFaceLandState)
				{
					this.SetState<FaceUpState>(updateContext);
				}
				else
				{
					this.SetState<FaceDownState>(updateContext);
				}
			}
		}

		private void State_WallHitLand_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Clears attack state and ends the ragdoll that the wall-hit states used for
			// TryHitAsRagDoll.
			this.ResetAttackState();
			this.EndRagDoll();
		}

		public void FireDamaged(UpdateContext updateContext, Actor attacker)
		{
			// Track knockdowns for the attacker
			if (attacker is Character attackerCharacter)
			{
				// Knockdowns are credited only when the attacker is a Character; any other Actor
				// still burns this character but is not tracked.
				attackerCharacter.TrackKnockDowns(updateContext);
			}
			this.SetState<FireDamageState>(updateContext);
		}

		private void State_FireDamage_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The burn animation comes from the shared effects definitions, not from this
			// character's own animation set.
			Animation animation = updateContext.Definitions.effects[new TagSet(Symbols.FireDamage)];
			ResetAnimation(animation, updateContext);
		}

		private void State_FireDamage_Update(UpdateContext updateContext)
		{
			if (!this.currentAnimation.Done)
			{
				// TryHitAsRagDoll gets the FireDamage tag while the animation runs. After it
				// finishes, the falling state takes over.
				this.TryHitAsRagDoll(updateContext, new TagSet(Symbols.FireDamage));
			}

			if (this.currentAnimation.Done)
			{
				SetState<FireDamageFallingState>(updateContext);
			}
		}

		private void State_FireDamageFalling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			Animation animation = updateContext.Definitions.effects[new TagSet(Symbols.FireDamageFalling)];
			ResetAnimation(animation, updateContext);
		}

		private void State_FireDamageFalling_Update(UpdateContext updateContext)
		{
			// Keeps taking FireDamage-tagged ragdoll hits while airborne. On landing it moves to
			// BounceState, and the fall move still runs this tick.
			TryHitAsRagDoll(updateContext, new TagSet(Symbols.FireDamage));
			if (OnGround)
			{
				SetState<BounceState>(updateContext);
			}
			MoveTryFallToGround(updateContext);
		}

		public void Electrocuted(UpdateContext updateContext, Actor attacker)
		{
			// Track knockdowns for the attacker
			if (attacker is Character attackerCharacter)
			{
				// Same crediting rule as FireDamaged: only Character attackers have knockdowns
				// tracked.
				attackerCharacter.TrackKnockDowns(updateContext);
			}
			this.SetState<ElectrocuteState>(updateContext);
		}

		private void State_Electrocute_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Start frame for the 60-frame timer checked in State_Electrocute_Update.
			electrocuteStarted = updateContext.GameState.frameCounter;
			Animation animation = updateContext.Definitions.effects[new TagSet(Symbols.Electrocute)];
			ResetAnimation(animation, updateContext);
			
			// start shaking the controller
			if (this.controller is PlayerController playerController)
			{
				// Math.Max only raises the rumble: a current value of 40 becomes 70, while 120
				// stays 120.
				playerController.highRumble = Math.Max(playerController.highRumble, (byte)70);
			}
		}

		private void State_Electrocute_Update(UpdateContext updateContext)
		{
			if (!this.currentAnimation.Done)
			{
				this.TryHitAsRagDoll(updateContext, new TagSet(Symbols.Electrocute));
			}

			// The knockdown depends on elapsed frames, not on the animation. If the animation ends
			// first, the character stays electrocuted, without ragdoll hits, until 60 frames pass.
			// The knockdown is credited to lastHitBy.
			if (updateContext.TimeElapsed(electrocuteStarted, 60))
			{
				this.KnockDown(updateContext, this.lastHitBy);
			}
		}

		private void State_KoPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.KoPunch), updateContext);
		}

		private void State_KoPunch_Update(UpdateContext updateContext)
		{
			// Gravity runs before the Done check, so OnGround below reflects this tick's movement.
			this.MoveTryFallToGround(updateContext);
			
			if (this.currentAnimation.Done)
			{
				if (!this.OnGround)
				{
					this.SetState<KoPunchFallState>(updateContext);
				}
				else
				{
					this.SetState<KoPunchLandState>(updateContext);
				}
			}
		}
		
		private void State_KoPunchFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.KoPunchFall), updateContext);
		}
		
		private void State_KoPunchFall_Update(UpdateContext updateContext)
		{
			// Same ordering as the wall-hit fall: switch to the landing state first, then still
			// apply this tick's fall.
			if (this.OnGround)
			{
				this.SetState<KoPunchLandState>(updateContext);
			}
			
			MoveTryFallToGround(updateContext);
		}

		private void State_KoPunchLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.KoPunchLand), updateContext);
		}

		private void State_KoPunchLand_Update(UpdateContext updateContext)
		{
			// A held victim is not moved by gravity; its position stays under the grabber's
			// control.
			if (this.grabbedBy == null)
			{
				// Like wall hit fall, even if we're blocked we should still fall
				//  as about 1/3 of some stages are blocked.
				this.MoveTryFallToGround(updateContext);
			}

			// check if we're on the ground or being grabbed, set our state to the appropriate getup state
			if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)
			{
				// Facing is turned around before entering FaceUpState, so the downed pose faces
				// the other way from the punch animation.
				this.facingLeft = !this.facingLeft;
				this.SetState<FaceUpState>(updateContext);
			}
		}

		private void State_Headbutted_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			Pixel3D.TagSet animationSymbols = new Pixel3D.TagSet(Symbols.Headbutted);
			this.ResetAnimation(animationSymbols, updateContext);
		}

		protected void State_Headbutted_Update(UpdateContext updateContext)
		{
			// Same landing rule as the KO-punch landing, but it ends face up without changing
			// facing.
			if (this.grabbedBy == null)
			{
				// Like wall hit fall, even if we're blocked we should still fall
				//  as about 1/3 of some stages are blocked.
				this.MoveTryFallToGround(updateContext);
			}

			// check if we're on the ground or being grabbed, set our state to face up
			if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)
			{
				this.SetState<FaceUpState>(updateContext);
			}
		}
		
		protected void State_Headbutted_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Ending a headbutt runs the same cleanup as ending a knockdown landing.
			State_KnockDownLand_EndState(updateContext, nextState);
		}
		
		private void State_FaceSmashed_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			Pixel3D.TagSet animationSymbols = new Pixel3D.TagSet(Symbols.FaceSmashed);
			this.ResetAnimation(animationSymbols, updateContext);
		}

		private void State_FaceSmashed_Update(UpdateContext updateContext)
		{
			// Mirrors the headbutt landing, but ends face down.
			if (this.grabbedBy == null)
			{
				// Like wall hit fall, even if we're blocked we should still fall
				//  as about 1/3 of some stages are blocked.
				this.MoveTryFallToGround(updateContext);
			}

			// check if we're on the ground or being grabbed, set our state to face down
			if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)
			{
				this.SetState<FaceDownState>(updateContext);
			}
		}

		private void State_Uppercutted_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			Pixel3D.TagSet animationSymbols = new Pixel3D.TagSet(Symbols.Uppercutted);
			this.ResetAnimation(animationSymbols, updateContext);
		}

		protected void State_Uppercutted_Update(UpdateContext updateContext)
		{
			// Uppercut and below-the-belt hits both apply gravity every tick and hand off to
			// SetGeneralStateAfterDamage only when the animation ends.
			this.MoveTryFallToGround(updateContext);

			if (this.currentAnimation.Done)
			{
				this.SetGeneralStateAfterDamage(updateContext);
			}
		}

		private void State_BelowTheBelt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			Pixel3D.TagSet animationSymbols = new Pixel3D.TagSet(Symbols.BelowTheBelt);
			this.ResetAnimation(animationSymbols, updateContext);
		}
		
		protected void State_BelowTheBelt_Update(UpdateContext updateContext)
		{
			this.MoveTryFallToGround(updateContext);

			if (this.currentAnimation.Done)
			{
				this.SetGeneralStateAfterDamage(updateContext);
			}
		}

		private void State_NitrogenVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// This start frame is also the base for the bounce state's 300-frame timeout. That
			// timeout therefore counts from the blast, not from the start of the bounce.
			nitrogenStartedAt = updateContext.GameState.frameCounter;
			// facing is flipped because we ran into the victim
			facingLeft = !facingLeft;
			// The animation comes from the nitrogenVictim definitions, not from the character's
			// own set.
			Animation animation = updateContext.Definitions.nitrogenVictim[new TagSet(Symbols.ExplodeNitrogenVictim)];
			ResetAnimation(animation, updateContext);
		}

		private void State_NitrogenVictim_Update(UpdateContext updateContext)
		{
			bool wasOnGround = OnGround;
			
			// wasOnGround is captured before moving, so landing triggers the bounce only on a tick
			// that began airborne. If the animation is already done, the || short-circuits and no
			// fall move runs that tick.
			if (this.currentAnimation.Done || (MoveTryFallToGround(updateContext) && !wasOnGround))
			{
				this.SetState<NitrogenVictimBounceState>(updateContext);
			}
		}

		private void State_NitrogenVictimBounce_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Tap count starts at zero for each bounce so earlier presses don't count toward
			// escaping.
			moveTaps = 0;
			Animation animation = updateContext.Definitions.nitrogenVictim[new TagSet(Symbols.ExplodeNitrogenVictimBounce)];
			ResetAnimation(animation, updateContext);
		}

		private void State_NitrogenVictimBounce_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);
			// Each tick with any new press adds one tap. With an escape count of 5, five pressing
			// ticks escape the bounce early.
			if (updateContext.input.AnythingWentDown())
			{
				moveTaps++;
			}
			if (moveTaps >= GetEscapeTaps(updateContext))
			{
				// Only a tap escape is recorded with TrackEscapes; the timeout path below leaves
				// without it.
				TrackEscapes(updateContext);
				SetState<NitrogenBreakerState>(updateContext);
				moveTaps = 0;
			}
			// Alternatively, just break out after a short time expires.
			else if (updateContext.TimeElapsed(nitrogenStartedAt, 300))
			{
				// moveTaps is cleared after SetState on both exits.
				SetState<NitrogenBreakerState>(updateContext);
				moveTaps = 0;
			}
		}

		/// <summary>
		/// Turns around, spawns a NitrogenBreaker at zero offset, then halves energy with a floor
		/// of 1. For example, 9 becomes 4, 1 becomes 1 instead of 0, and 0 becomes 1. It then goes
		/// straight to the general state from inside BeginState.
		/// </summary>
		private void State_NitrogenBreaker_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// flip the facing, we're under the character
			facingLeft = !facingLeft;
			TrySpawnNitrogenBreaker(updateContext);
			// lose some energy after escaping a nitrogen blast.
			energy = (Int16)Math.Max(1, energy / 2);
			GoToGeneralState(updateContext);
		}

		private void TrySpawnNitrogenBreaker(UpdateContext updateContext)
		{
			updateContext.Spawn(NitrogenBreaker.Create(updateContext, this, 0, 0, facingLeft));
		}
		
		private void State_Roadkill_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			Pixel3D.TagSet animationSymbols = new Pixel3D.TagSet(Symbols.Rolling);
			// Plays the rope bounce sound once, when rolling starts.
			updateContext.PlayCueWorld(CueName.RopeBounceSound, this);
			this.ResetAnimation(animationSymbols, updateContext);
		}

		protected void State_Roadkill_Update(UpdateContext updateContext)
		{
			// Vertical motion is handled here directly instead of through MoveTryFallToGround.
			// Gravity is -40 normally and -102 when didUserJump is set.
			const int groundGravity = -40;
			if (this.position.Y > 0)
			{
				// Vertical velocity is integrated only while above ground; at Y of 0 or below it
				// is left alone.
				this.position.Y = this.velocityY.Update(this.position.Y, (this.didUserJump ? (-100 - 2) : groundGravity));
			}

			// Are we on the ground?
			if (this.position.Y <= 0)
			{
				// Landing clamps Y to exactly 0, zeroes velocity, clears the jump flag and sets
				// OnGround. This method never sets OnGround back to false.
				this.position.Y = 0;

				this.velocityY.Reset();

				// reset jump status
				this.didUserJump = false;

				// set is on ground
				this.OnGround = true;
			}
		}
		
		public void ExecuteGrapple<T>(UpdateContext updateContext, Pixel3D.TagSet tagSet) where T : StateProvider.State, new()
		{
			// Set our own animation
			this.ResetAnimation(tagSet, updateContext);

			// If the held actor is not a Character, only the grabber's animation changes and no
			// victim state is set.
			Character heldCharacter = this.HeldActor as Character;
			if (heldCharacter != null)
			{
				// Damage is stored on the victim before its state changes, so the victim's new
				// state can apply it later.
				heldCharacter.pendingHitDamage = GetDamage(updateContext);
				heldCharacter.SetState<T>(updateContext, true);
			}
		}

		// Here we do the process of handling basic grapple attacks, such as hiptoss, piledriver and backbreaker
		protected void State_GrappleAttack_BeginState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// The animation symbol is read from CurrentState, so this must run when CurrentState
			// is already a GrappleAttackState. Otherwise the cast throws.
			this.ResetAnimation(new TagSet(((GrappleAttackState)this.CurrentState).Symbol), updateContext);
			if (HeldActor is Character heldCharacter) heldCharacter.pendingHitDamage = GetDamage(updateContext);
		}

		protected void State_GrappleAttack_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			this.AttackTriggers(triggers, updateContext);
			// ThrowRelease ends the hold. With no Character held, the grabber simply leaves the
			// attack.
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Character victim = HeldActor as Character;
				if (victim == null)
				{
					ReplaceWithGeneralStateOrJump(updateContext);
				}
				else
				{
					// PROTOTYPE - perform one last grapple attack tick before releasing - it's a "release" after all...
					if (triggers.Contains(Symbols.Attack))
					{
						// When the release frame is also an Attack frame, one tick runs first so
						// that frame's damage is not lost.
						GrappleAttackTick(updateContext, (GrappleAttackState)CurrentState, victim);
					}
					
					// HeldActor is read again because the extra tick may already have released the
					// victim, for example when it was done and ReleaseWhenDone was set.
					victim = HeldActor as Character;
					if (victim != null)
					{
						this.ReleaseHoldOn(updateContext, victim);
					}
				}
			}
		}

		protected void State_GrappleAttack_Update(UpdateContext updateContext)
		{
			var state = (GrappleAttackState)this.CurrentState;
			Character heldCharacter = this.HeldActor as Character;
			// Runs every tick, even when nothing is held; GrappleAttackTick handles a null victim.
			GrappleAttackTick(updateContext, state, heldCharacter);
		}

		protected void GrappleAttackTick(UpdateContext updateContext, GrappleAttackState state, Character victim)
		{
			// Grapples marked InterruptedByRelease end as soon as no Character is held.
			if (state.InterruptedByRelease && victim == null)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
			else
			{
				// The current frame's triggers can be null, so every check below guards against
				// null.
				var triggers = currentAnimation.CurrentFrame.triggers;
				
				if (this.OnGround && triggers != null && triggers.Contains(Symbols.Shake))
				{
					updateContext.GroundThumpScreenShake();
				}
				if (triggers != null && triggers.Contains(Symbols.Attack))
				{
					if (victim != null)
					{
						// Only allow damage on attack frames if it's a continuous
						//  effect (that is, by controlling the position of victim
						//  instead of strictly tying to our animation) and if we've
						//  never hit victim during this pass.
						var continuousDamageCheck = state.ForceDamageOnAttackFrame ||                           
													victim.CurrentState is GrappledState ||
						                            victim.CurrentState is GrabbedState;
						// A victim outside GrappledState or GrabbedState takes no damage and no
						// combat effect unless the state sets ForceDamageOnAttackFrame.
						if (continuousDamageCheck)
						{
							// Membership in hitByContinuousEffect limits damage to once per victim
							// until a ClearEffectNoImpact frame empties the list. For example,
							// three Attack frames before a clear deal damage only once.
							if (!hitByContinuousEffect.Contains(victim))
							{
								// The hit is treated as coming from the front.
								victim.pendingHitBehind = false;
								// Add pointer of our victim to our continuous effect list
								//  and apply damage immediately.
								hitByContinuousEffect.Add(victim);
								// Apply damage then clear pending damage so it does not accumulate later
								victim.TakeDamage(updateContext, victim.pendingHitDamage, this, state.InterruptedByVictimDefeat);
								victim.pendingHitDamage = 0;
								// Each damaging hit, not each Attack frame, adds to the combo
								// counter.
								IncrementComboCounter(updateContext);
								// In grapples that end on victim defeat, a victim left with no
								// health in a FlipX grapple is turned around.
								if (state.InterruptedByVictimDefeat)
								{
									if (victim.CurrentState is GrappledState grappled)
									{
										if (victim.HasNoHealth && grappled.FlipX)
										{
											victim.facingLeft = !victim.facingLeft;
										}
									}
								}

								// The current animation's cue plays only with the damaging hit,
								// and only when the cue name is not blank.
								if (!string.IsNullOrWhiteSpace(currentAnimation.animation.cue))
								{
									updateContext.PlayCueWorld(currentAnimation.animation.cue, this);
								}
							}

							// BlownBackBehind turns the victim around on every Attack frame that
							// passes the check, including frames that deal no damage.
							if (triggers.Contains(Symbols.BlownBackBehind))
							{
								victim.facingLeft = !victim.facingLeft;
							}

							// Always apply visual effects on this attack frame, even if we
							//  don't directly apply damage.
							victim.ApplyCombatEffect(this, updateContext, triggers);
						}
					}
					if (this.OnGround && triggers.Contains(Symbols.Shake))
					{
						updateContext.GroundThumpScreenShake();
					}
				}
				// Clearing the list lets the next Attack frame damage the same victim again.
				if (triggers != null && triggers.Contains(Symbols.ClearEffectNoImpact))
				{
					// End any continuous effects.
					hitByContinuousEffect.Clear();
				}
				// Gravity is applied only for grapple states that request it.
				if (state.ApplyGravity)
				{
					MoveTryFallToGround(updateContext);
				}
				if (currentAnimation.Done)
				{
					// On completion, ReleaseWhenDone drops the victim and leaves. Split moves do
					// nothing here. Every other grapple falls back to a passive grab if a victim
					// is still held, or to the general state if not.
					if (state.ReleaseWhenDone)
					{
						ReleaseHoldOn(updateContext, HeldActor);
						ReplaceWithGeneralStateOrJump(updateContext);
					}
					else if (!(state is IAmASplitMove))
					{
						if (victim != null)
						{
							// The victim is set to PassiveGrabbedState before the grabber moves to
							// PassiveGrabCharacterState, so both sides change on the same tick.
							victim.SetState<PassiveGrabbedState>(updateContext);
							SetState<PassiveGrabCharacterState>(updateContext);
						}
						else
						{
							ReplaceWithGeneralStateOrJump(updateContext);
						}
					}
				}
			}
		}
		
		protected void State_GrappleAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			this.ResetAttackState();
		}
		
		protected void State_Grappled_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var state = (GrappledState)CurrentState;
			if (state.ActiveRagDoll)
			{
				this.StartRagDoll();
			}
			// The ragdoll starts before the animation is set, and only for states with
			// ActiveRagDoll.
			this.ResetAnimation(new TagSet(state.Symbol), updateContext);
			// For FlipX grapples, the victim copies the grabber's facing at the start;
			// AboutToBeReleased adjusts it again on exit.
			if (state.FlipX && this.grabbedBy != null)
			{
				this.facingLeft = grabbedBy.facingLeft;
			}
		}

		protected void State_Grappled_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// An Attack trigger starts the ragdoll even for grapple states without ActiveRagDoll.
			if (triggers.Contains(Symbols.Attack))
			{
				this.StartRagDoll();
			}
		}

		protected void State_Grappled_Update(UpdateContext updateContext)
		{
			var state = (GrappledState)this.CurrentState;
			// States ending downed check for completion first and return early, so no ragdoll hit,
			// gravity or tap counting runs on that tick.
			if (state.EndInDownedState && this.currentAnimation.Done)
			{
				if (this.OnGround || this.grabbedBy != null)
				{
					// Facing flips here only when both FlipAfterDowned and ReverseAfterCompleting
					// are set.
					if (state.FlipAfterDowned && state.ReverseAfterCompleting)
					{
						this.facingLeft = !this.facingLeft;
					}

					if (state.ResetDownedTimer)
					{
						// Uses the same -1 value that the shoulder-throw and trash-throw landings
						// assign before FaceUpState.
						this.downedStartedAt = -1;
					}
					
					if (state is IAmFaceDown)
					{
						this.SetState<FaceDownState>(updateContext);
					}
					else if (state is IAmFaceUp)
					{
						this.SetState<FaceUpState>(updateContext);
					}
					else // generic defaults to FaceDown
					{
						this.SetState<FaceDownState>(updateContext);	
					}
					return;
				}
			}
			// A new hit can move the victim into another state, so the early return below keeps
			// the rest of this grappled logic from running in the wrong state.
			this.TryHitAsRagDoll(updateContext); // Allow ourselves to be knocked back by additional hits.
			// Don't do anything if TryHitAsRagDoll caused us to leave this state
			if (!(this.CurrentState is GrappledState))
			{
				return;
			}

			// With InterruptedByGravity, a false result from MoveTryFallToGround drops the victim
			// into PassiveFallingState and makes any grabber let go.
			if (state.InterruptedByGravity)
			{
				if (state.ApplyGravity && !MoveTryFallToGround(updateContext))
				{
					SetState<PassiveFallingState>(updateContext);
					grabbedBy?.ReleaseHoldOn(updateContext, this);
				}
			}
			else if (grabbedBy == null && state.ApplyGravity)
			{
				// If our attacker died and we're falling we should still fall to the ground
				//  so our other code can deal with that.
				this.MoveTryFallToGround(updateContext);
			}

			// Presses are counted while grappled, whatever the state does with them.
			if (updateContext.input.AnythingWentDown())
			{
				moveTaps++;
			}

			
			if (currentAnimation.Done)
			{
				// A held victim with ReverseAfterCompleting turns around each tick that the
				// animation reports Done.
				if (grabbedBy != null && state.ReverseAfterCompleting)
				{
					facingLeft = !facingLeft;
				}

				if (grabbedBy == null)
				{
					// A released victim leaves on completion unless DeferSetState leaves the exit
					// to another handler.
					if (!state.DeferSetState)
					{
						ReplaceWithGeneralStateOrJump(updateContext);
					}
				}
				else
				{
					// Can't just use the timer [frame counter] to pop out 
					// of the state, because some moves [thirdMove] piggyback off of this
					// state and use an Attack trigger - so once the frame counter reaches 
					// the specified number, no damage is applied via attackframes...
					currentAnimation.SetCurrentFrame(currentAnimation.animation.FrameCount - 1);
					// If a deferred attachment is queued for this character, its position is
					// snapped to the owner's outgoing attachment.
					if (updateContext.deferredAttachments.TryGetValue(this, out var deferredAttachment))
					{
						this.SetAttachedPosition(deferredAttachment.owner, deferredAttachment.outgoingAttachment);
					}
				}
			}
		}
		
		private void State_Grappled_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Facing is adjusted only when a grabber still exists at exit.
			if (this.grabbedBy == null)
			{
				return;
			}
			
			this.AboutToBeReleased();
		}

		private void AboutToBeReleased()
		{
			// Does nothing unless CurrentState is a GrappledState. Callers must ensure grabbedBy
			// is non-null, because it is read without a check.
			if (!(CurrentState is GrappledState state))
			{
				return;
			}
			
			// For FlipX grapples without ReverseAfterCompleting, facing is set to the opposite of
			// the grabber's facing.
			if (state.FlipX && !state.ReverseAfterCompleting)
			{
				// Reverse ourselves to look like our grabber
				this.facingLeft = !grabbedBy.facingLeft;
			}
		}

		protected static void MoveTableAddGroundPound<T, TGroundPound>(MoveTableBuilder<T> moves) 
			where T : StateProvider where TGroundPound : GroundPoundState, new()
		{
			// Registers the ground pound itself, on Punch, for grounded characters, hinted to need
			// a downed target.
			moves.Add<TGroundPound>(MoveFlags.Grounded | MoveFlags.HintRequireDownedCharacter | MoveFlags.AiSkip,
				PlayerButton.Punch, 255,
				null,
				null,
				null);
			// A second, stateless action on Punch sets groundPoundPunchCued while in
			// GroundPoundState; State_GroundPound_Update reads the flag to replay the punch on the
			// last frame.
			moves.AddStatelessAction((self, updateContext) => { self.groundPoundPunchCued = true; },
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Weapon |
				    MoveFlags.Running | MoveFlags.GrappleFront | MoveFlags.GrappleBack |
				    MoveFlags.FullNelson | MoveFlags.AiRepeatAction | MoveFlags.AiSkip,
				0, PlayerButton.Punch.AsInput(), 255, typeof(GroundPoundState), null, null);
		}
		
		/// <summary>
		/// This overload registers no moves; characters using it get no ground pound.
		/// </summary>
		protected static void MoveTableAddGroundPound<T>(MoveTableBuilder<T> moves) where T : StateProvider
		{
		}
		
		protected void State_GroundPound_MoveFindVictims(State state, UpdateContext updateContext, List<Actor> moveVictimList)
		{
			// Look for an unsuspecting victim to execute this attack on!
			var character = this.FindGrabCharacter(
				updateContext,
				Symbols.GroundPound,
				Symbols.GroundPound,
				true,
				true,
				GrabRangeFlags.Default);
			// At most one victim is added; when no grab target is found, the list is left
			// unchanged.
			if (character != null)
			{
				moveVictimList.Add(character);
			}
		}
		
		protected void State_GroundPound_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.Attack))
			{
				// Only apply damage on the Attack trigger animation. 
				if (!(this.HeldActor is Character c))
				{
					// An Attack frame with no held Character ends the ground pound.
					this.GoToGeneralState(updateContext);
				}
				else
				{
					short damage = GetDamage(updateContext);

					// Damage comes from GetDamage on the Attack trigger only, so each punch deals
					// damage once.
					c.TryTakeDamage(updateContext, false, false, damage, 0, this, null);

					// Play the animation's cue
					var cue = updateContext.Definitions.GetCue(this.currentAnimation.animation.cue, this);
					if (cue != null)
					{
						updateContext.PlayCueWorld(cue, this);
					}
					
					// A mounted victim plays the matching hit reaction. Any other victim state
					// ends the attacker's ground pound instead.
					if (c.CurrentState is MountedFaceUpState)
					{
						c.SetState<HitFaceUpState>(updateContext);
					}
					else if (c.CurrentState is MountedFaceDownState)
					{
						c.SetState<HitFaceDownState>(updateContext);
					}
					else
					{
						GoToGeneralState(updateContext);
					}
				}


			}
			
		}

		protected void State_GroundPound_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Reads the first entry without a check, so State_GroundPound_MoveFindVictims must
			// have added a victim before this state begins.
			var victim = updateContext.moveVictimList[0];
			
			AcquireHoldOn(updateContext, victim);

			// A victim that is neither face up nor face down is not mounted, and the attacker goes
			// to its general state. The rest of this setup still runs afterwards.
			if (victim.CurrentState is IAmFaceUp)
			{
				victim.SetState<MountedFaceUpState>(updateContext);
			}
			else if (victim.CurrentState is IAmFaceDown)
			{
				victim.SetState<MountedFaceDownState>(updateContext);
			}
			else
			{
				GoToGeneralState(updateContext);
			}

			updateContext.PlayCueWorld(CueName.YelpSound, this);

			Pixel3D.TagSet symbols = new TagSet(Symbols.GroundPound);
			// The GroundPound tag is extended with the character's context before the animation
			// lookup, so context-specific variants are chosen.
			symbols = AddContextTo(symbols);

			Animation animation = animationSet[symbols];
			// Set without restarting so the cue for the current tick can be read and played once
			// here.
			this.currentAnimation.SetWithoutRestart(animation);
			
			var cueName = updateContext.Definitions.GetCue(this.currentAnimation.CueThisTick(), this);
			if (cueName != null)
			{
				updateContext.PlayCueWorld(cueName, this);
			}
			
			// A punch cued before the mount started is discarded.
			groundPoundPunchCued = false;
			
			
			// Skip to the last frame of the Ground Pound animation
			this.currentAnimation.frame = this.currentAnimation.animation.FrameCount - 1;
		}
		
		protected void State_GroundPound_Update(UpdateContext updateContext)
		{
			var heldCharacter = this.HeldActor as Character;
			
			// Each tick, the held victim is repositioned or released.
			if (heldCharacter != null) { 
				// Only player-controlled attackers keep the mount; any other controller releases
				// the victim on the first update.
				if (updateContext.input.WentDown(PlayerButton.Jump) || !(controller is PlayerController))
				{
					heldCharacter.SetState<MountEscapeState>(updateContext);
					ReplaceWithGeneralStateOrJump(updateContext);
				}
				else
				{
					// Attachment data always comes from frame 0 of both animations, so the
					// victim's placement does not follow later frames.
					OutgoingAttachment outgoingAttachment = currentAnimation.animation.Frames[0].outgoingAttachments[Symbols.GroundPound];
					if (outgoingAttachment != null)
					{
						if (outgoingAttachment.facing == OutgoingAttachment.Facing.OppositeSelf)
						{
							heldCharacter.facingLeft = !facingLeft;
						}
						else if (outgoingAttachment.facing == OutgoingAttachment.Facing.Self)
						{
							heldCharacter.facingLeft = facingLeft;
						}

						TagSet symbol = outgoingAttachment.targetAttachmentContext;
						Position a = heldCharacter.currentAnimation.animation.Frames[0].incomingAttachments[symbol];
						Position b = outgoingAttachment.position;
						// The victim goes where its incoming point lines up with this character's
						// outgoing point. With outgoing 10 and incoming 2 on an axis, the victim
						// lands 8 units from this.position on that axis.
						heldCharacter.position = this.position + (b - a);
					}
				}
			}
			

			// Punch again if a punch was cued...
			if (this.currentAnimation.OnLastFrame && groundPoundPunchCued)
			{
				// Restarting on the last frame only when a punch is cued makes each Punch press
				// replay one ground pound.
				ResetAnimation(new TagSet(Symbols.GroundPound), updateContext);
				groundPoundPunchCued = false;
			}
			
		}

		protected void State_GroundPound_EndState(UpdateContext updateContext,
			StateProvider.State nextState)
		{
			if (this.HeldActor is Character heldCharacter)
			{
				// Leaving for any reason frees a still-held victim into MountEscapeState before
				// the hold is released.
				heldCharacter.SetState<MountEscapeState>(updateContext);
				this.ReleaseHoldOn(updateContext, heldCharacter);
			}
		}
		
		private bool State_FullNelson_MoveCondition(State state,
			UpdateContext updateContext,
			bool moveSelection)
		{
			var heldCharacter = this.HeldActor as Character;
			// The full nelson is offered only when a Character is held and is not already in a
			// grapple.
			return heldCharacter != null && !(heldCharacter.CurrentState is GrappledState);
		}

		private void State_FullNelson_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var heldCharacter = this.HeldActor as Character;
			if (heldCharacter != null)
			{
				heldCharacter.SetState<FullNelsonGrabbedState>(updateContext);
			}

			// Start frame for the grab-duration timeout in State_FullNelson_Update.
			fullNelsonStarted = updateContext.GameState.frameCounter;

			this.SetAnimation(new TagSet(Symbols.FullNelson), updateContext);
		}

		protected void State_FullNelson_Update(UpdateContext updateContext)
		{
			var heldCharacter = this.HeldActor as Character;

			// Losing the held character ends the full nelson at once.
			if (heldCharacter == null)
			{
				// If the other guy died - we're done here
				this.GoToGeneralState(updateContext);
				return;
			}

			// The attachment point follows the victim's state, so a hurt victim is placed at the
			// FullNelsonHurt point.
			var attachmentName = heldCharacter.CurrentState is FullNelsonHurtState
				? Symbols.FullNelsonHurt
				: Symbols.FullNelsonGrabbed;
			
			var outgoingAttachment = currentAnimation.CurrentFrame.outgoingAttachments[attachmentName];

			heldCharacter.SetAttachedPosition(this, outgoingAttachment);

			// The hold ends when GetGrabDuration frames have passed or Block is pressed. It is
			// released before both characters go to their general states.
			if (updateContext.TimeElapsed(fullNelsonStarted, GetGrabDuration(updateContext, this)) || updateContext.input.WentDown(PlayerButton.Block))
			{
				this.ReleaseHoldOn(updateContext, heldCharacter);
				this.ReplaceWithGeneralStateOrJump(updateContext);
				heldCharacter.ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		private void State_FullNelson_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Turning into a shoulder lift (or staying in the full nelson) leaves the hold unchanged...
			if (nextState is ShoulderLiftState or FullNelsonState)
			{
				return;
			}
			
			// Then they fell out of Full Nelson into a generic victim state...
			var heldCharacter = this.HeldActor as Character;
			// Any exit other than a shoulder lift or re-entry releases the victim and sends it to
			// its general state.
			if (heldCharacter != null)
			{
				this.ReleaseHoldOn(updateContext, heldCharacter);
				heldCharacter.ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		// Actually throw the person!
		protected void State_ShoulderLift_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The victim enters ShoulderLiftVictimState with this move's damage stored in
			// pendingHitDamage.
			this.ExecuteGrapple<ShoulderLiftVictimState>(updateContext, new TagSet(Symbols.ShoulderLift));
		}

		protected void State_ShoulderLift_Update(UpdateContext updateContext)
		{
			// We should be done at the end of our animation
			if (this.currentAnimation.Done)
			{
				// The grabber's part of the lift ends with its animation, whatever state the
				// victim is in.
				this.ReplaceWithGeneralStateOrJump(updateContext);
			}
		}
		
		private void State_FullNelsonGrabbed_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.FullNelsonGrabbed), updateContext);
		}
		
		/// <summary>
		/// Empty: while grabbed, the victim's position is set from the grabber's
		/// State_FullNelson_Update.
		/// </summary>
		private void State_FullNelsonGrabbed_Update(UpdateContext updateContext)
		{
		}
		
		private void State_FullNelsonHurt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// ResetAnimation restarts the hurt reaction on every hit, even if the previous one was
			// still playing.
			ResetAnimation(new TagSet(Symbols.FullNelsonHurt), updateContext);
			// A hit that empties health knocks us down and frees the grabber. The hold is released
			// before the grabber is moved to its general state.
			if (this.HasNoHealth)
			{
				this.KnockDown(updateContext, lastHitBy);
				// Release the hold if damaged enough to fall down
				if (grabbedBy != null)
				{
					// The grabber is kept in a local so the same grabber is moved to its general
					// state after releasing, whatever ReleaseHoldOn does to grabbedBy.
					var grabber = grabbedBy;
					grabber.ReleaseHoldOn(updateContext, this);
					grabber.ReplaceWithGeneralStateOrJump(updateContext);
				}
			}
		}

		private void State_FullNelsonHurt_Update(UpdateContext updateContext)
		{
			// Resume full nelson proper
			if (this.currentAnimation.Done)
			{
				// After the hurt animation, the victim goes back to the normal grabbed pose while
				// still held.
				this.SetState<FullNelsonGrabbedState>(updateContext);
			}
		}

		private void State_ShoulderLiftVictim_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
				// The lift victim stays on its attacker in TiredOnSomeoneState once the lift
				// animation ends.
				this.SetState<TiredOnSomeoneState>(updateContext);
			}
		}

		protected void State_ShoulderThrowVictim_Update(UpdateContext updateContext)
		{
			// The shared grappled logic runs only while the throw animation plays. Completion
			// always moves on to the fall, bypassing State_Grappled_Update's own end handling.
			if (this.currentAnimation.Done)
			{
				this.SetState<ShoulderThrowVictimFallState>(updateContext);
			}
			else
			{
				State_Grappled_Update(updateContext);
			}
		}

		protected void State_ShoulderThrowVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Facing flips as the thrown victim starts to fall.
			facingLeft = !facingLeft;
			SetAnimation(new TagSet(Symbols.ShoulderThrowVictimFall), updateContext);
		}

		protected void State_ShoulderThrowVictimFall_Update(UpdateContext updateContext)
		{
			// Here the fall move runs before the OnGround check, so the landing is seen on the
			// same tick it happens.
			TryHitAsRagDoll(updateContext);
			MoveTryFallToGround(updateContext);
			if (OnGround)
			{
				this.SetState<ShoulderThrowVictimLandState>(updateContext);
			}
		}

		protected void State_ShoulderThrowVictimLand_BeginState(UpdateContext updateContext,
			StateProvider.State previousState)
		{
			// The ragdoll from the throw ends as soon as the landing begins.
			EndRagDoll();
			SetAnimation(new TagSet(Symbols.ShoulderThrowVictimLand), updateContext);
		}

		protected void State_ShoulderThrowVictimLand_Update(UpdateContext updateContext)
		{
			if (this.grabbedBy == null)
			{
				this.MoveTryFallToGround(updateContext);
			}

			// Same landing rule as the wall-hit landings: on the ground or held, with the
			// animation done.
			if ((OnGround || grabbedBy != null) && currentAnimation.Done)
			{
				facingLeft = !facingLeft;
				// Uses the same -1 downed-timer value that State_Grappled_Update sets for
				// ResetDownedTimer.
				downedStartedAt = -1;
				SetState<FaceUpState>(updateContext);
			}
		}

		// Trash Throw
		protected void State_TrashThrowVictim_Update(UpdateContext updateContext)
		{
			// The shared grappled update runs first and may already change state when the
			// animation ends; the SetState below still runs whenever the animation is done and so
			// takes precedence.
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done)
			{
				SetState<TrashThrowVictimFallState>(updateContext);
			}
		}
		
		protected void State_TrashThrowVictim_EndState(UpdateContext updateContext,
			StateProvider.State nextState)
		{
			
		}
		
		protected void State_TrashThrowVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// SetAnimation, not ResetAnimation, starts the fall animation.
			SetAnimation(new TagSet(Symbols.TrashThrowVictimFall), updateContext);
		}

		protected void State_TrashThrowVictimFall_Update(UpdateContext updateContext)
		{
			// Ragdoll hits are still taken during the fall, and gravity runs before the landing
			// check.
			TryHitAsRagDoll(updateContext);
			MoveTryFallToGround(updateContext);
			if (OnGround)
			{
				SetState<TrashThrowVictimLandState>(updateContext);
			}
		}

		protected void State_TrashThrowVictimLand_BeginState(UpdateContext updateContext,
			StateProvider.State previousState)
		{
			// As with the shoulder throw, the ragdoll ends when the landing starts.
			EndRagDoll();
			SetAnimation(new TagSet(Symbols.TrashThrowVictimLand), updateContext);
		}

		protected void State_TrashThrowVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround(updateContext);
			}

			if ((OnGround || grabbedBy != null) && currentAnimation.Done)
			{
				// The victim turns around, resets the downed timer and lies face up once landed or
				// held with the animation done.
				facingLeft = !facingLeft;
				downedStartedAt = -1;
				SetState<FaceUpState>(updateContext);
			}
		}
	}
}
