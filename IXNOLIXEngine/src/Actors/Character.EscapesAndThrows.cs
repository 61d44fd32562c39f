/*
 * Implements the per-state handlers of a Character's state machine: split fall and land attacks,
 * mount, downed, grapple and pummel escapes, block pushing, swinging, throwing, putting down and
 * picking up held actors, paired taunts, shop-response gestures and eating. Each move is a group
 * of State_X_BeginState, Update, EndState and sometimes MoveCondition, MoveFindVictims or
 * AnimationTriggers methods, matched by name to a state. Most Update handlers apply gravity
 * through MoveTryFallToGround and leave once currentAnimation.Done, usually through
 * ReplaceWithGeneralStateOrJump. Shared fields such as HeldActor, pendingJumpButton, tauntingWith
 * and hitByContinuousEffect carry data between these handlers. Every character throw goes through
 * ThrowCharacter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;

using IXNOLIX.Engine;
using IXNOLIX.Helpers;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors.Effects;

using Pixel3D;
using Pixel3D.Animations;


#region reusable engine code
namespace IXNOLIX.Engine.Actors
{
	public abstract partial class Character : MortalHost, IHaveAName, Weapons.ICanHoldThings
	{
		#region moves

		#region SplitFallAttack
		/// <summary>
		/// Each tick this first tries to hit with the current frame's triggers, then falls. On
		/// landing it enters the state registered under LandingSymbol, or the generic
		/// Ambulator.LandingState when no state is registered under that symbol.
		/// </summary>
		protected void State_SplitFallAttack_Update(UpdateContext updateContext)
		{
			var ourState = (Character.SplitFallAttackState)CurrentState;

			if (TryHitSomething(updateContext, CurrentFrame.triggers, ourState.AllowDownedHits, ourState.DownedHitsOnly))
			{
				if (CurrentState is IAmASpecialAttack) // have to check because the EndState might have changed CurrentState
					TrackSpecialsLanded(updateContext);
			}

			bool onGround;
			// When ApplyGravity is false the character is not moved vertically here. It only
			// leaves this state once something else has put it on the ground.
			if (ourState.ApplyGravity)
				onGround = MoveTryFallToGround(updateContext, ourState.Gravity);
			else
				onGround = OnGround;

			if (onGround)
			{
				var stateBySymbol = GetStateBySymbol(ourState.LandingSymbol);

				if (stateBySymbol == null)
					SetState<Ambulator.LandingState>(updateContext);
				else
					_DirectlySetState(stateBySymbol, updateContext);
			}
		}

		protected void State_SplitFallAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
		}
		#endregion
		#region SplitFall
		/// <summary>
		/// Plays the animation tagged with LandingSymbol, the same symbol that later selects the
		/// landing state. Resetting velocityY makes the fall start from no vertical speed.
		/// </summary>
		void State_SplitFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var ourState = (Character.SplitFallState)CurrentState;
			SetAnimation(new TagSet(ourState.LandingSymbol), updateContext);
			velocityY.Reset();

			didUserJump = true; // don't cause upwards movement by uses pressing jump as we fall
		}

		/// <summary>
		/// Same landing logic as SplitFallAttack, but without trying to hit anything.
		/// </summary>
		void State_SplitFall_Update(UpdateContext updateContext)
		{
			var ourState = (Character.SplitFallState)CurrentState;
			bool onGround;
			if (ourState.ApplyGravity)
				onGround = MoveTryFallToGround(updateContext, ourState.Gravity);
			else
				onGround = OnGround;

			if (onGround)
			{
				var stateBySymbol = GetStateBySymbol(ourState.LandingSymbol);

				if (stateBySymbol == null)
					SetState<Ambulator.LandingState>(updateContext);
				else
					_DirectlySetState(stateBySymbol, updateContext);
			}
		}
		#endregion
		#region SplitLandAttack
		/// <summary>
		/// LandingSetups runs after the landing animation is chosen, so its work happens on entry
		/// to the landing.
		/// </summary>
		protected void State_SplitLandAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var ourState = (Character.SplitLandAttackState)CurrentState;

			SetAnimation(new TagSet(ourState.Symbol), updateContext);
			LandingSetups(updateContext);
		}

		/// <summary>
		/// Hits are checked every tick, before the animation-done check. A hit on the last frame
		/// still counts.
		/// </summary>
		protected void State_SplitLandAttack_Update(UpdateContext updateContext)
		{
			var ourState = (Character.SplitLandAttackState)CurrentState;

			if (TryHitSomething(updateContext, CurrentFrame.triggers, ourState.AllowDownedHits, ourState.DownedHitsOnly))
			{
				if (CurrentState is IAmASpecialAttack) // have to check because the EndState might have changed CurrentState
					TrackSpecialsLanded(updateContext);
			}

			if (currentAnimation.Done)
			{
				// Facing is flipped before the next state is chosen. The following state therefore
				// starts already turned around.
				if (ourState.ReverseAfterCompleting)
					facingLeft = !facingLeft;

				// The current state's marker interfaces pick the follow-up. A state implementing
				// IAmFaceDown goes to FaceDownState and one implementing IAmFaceUp goes to
				// FaceUpState. Any other state falls back to the general state.
				if (CurrentState is IAmFaceDown)
					SetState<FaceDownState>(updateContext);
				else if(CurrentState is IAmFaceUp)
					SetState<FaceUpState>(updateContext);
				else // fall back on traditional behavior
					ReplaceWithGeneralStateOrJump(updateContext);
			}
			else
			{
				// Uses MoveTryFallToGround's default gravity, not ourState.Gravity as the split
				// fall handlers do.
				if (ourState.ApplyGravity)
					MoveTryFallToGround(updateContext);
			}
		}


		/// <summary>
		/// Cleanup is delegated to the generic attack EndState.
		/// </summary>
		protected void State_SplitLandAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			State_Attack_EndState(updateContext, nextState);
		}
		#endregion
		#region SplitLand
		void State_SplitLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var ourState = (Character.SplitLandState)CurrentState;
			SetAnimation(new TagSet(ourState.Symbol), updateContext);
			LandingSetups(updateContext);
		}

		void State_SplitLand_Update(UpdateContext updateContext)
		{
			var ourState = (Character.SplitLandState)CurrentState;

			if (currentAnimation.Done)
			{
				if (CurrentState is IAmFaceDown)
					SetState<FaceDownState>(updateContext);
				else if (CurrentState is IAmFaceUp)
					SetState<FaceUpState>(updateContext);
				else // fall back on traditional behavior
					ReplaceWithGeneralStateOrJump(updateContext);
			}
			else
			{
				// Gravity applies only while no one is grabbing this character (grabbedBy is
				// null).
				if (ourState.ApplyGravity && grabbedBy == null)
					MoveTryFallToGround(updateContext);
			}
		}
		#endregion

		#region MountEscape

		/// <summary>
		/// Starting an escape resets downedStartedAt to -1 and records the escape through
		/// TrackEscapes. The downed escape does the same.
		/// </summary>
		void State_MountEscape_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			downedStartedAt = -1;
			SetAnimation(new TagSet(Symbols.MountEscape), updateContext);
			TrackEscapes(updateContext);
		}

		/// <summary>
		/// Gravity runs every tick, but the state ends as soon as the animation is done, whether or
		/// not the character has landed.
		/// </summary>
		void State_MountEscape_Update(UpdateContext updateContext)
		{
			pendingJumpButton = false; // fighting the jump button made it really hard to escape

			MoveTryFallToGround(updateContext);

			if (currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}

		#endregion
		#region DownedEscape

		void State_DownedEscape_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			downedStartedAt = -1;
			SetAnimation(new TagSet(Symbols.DownedEscape), updateContext);
			TrackEscapes(updateContext);
		}

		/// <summary>
		/// Leaving requires both a landing and a finished animation. If the animation ends in the
		/// air, the state keeps falling until it lands and only then moves to
		/// DownedEscapeLandState.
		/// </summary>
		void State_DownedEscape_Update(UpdateContext updateContext)
		{
			pendingJumpButton = false; // fighting the jump button made it really hard to escape

			if (MoveTryFallToGround(updateContext))
			{
				if (currentAnimation.Done)
					SetState<DownedEscapeLandState>(updateContext);
			}
		}

		void State_DownedEscapeLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.DownedEscapeLand), updateContext);
		}

		void State_DownedEscapeLand_Update(UpdateContext updateContext)
		{
			pendingJumpButton = false; // fighting the jump button made it really hard to escape

			MoveTryFallToGround(updateContext);

			if (currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}
		#endregion

		#region GrappleEscape

		/// <summary>
		/// Unlike the mount and downed escapes, this does not call TrackEscapes or reset
		/// downedStartedAt.
		/// </summary>
		void State_GrappleEscape_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.GrappleEscape), updateContext);
		}

		void State_GrappleEscape_Update(UpdateContext updateContext)
		{
			pendingJumpButton = false; // fighting the jump button made it really hard to escape

			// Like the downed escape, the state is left only after landing with the animation
			// done.
			if (MoveTryFallToGround(updateContext))
			{
				if (currentAnimation.Done)
					ReplaceWithGeneralStateOrJump(updateContext);
			}
		}


		/// <summary>
		/// Clears moveTaps, so a later grapple starts its tap count from zero.
		/// </summary>
		void State_GrappleEscape_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			moveTaps = 0;
		}
		#endregion
		#region PummelEscape

		/// <summary>
		/// Returns true only when all of these hold: the current state is not IAmVulnerable, the
		/// character still has health, and the last damage came from a player whose last move is
		/// flagged IsLastMoveBoring.
		/// </summary>
		bool ShouldProtectFromLazyHits(UpdateContext updateContext)
		{
			// advanced players learn to string together very fast attacks that don't give you a chance to recover, and force you into escaping
			// this becomes very unrewarding for the victim, because he stopped getting hurt, but can't do anything about it
			// now we try to detect the usage of this technique and switch the escape automatically
			if (CurrentState is IAmVulnerable)
				return false;

			if (HasNoHealth)
				return false;
			
			if (lastDamageSource != null && lastDamageSource.IsPlayer && lastDamageSource.IsLastMoveBoring)
				return true;
			return false;
		}

		/// <summary>
		/// Does nothing without a recorded damage source. On the ground it enters
		/// PummelEscapeState. In the air PummelEscapeState is entered and then immediately replaced
		/// by BlockPushState. In both cases the attacker's combo counter is cancelled and any
		/// pending hit damage is cleared.
		/// </summary>
		void ProtectFromLazyHits(UpdateContext updateContext)
		{
			if (lastDamageSource == null)
				return;

			if (OnGround)
			{
				SetState<PummelEscapeState>(updateContext);
			}
			else
			{
				SetState<PummelEscapeState>(updateContext);
				SetState<BlockPushState>(updateContext);
			}
			
			lastDamageSource.CancelComboCounter(updateContext);
			this.pendingHitDamage = 0;
		}

		/// <summary>
		/// Reuses the GrappleEscape animation.
		/// </summary>
		void State_PummelEscape_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.GrappleEscape), updateContext);
		}

		/// <summary>
		/// Same exit rule as the grapple escape: the character must land and the animation must be
		/// done.
		/// </summary>
		void State_PummelEscape_Update(UpdateContext updateContext)
		{
			pendingJumpButton = false; // fighting the jump button made it really hard to escape

			if (MoveTryFallToGround(updateContext))
			{
				if (currentAnimation.Done)
					ReplaceWithGeneralStateOrJump(updateContext);
			}
		}


		/// <summary>
		/// Marks that the next attack comes out of a pummel escape. ResetAttackState clears this
		/// flag again.
		/// </summary>
		void State_PummelEscape_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			attackWasStartedFromPummelEscape = true;
		}
		#endregion

		/// <summary>
		/// Clears the list of actors already hit, so the next attack can hit the same targets
		/// again. Also resets the damage-done and pummel-escape flags.
		/// </summary>
		protected void ResetAttackState()
		{
			hitByContinuousEffect.Clear();
			haveDoneDamage = false;
			attackWasStartedFromPummelEscape = false;
		}

		#region BlockPush
		/// <summary>
		/// Only player-controlled characters holding the Block button can use this move.
		/// </summary>
		bool State_BlockPush_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			return IsPlayer && updateContext.input.IsDown(PlayerButton.Block);
		}

		/// <summary>
		/// Collects into moveVictimList the attackers this push affects. Candidates are other
		/// characters in attack Z range, in an AttackState, that target us. A held weapon whose
		/// Attack mask overlaps our Hit mask adds both the weapon and its wielder, and the wielder
		/// is not checked further. Otherwise only attackers strictly in front of us whose frame has
		/// an Attack trigger and whose Attack mask overlaps ours are added. Our own mask is
		/// computed lazily, at most once per call.
		/// </summary>
		void State_BlockPush_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList)
		{
			bool haveOurMask = false;
			TransformedMaskData ourMask = new TransformedMaskData();

			foreach (var actor in updateContext.GameState.actors)
			{
				var c = actor as Character;
				if (c != null && !ReferenceEquals(c, this) && IsInAttackZRangeOf(c))
				{
					// weapons are actors, and not characters, so we have to special-case them
					if (c.CurrentState is AttackState)
						if (IsTargetFor(c, updateContext))
						{
							var weapon = c.HeldActor as Weapon;
							if (weapon != null)
								if (weapon.owner != null && weapon.IsHeld)
								{
									var weaponMask = weapon.GetMask(Symbols.Attack);
									if (haveOurMask == false)
									{
										ourMask = GetOwnMask(Symbols.Hit);
										haveOurMask = true;
									}

									if (weaponMask.CollidesWith(ourMask))
									{
										moveVictimList.Add(weapon);
										moveVictimList.Add(c);
										continue;
									}
								}

							// Keeps only attackers in front of us. For example, facing left at
							// X=100, an attacker at X=100 or X=120 is skipped and one at X=90 is
							// kept.
							if (facingLeft)
							{
								if (c.position.X >= position.X)
									continue;
							}
							else
							{
								if (c.position.X <= position.X)
									continue;
							}

							var t = c.CurrentFrame.triggers;
							if (t != null && t.Contains(Symbols.Attack))
							{
								var cMask = c.GetMask(Symbols.Attack);

								if (haveOurMask == false)
								{
									ourMask = GetOwnMask(Symbols.Hit);
									haveOurMask = true;
								}

								if (cMask.CollidesWith(ourMask))
									moveVictimList.Add(c);
							}
						}
				}
			}

		}

		/// <summary>
		/// Acts on the victims in updateContext.moveVictimList. The owner of every weapon victim is
		/// first made to drop everything. Then one spark is spawned, and it hits each character
		/// victim. If the current state implements ICanAirPush, the character returns to its
		/// general state right away.
		/// </summary>
		void State_BlockPush_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			TrackEscapes(updateContext);

			foreach (var moveVictim in updateContext.moveVictimList)
			{
				var w = moveVictim as Weapon;
				if (w != null && w.owner != null)
					((ICanHoldThings)w.owner).DropEverything(updateContext);
			}

			var p = Effects.BlockPushSpark.Create(updateContext, this);
			updateContext.Spawn(p);
		    
			foreach (var moveVictim in updateContext.moveVictimList)
			{
				var c = moveVictim as Character;
				if (c != null)
				{
					p.Hit(updateContext, c);
				}
			}

			if (CurrentState is ICanAirPush)
				GoToGeneralState(updateContext);
		}

		/// <summary>
		/// Runs the special-attack update every tick.
		/// </summary>
		void State_BlockPush_Update(UpdateContext updateContext)
		{
			State_SpecialAttack_Update(updateContext);
		}
		#endregion
		#region SwingWeapon
		/// <summary>
		/// With a held weapon, the weapon plays its Swung animation alongside our SwingWeapon
		/// animation. With a held character that is on someone or getting up, the swing becomes a
		/// throw through ThrowWeaponState. Otherwise only the swing animation is restarted.
		/// </summary>
		void State_SwingWeapon_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{ 
			var weapon = HeldActor as Weapon;
			if (weapon != null)
			{
				HeldActor.ResetAnimation(new TagSet(Symbols.Swung), updateContext);
				ResetAnimation(updateContext, Symbols.SwingWeapon);
			}

			var c = HeldActor as Character;
			if (c != null)
			{
				if (c.CurrentState is Ambulator.IAmOnSomeone || c.CurrentState is IAmGettingUp)
				{
					SetState<ThrowWeaponState>(updateContext);
				}
				else
				{
					ResetAnimation(updateContext, Symbols.SwingWeapon);
				}
			}
		}

		protected void State_SwingWeapon_Update(UpdateContext updateContext)
		{
			if (OnGround == false)
			{
				// we don't hit halfway through jump (because we changed states afterwards) so stay steady
				MoveHorizontalByInput(updateContext, updateContext.input.GetSimpleMovement());
				// In the air this call passes its own gravity value instead of the default one,
				// together with horizontal control from input.
				MoveTryFallToGround(updateContext, gravity256: -51);
			}
			else
			{
				MoveTryFallToGround(updateContext);
			}

			if (currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}

		/// <summary>
		/// Clearing the weapon's own hit list as well as ours lets both hit the same targets again
		/// in a later swing.
		/// </summary>
		void State_SwingWeapon_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			ResetAttackState();
			Weapon weapon = HeldActor as Weapon;

			if (weapon != null)
				weapon.hitByContinuousEffect.Clear(); // make sure weapon can hit more people NOW
		}
		#endregion
		#region ThrowWeapon
		/// <summary>
		/// True for a held weapon whose CanThrow is set, or for any held character. False when
		/// nothing is held.
		/// </summary>
		bool State_ThrowWeapon_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			var weapon = HeldActor as Weapon;
			if (weapon != null && weapon.CanThrow)
				return true;

			if (HeldActor is Character)
				return true;

			return false;
		}

		/// <summary>
		/// When the throw starts in the air, fallingFromY records the current height. A held weapon
		/// gets its Grabbed animation while we play Throw. A held character that is not downed is
		/// reset to a standing pose, and we play the SwingWeapon animation.
		/// </summary>
		void State_ThrowWeapon_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (OnGround == false)
				fallingFromY = position.Y;

			var weapon = HeldActor as Weapon;
			if (weapon != null)
			{
				ForceWalk();
				HeldActor.ResetAnimation(new TagSet(Symbols.Grabbed), updateContext);
				SetAnimation(new TagSet(Symbols.Throw), updateContext);
			}

			var c = HeldActor as Character;
			if (c != null)
			{
				ForceWalk();

				if (!(HeldActor.CurrentState is IAmDowned))
					HeldActor.ResetAnimation(new TagSet(Symbols.Stand, Symbols.OnGround, Symbols.HoldingNothing), updateContext);

				SetAnimation(new TagSet(Symbols.SwingWeapon), updateContext);
			}
		}

		protected void State_ThrowWeapon_Update(UpdateContext updateContext)
		{
			if (OnGround == false)
				FallingTick(updateContext); // if we don't fall, we will hit over and over for multiple animation
			else
				MoveTryFallToGround(updateContext);

			if (currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}

		/// <summary>
		/// On the ThrowRelease trigger, a held weapon is either pitched or thrown with its default
		/// velocities, with the horizontal part multiplied by DirectionX. It is then released and
		/// placed at this frame's Throw attachment. A light weapon is also shifted by its Origin
		/// attachment. A held character starts ragdoll, is thrown with zero damage in the old-game
		/// style if downed or like a ball otherwise, and is then released.
		/// </summary>
		void State_ThrowWeapon_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var weapon = HeldActor as Weapon;
				if (weapon != null)
				{
					var defaultThrow = weapon.GetDefaultThrow();
					if (defaultThrow.IsPitch)
					{
						weapon.Pitch(updateContext, defaultThrow.velocityX256 * DirectionX);
					}
					else
					{
						weapon.Throw(updateContext, defaultThrow.velocityX256 * DirectionX, defaultThrow.velocityY256);
					}

				    ReleaseHoldOn(updateContext, weapon);

                    var throwAttachment = CurrentFrame.outgoingAttachments[Symbols.Throw];
					weapon.SetAttachedPosition(this, throwAttachment);

					// a mighty throw adds the distance between our foreground/looselyattachedTo thingie and where he grabbed it!
					if (!weapon.IsHeavy)
					{
						var origin = weapon.CurrentFrame.incomingAttachments[Symbols.Origin];
						weapon.position += origin;
					}
				}

				var chHeld = HeldActor as Character;

				if (chHeld != null)
				{
					// The held character's velocity and state are set by the throw before
					// ReleaseHoldOn runs.
					chHeld.StartRagDoll();

					if (chHeld.CurrentState is IAmDowned)
						ThrowCharacterLikeOldGame(updateContext, chHeld, 0);
					else
						ThrowCharacterLikeBall(updateContext, chHeld, 0);
					
					ReleaseHoldOn(updateContext, chHeld);
				}
			}
		}

		/// <summary>
		/// These presets differ only in velocities and flags passed to ThrowCharacter. This one
		/// uses a negative X velocity (-512). After multiplication by DirectionX it points the
		/// opposite way to the other presets.
		/// </summary>
		protected void ThrowCharacterMightily(UpdateContext updateContext, Character heldCharacter, Int16 damage)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, -512, 5 * 512, 0, ThrowFlags.NoBounce);
		}

		protected void ThrowCharacterLikeBall(UpdateContext updateContext, Character heldCharacter, Int16 damage)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, 512, 2 * 512, 0, ThrowFlags.UseRollingAnimation);
		}

		/// <summary>
		/// NoBounce together with ForceRolling selects BallisticNoBounceForceRollState, and
		/// UseRollingAnimation plays Rolling. The javelin parameter does not affect what is passed.
		/// </summary>
		protected void ThrowCharacterLikeHackeySack(UpdateContext updateContext, Character heldCharacter, Int16 damage, bool javelin = false)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, 0, 2 * 512, 0, ThrowFlags.UseRollingAnimation | ThrowFlags.NoBounce | ThrowFlags.ForceRolling);
		}

		/// <summary>
		/// CallerSetsState makes ThrowCharacter return after setting velocities, skipping its state
		/// and animation choice. This method then sets the cannonball victim state itself. The
		/// NoBounce variant below works the same way.
		/// </summary>
		protected void ThrowCharacterLikeCannonBall(UpdateContext updateContext, Character heldCharacter, Int16 damage)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, 3 * 512, 0, 0, ThrowFlags.CallerSetsState);
			heldCharacter.SetState<BallisticCannonballVictimState>(updateContext, true);
		}

		protected void ThrowCharacterLikeCannonBallNoBounce(UpdateContext updateContext, Character heldCharacter, Int16 damage)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, 3 * 512, 0, 0, ThrowFlags.CallerSetsState);
			heldCharacter.SetState<BallisticNoBounceCannonballVictimState>(updateContext, true);
		}

		/// <summary>
		/// Only UseFlyingPhysics is set, so the victim enters FlyingState and plays the Thrown
		/// animation.
		/// </summary>
		protected void ThrowCharacterLikeJavelin(UpdateContext updateContext, Character heldCharacter, Int16 damage, bool javelin = false)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, 3 * 512, 0, 0, ThrowFlags.UseFlyingPhysics);
		}

		protected void ThrowCharacterLikeOldGame(UpdateContext updateContext, Character heldCharacter, Int16 damage)
		{
			ThrowCharacter(updateContext, heldCharacter, damage, 784, 512, 0, ThrowFlags.NoBounce);
		}
		
		/// <summary>
		/// Marks the victim with pending damage and this character as the last hitter, and adds
		/// this character to the victim's hit list. It sets all three velocities, with X mirrored
		/// by DirectionX, and clears OnGround. Then the flags pick the victim's state and
		/// animation, unless CallerSetsState returns early. For example, ThrowFlags.NoBounce alone
		/// gives BallisticNoBounceState with the Thrown animation.
		/// </summary>
		protected void ThrowCharacter(UpdateContext updateContext, Character heldCharacter, Int16 damage, int velocityX256, int velocityY256, int velocityZ256 = 0, ThrowFlags flags = ThrowFlags.UseRollingAnimation)
		{
			heldCharacter.pendingHitDamage = damage;
			heldCharacter.SetLastHitBy(this);
			heldCharacter.hitByContinuousEffect.Add(this);

			heldCharacter.velocityX = new PackedVelocity(velocityX256 * DirectionX);
			heldCharacter.velocityY = new PackedVelocity(velocityY256);
			heldCharacter.velocityZ = new PackedVelocity(velocityZ256);
			heldCharacter.OnGround = false;

			if (flags.HasFlag(ThrowFlags.CallerSetsState))
				return;

			if (flags.HasFlag(ThrowFlags.UseFlyingPhysics))
			{
				heldCharacter.SetState<FlyingState>(updateContext);
			}
			else
			{
				// The combined NoBounce and ForceRolling check must come first. Otherwise either
				// single-flag branch would catch it.
				if (flags.HasFlag(ThrowFlags.NoBounce) && flags.HasFlag(ThrowFlags.ForceRolling))
					heldCharacter.SetState<BallisticNoBounceForceRollState>(updateContext);
				else if (flags.HasFlag(ThrowFlags.NoBounce))
					heldCharacter.SetState<BallisticNoBounceState>(updateContext);
				else if (flags.HasFlag(ThrowFlags.ForceRolling))
					heldCharacter.SetState<BallisticForceRollState>(updateContext);
				else
					heldCharacter.SetState<BallisticState>(updateContext);
			}
			
			// Rolling wins over UseJavelinAnimation when both flags are set.
			if (flags.HasFlag(ThrowFlags.UseRollingAnimation))
				heldCharacter.SetAnimation(new TagSet(Symbols.Rolling), updateContext);
			else if (flags.HasFlag(ThrowFlags.UseJavelinAnimation))
				heldCharacter.SetAnimation(new TagSet(Symbols.FaceDown), updateContext);
			else
				heldCharacter.SetAnimation(new TagSet(Symbols.Thrown), updateContext);
		}

		/// <summary>
		/// Drops the victim without damage or hit attribution. It gets no horizontal or depth
		/// speed, only a vertical velocity of 512, then the Thrown animation and the no-bounce
		/// ballistic state. Unlike ThrowCharacter, this does not clear OnGround.
		/// </summary>
		protected void DropCharacterWeakly(UpdateContext updateContext, Character heldCharacter)
		{
			heldCharacter.velocityX = new PackedVelocity(0);
			heldCharacter.velocityY = new PackedVelocity(512);
			heldCharacter.velocityZ.Reset();

			heldCharacter.SetAnimation(new TagSet(Symbols.Thrown), updateContext);
			heldCharacter.SetState<BallisticNoBounceState>(updateContext);
		}
		#endregion
		#region PutDownWeapon
		bool State_PutDownWeapon_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			return HeldActor is Weapon;
		}

		/// <summary>
		/// Casts without a null check. This relies on the MoveCondition above having ensured a
		/// Weapon is held. The grab animation matching the weapon's weight is played with the
		/// Reverse tag.
		/// </summary>
		void State_PutDownWeapon_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var w = HeldActor as Weapon;
			var gsymb = w.IsHeavy ? Symbols.GrabHeavy : Symbols.GrabLight;
			SetAnimation(new TagSet(gsymb, Symbols.Reverse), updateContext);
		}

		/// <summary>
		/// On ThrowRelease the weapon is released and moved back by its base attachment offset,
		/// with X mirrored by facing. Its Y is then set equal to ours.
		/// </summary>
		void State_PutDownWeapon_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var weapon = HeldActor as Weapon;
				if (weapon == null)
					return;

				ReleaseHoldOn(updateContext, weapon);

				var origin = weapon.CurrentFrame.incomingAttachments.GetBaseFallback();
				origin.X = origin.X * DirectionX;
				weapon.position -= origin;

				// rid weapon of its Z
				var wpos = weapon.position;
				wpos.Y = position.Y;
				weapon.position = wpos;
			}
		}

		/// <summary>
		/// A heavy weapon still held when the animation ends is released here before leaving the
		/// state.
		/// </summary>
		void State_PutDownWeapon_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				var weapon = HeldActor as Weapon;
				if (weapon != null && weapon.IsHeavy)
					ReleaseHoldOn(updateContext, weapon);

				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}
		#endregion
		#region PickUpWeapon

		/// <summary>
		/// If TryHoldWeapon fails it has already left the state, so nothing more is done. A held
		/// character instead gets the light grab animation and forces a walk.
		/// </summary>
		void State_PickUpWeapon_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (TryHoldWeapon(updateContext) == false)
				return;

			var c = HeldActor as Character;
			if (c != null)
			{
				SetAnimation(new TagSet(Symbols.GrabLight), updateContext);
				ForceWalk();
			}
		}

		/// <summary>
		/// With a held Weapon, a refused BecomeHeld clears HeldActor, returns to the general state
		/// and reports false. Success plays the grab animation for the weapon's weight, and a heavy
		/// weapon picked up while running forces a walk. With any other HeldActor, including none,
		/// it returns true and does nothing.
		/// </summary>
		protected virtual bool TryHoldWeapon(UpdateContext updateContext)
		{
			var w = HeldActor as Weapon;
			if(w != null)
			{
				if (w.BecomeHeld(this, updateContext) == false)
				{
					HeldActor = null;
					ReplaceWithGeneralStateOrJump(updateContext);
					return false;
				}

				var gsymb = w.IsHeavy ? Symbols.GrabHeavy : Symbols.GrabLight;
				SetAnimation(new TagSet(gsymb), updateContext);

				if (w.IsHeavy && didRun)
					ForceWalk();
			}

			return true;
		}

		void State_PickUpWeapon_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}
		#endregion
		#region Taunt
		bool State_TauntAttempt_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			return CanTaunt(updateContext) && updateContext.Definitions.IsHero(this.animationSet);
			// only heroes get to taunt
			// bad guys lack his courage, his resolve, his manhood
			// if he was a bad guy, he might be even able to decipher what we are saying about him...
		}

		void State_TauntAttempt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.TauntAttempt), updateContext);
		}

		/// <summary>
		/// After the attempt animation, Left or Right presses turn the character. Releasing Taunt
		/// switches to TauntFail, but the pairing loop below still runs that tick. A partner
		/// qualifies when it is another player facing the other way and not behind us, is also in
		/// TauntAttemptState at the same Y and within attack Z range, and is at most 30 units away
		/// in X. Both are then linked, and the partner is moved 26 units along DirectionX from us
		/// with our Z.
		/// </summary>
		void State_TauntAttempt_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);

			if (currentAnimation.Done)
			{
				if (updateContext.input.WentDown(PlayerButton.Left))
					facingLeft = true;
				if (updateContext.input.WentDown(PlayerButton.Right))
					facingLeft = false;

				if (!updateContext.input.IsDown(PlayerButton.Taunt))
					SetState<TauntFailState>(updateContext);

				foreach (var c in updateContext.GameState.GetAllPlayers())
				{
					if (c != this)
						if (c.facingLeft != facingLeft)
							if (!(facingLeft && position.X < c.position.X) && !(!facingLeft && position.X > c.position.X)
								&& c.CurrentState is TauntAttemptState && c.position.Y == position.Y
								&& c.IsInAttackZRangeOf(this))
								if (Math.Abs(c.position.X - position.X) <= 30)
								{
									c.position.X = position.X + 26 * DirectionX;
									c.position.Z = position.Z;
									c.tauntingWith = this;
									tauntingWith = c;
									c.SetState<TauntState>(updateContext);
									SetState<TauntState>(updateContext);
									var p = (PlayerController)controller;
									// A taunt made while the combo hit counter is above zero is
									// reported to the achievement tracker, when one exists.
									if (p.comboHitCounter > 0)
									{
										if (updateContext.achievementTracker != null)
										{

											updateContext.achievementTracker.RegisterTauntInCombo(GetPlayerIndex());
										}
									}
								}
				}
			}
		}

		/// <summary>
		/// Shows the fail animation without reporting a denial. Its Update never leaves the state.
		/// </summary>
		void State_FakeTauntFail_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.TauntFail), updateContext);
		}

		void State_FakeTauntFail_Update(UpdateContext updateContext)
		{
		}

		void State_TauntFail_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.TauntFail), updateContext);
			if (updateContext.achievementTracker != null)
					updateContext.achievementTracker.RegisterTauntDenied(GetPlayerIndex());
		}

		/// <summary>
		/// Pressing Taunt retries immediately. Otherwise the state is left only when the animation
		/// is done and, in that same tick, Jump or a direction button went down.
		/// </summary>
		void State_TauntFail_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);

			PlayerInput input = updateContext.input;

			if (input.WentDown(PlayerButton.Taunt))
			{
				SetState<TauntAttemptState>(updateContext);
				return;
			}

			var otherMove = input.WentDown(PlayerButton.Jump) || input.WentDown(PlayerButton.Up) || input.WentDown(PlayerButton.Down) ||
				input.WentDown(PlayerButton.Left) || input.WentDown(PlayerButton.Right);

			if (currentAnimation.Done)
				if (otherMove)
					ReplaceWithGeneralStateOrJump(updateContext);
		}

		void State_Taunt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Taunt), updateContext);
		}

		/// <summary>
		/// If the partner drops out of TauntState before our animation ends, this side fails too.
		/// </summary>
		void State_Taunt_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);

			if (currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
			else
			{
				if (!(tauntingWith.CurrentState is TauntState))
					SetState<TauntFailState>(updateContext);
			}
		}

		/// <summary>
		/// Clears the partner link, whichever state follows.
		/// </summary>
		void State_Taunt_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			tauntingWith = null;
		}
		#endregion


		#region comment_respond

		/// <summary>
		/// Shopping plays Stand and its Update never leaves the state. The gestures below each end
		/// back in ShoppingState: Yes plays YesDown then YesUp, Order plays OrderUp then OrderDown,
		/// while No and Takeout play once.
		/// </summary>
		void State_Shopping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Stand), updateContext);
		}

		void State_Shopping_Update(UpdateContext updateContext)
		{
		}

		void State_Yes_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.YesDown), updateContext);
		}

		void State_Yes_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<YesReverseState>(updateContext);
		}

		void State_YesReverse_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.YesUp), updateContext);
		}

		void State_YesReverse_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<ShoppingState>(updateContext);
		}

		void State_No_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.No), updateContext);
		}

		void State_No_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<ShoppingState>(updateContext);
		}

		void State_Order_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var  t = new TagSet(Symbols.OrderUp);
			SetAnimation(t, updateContext);
		}

		void State_Order_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<OrderReverseState>(updateContext);
		}

		void State_OrderReverse_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{

			var t = new TagSet(Symbols.OrderDown);
			SetAnimation(t, updateContext);
		}

		void State_OrderReverse_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<ShoppingState>(updateContext);
		}

		void State_Takeout_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			var t = new TagSet(Symbols.Takeout);
			SetAnimation(t, updateContext);
		}

		void State_Takeout_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				SetState<ShoppingState>(updateContext);
		}

		#endregion

		#endregion

		public bool IsEating
		{
			get { return CurrentState is EatState || CurrentState is BeforeEatState || CurrentState is FakeEatState; }
		}

		/// <summary>
		/// Only player-controlled characters qualify. The state argument is ignored.
		/// </summary>
		protected static bool EatMoveCondition(Character self, StateProvider.State unused, UpdateContext updateContext, bool moveSelection)
		{
			return self.IsPlayer;
		}
		
		/// <summary>
		/// Requires a PlayerController. With no selected inventory item, a negative UI sound plays.
		/// Items holding a weapon, or non-consumable items, are used at once through
		/// ConsumeCurrentInventoryItem, and a failure plays the same sound. Consumable items
		/// without a stored weapon only switch the character to BeforeEatState, without consuming
		/// anything here.
		/// </summary>
		public static void EatAction(Character self, UpdateContext updateContext)
		{
			var p = self.controller as PlayerController;
			if (p == null)
				return;

			var item = p.GetSelectedInventoryItem(updateContext);
			if (item == null)
			{
				updateContext.PlayCueUI(CueName.NavNegativeSound, (int)p.playerIndex, false);
				return;
			}

			if (item.storedWeapon.HasValue || !item.consumable)
			{
				var success = p.ConsumeCurrentInventoryItem(updateContext, self);
				if (!success)
					updateContext.PlayCueUI(CueName.NavNegativeSound, (int)p.playerIndex, false);
			}
			else
			{
				self.SetState<BeforeEatState>(updateContext);
			}
		}
	}
}
#endregion
