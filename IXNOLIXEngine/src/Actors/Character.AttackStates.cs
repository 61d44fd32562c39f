/*
 * Resolves combat contact for characters: it finds what an attacking or ragdolling character's
 * masks overlap, and it decides how this character reacts when struck. Outgoing hits scan every
 * actor in the game state and test an attack mask against each target's hit mask. Each struck
 * actor goes into a hitByContinuousEffect list, so that actor is skipped on later frames until the
 * list is reset. Incoming hits go through TryTakeImpact, which nudges the victim, calls
 * TryTakeDamage and plays feedback, then passes the animation triggers to ApplyCombatEffect to
 * choose a reaction state. The remaining methods are Begin/Update/AnimationTriggers/EndState
 * handlers for the attack state family; their Update methods run a hit test each tick, apply
 * gravity, and leave the state when the animation is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Microsoft.Xna.Framework;
using Common;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.Actors
{
    public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
    {
		#region AttackTry
		
		/// <summary>
		/// Covers the case where this character is held by grabbedBy and swung as a weapon. Hits
		/// only happen on frames whose triggers contain Attack, and damage comes from
		/// grabbedBy.GetDamage. The holder's hitByContinuousEffect list is both read and filled, so
		/// one swing strikes each actor at most once. Returns true when at least one character
		/// target was overlapped.
		/// </summary>
		protected bool TryHitSomethingAsWeapon(
			UpdateContext updateContext, 
			List<string> triggers, 
			bool allowDownedHit = false)
		{
			// Null triggers or a missing Attack trigger means this is not an active attack frame,
			// so nothing is tested and no counters change.
			if(triggers == null || !triggers.Contains(Symbols.Attack)) return false;

			TransformedMaskData attackMask = GetOwnMask(Symbols.Attack);
			int hitButDidntKnockdownCounter = 0;
			int hitAndKnockdownCounter = 0;

			// Both the damage and the exclusion list belong to the holder, not to this character.
			short totalDamage = grabbedBy.GetDamage(updateContext);
			List<Actor> otherHitByConEffect = grabbedBy.hitByContinuousEffect;
			foreach (Actor otherActor in updateContext.GameState.actors)
			{
				// Neither the swung character nor the one holding it can be hit by the swing.
				if(otherActor == this || otherActor == grabbedBy) continue;
				if(!otherActor.IsInAttackZRangeOf(this)) continue;
				if(otherHitByConEffect.Contains(otherActor)) continue;
				// Actors whose current frame carries the Invincible trigger are skipped before any
				// mask test.
				if(otherActor.CurrentFrame.triggers != null &&
					otherActor.CurrentFrame.triggers.Contains(Symbols.Invincible)) continue;

				TransformedMaskData otherMask = otherActor.GetMask(Symbols.Hit);

				IHittable otherAsTakeImpact = otherActor as IHittable;
				// Generic IHittable targets receive this character's current frame triggers and
				// this character as the attacker, whereas the character branch below passes the
				// incoming triggers and grabbedBy.
				if(otherAsTakeImpact != null &&
					attackMask.CollidesWith(otherMask))
				{
					otherHitByConEffect.Add(otherActor);
					otherAsTakeImpact.TryTakeImpact(updateContext, this.CurrentFrame.triggers, 
						attackMask, otherMask, this, totalDamage, shouldBump: true);
				}

				Character otherAsChar = otherActor as Character;
				// A character target must be a valid target for this character and must not be in
				// a state that is both being knocked down and landing. It may be downed only when
				// allowDownedHit is set.
				if(otherAsChar != null &&
					otherAsChar.IsTargetFor(this, updateContext) &&
					!(otherAsChar.CurrentState is Character.IAmBeingKnockedDown && otherAsChar.CurrentState is Ambulator.IAmLanding) &&
					!(otherAsChar.CurrentState is Character.IAmDowned && !allowDownedHit))
				{
					if(attackMask.CollidesWith(otherMask))
					{
						// Counts every character whose mask was overlapped, whether or not
						// TryTakeImpact reports a hit; hitAndKnockdownCounter rises only when
						// TryTakeImpact returns true.
						hitButDidntKnockdownCounter++;
						otherHitByConEffect.Add(otherAsChar);
						if(otherAsChar.TryTakeImpact(updateContext, triggers,  
							attackMask, otherMask,
							grabbedBy, totalDamage, shouldBump: true))
						{
							hitAndKnockdownCounter++;
						}
					}
				}

				// Props and weapons use their own TryTakeImpact overloads, and each overlapping
				// one is also added to the holder's exclusion list.
				Prop otherAsProp = otherActor as Prop;
				if(otherAsProp != null && attackMask.CollidesWith(otherMask))
				{
					otherHitByConEffect.Add(otherAsProp);
					otherAsProp.TryTakeImpact(updateContext, totalDamage, this, attackMask);
				}

				Weapon otherAsWeapon = otherActor as Weapon;
				if(otherAsWeapon != null &&
					attackMask.CollidesWith(otherMask))
				{
					otherHitByConEffect.Add(otherAsWeapon);
					otherAsWeapon.TryTakeImpact(updateContext, this);
				}
			}

			// Holder bookkeeping happens only when a character was touched: haveDoneDamage is set,
			// a player holder's combo counter grows by the number of successful impacts, and the
			// combo window restarts only if at least one succeeded. Example: two characters
			// overlapped and one impact returned true, so comboHitCounter grows by 1 and the
			// window resets.
			if(hitButDidntKnockdownCounter > 0) 
			{
				grabbedBy.haveDoneDamage = true;
				if(grabbedBy.IsPlayer)
					((PlayerController)grabbedBy.controller).comboHitCounter += (byte)hitAndKnockdownCounter;

				if(hitAndKnockdownCounter > 0)
					grabbedBy.ResetComboCounterWindow(updateContext);
			}

			return hitButDidntKnockdownCounter > 0;
		}
		
		/// <summary>
		/// Enters ragdoll mode and pre-fills the exclusion list with the last damage source and the
		/// holder, if any, so the flying body does not strike whoever sent or held it. Each entry
		/// is added only if it is not already present.
		/// </summary>
		public void StartRagDoll()
		{
			ragdoll = true;
			if(lastDamageSource != null && 
				!hitByContinuousEffect.Contains(lastDamageSource))
				hitByContinuousEffect.Add(lastDamageSource);

			if(grabbedBy != null &&
				!hitByContinuousEffect.Contains(grabbedBy))
				hitByContinuousEffect.Add(grabbedBy);
		}

		/// <summary>
		/// Leaves ragdoll mode and resets the attack state; TryHitAsRagDoll returns at once from
		/// here on because ragdoll is false.
		/// </summary>
		public void EndRagDoll()
		{
			ragdoll = false;
			ResetAttackState();
		}

		/// <summary>
		/// While ragdolling, uses the whole alpha mask of the current frame as the attack area
		/// against every actor's hit mask. The optional tag set picks the effect. Electrocute or
		/// FireDamage deal a small fixed damage and trigger the matching reaction. Otherwise a
		/// struck character is knocked down, or moved to a damage state if already downed.
		/// </summary>
		private void TryHitAsRagDoll(UpdateContext updateContext, TagSet tagSet = null)
		{
			if(!ragdoll) return;
			
			tagSet = tagSet ?? TagSet.Empty;
			
			TransformedMaskData attackMask = this.GetAlphaMask();
			foreach (Actor otherActor in updateContext.GameState.actors)
			{
				// lastHitBy is skipped, along with any actor already in this character's exclusion
				// list.
				if(otherActor == this || otherActor == lastHitBy) continue;
				if(!otherActor.IsInAttackZRangeOf(this)) continue;
				if(hitByContinuousEffect.Contains(otherActor)) continue;
			
				TransformedMaskData otherMask = otherActor.GetMask(Symbols.Hit);

				Character otherAsChar = otherActor as Character;
				if(otherAsChar != null)
				{
					// Skips other ragdolls, unhittable characters, defeated characters, characters
					// being knocked down, and any character that already recorded a hit from this
					// ragdoll.
					if (otherAsChar.ragdoll || 
						otherAsChar.CurrentState is Ambulator.ICantBeHit ||
				        otherAsChar.hitByContinuousEffect.Contains(this) ||
				        otherAsChar.IsDefeated ||
				        otherAsChar.CurrentState is Character.IAmBeingKnockedDown
				    ) 
						continue;

					if(attackMask.CollidesWith(otherMask))
					{
						// The hit is recorded in both lists, so neither ragdoll nor victim can
						// strike the other again until their lists are reset.
						hitByContinuousEffect.Add(otherAsChar);

						updateContext.PlayCueWorld(CueName.PunchSound, this);

						otherAsChar.hitByContinuousEffect.Add(this);

						if(tagSet.Contains(Symbols.Electrocute))
						{
							// A downed victim takes no electric or fire damage, but the hit is
							// already recorded and the punch cue has already played. The continue
							// also skips the IHittable branch below for this actor.
							if(otherAsChar.CurrentState is Character.IAmDowned) continue;
							const byte electricDamage = 2;
							otherAsChar.TryTakeDamage(updateContext, false, false, electricDamage, 0, this);
							otherAsChar.Electrocuted(updateContext, this);
						}
						else if(tagSet.Contains(Symbols.FireDamage))
						{
							if(otherAsChar.CurrentState is Character.IAmDowned) continue;
							const byte fireDamage = 2;
							otherAsChar.TryTakeDamage(updateContext, false, false, fireDamage, 0, this);
							otherAsChar.FireDamaged(updateContext, this);
						}
						else if(lastHitBy == null || lastHitBy != otherAsChar.HeldActor)
						{
							// The plain knockdown applies only when the victim is not holding
							// lastHitBy and is not holding a character. Victims in an IDontMove
							// state are left standing.
							if(!(otherAsChar.HeldActor is Character))
							{
								if(otherAsChar.CurrentState is Character.IAmDowned)
								{
									otherAsChar.SelectDamageState(updateContext, true);
								}
								else if(!(otherAsChar.CurrentState is Character.IDontMove))
								{
									otherAsChar.KnockDown(updateContext, this);
								}
							}
						}
					}
				}

				// Any overlapping IHittable, characters included, also gets a TryTakeImpact. A
				// prop not marked IAmRagDollImmune takes its full StartingStamina as damage.
				IHittable otherAsTakeImpact = otherActor as IHittable;
				if(otherAsTakeImpact != null && attackMask.CollidesWith(otherMask))
				{
					hitByContinuousEffect.Add(otherActor);

					Prop otherAsProp = otherActor as Prop;
					short damage = otherAsProp == null || otherAsProp is IAmRagDollImmune ?
						(short)1 : 									// will not be destroyed, forces the prop idle state (but most will fall apart anyway)
						otherAsProp.StartingStamina;
				
					otherAsTakeImpact.TryTakeImpact(updateContext, this.CurrentFrame.triggers, 
						attackMask, otherMask, this, damage, shouldBump: true);
				}
			}
		}
		
		#endregion
		
		#region TakeHit

		/// <returns>true if it hit the target</returns>
		public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers,
			TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump = true)
		{
			
			// Works in this order: compute a sideways nudge, build the impact point, realign for
			// pinned backswings, report player hits, apply damage, run hit or block feedback,
			// adjust Z, and finally either apply the triggers' combat effect or handle death.
			// hitResult becomes true only when TryTakeDamage reports the hit was not blocked.
			bool hitResult = false;

			// With null triggers, wasntInGut is true and wasHitHeavy is false.
			bool wasntInGut = triggers == null || !triggers.Contains(Symbols.HitInGut);
			bool wasHitHeavy = triggers != null && triggers.Contains(Symbols.HitHeavy);

			Character attackerAsChar = attacker as Character;
			Character.IAmAttacking attackerAsCharState = attackerAsChar == null ? null : attackerAsChar.CurrentState as Character.IAmAttacking;
			int xNudging = 0;

			// A nudge is only computed for a character attacker in an IAmAttacking state that
			// allows nudging, and never while this character is being full-nelsoned.
			if(shouldBump && attackerAsChar != null && attackerAsCharState != null &&
				!attackerAsCharState.NoNudge && 
				!(CurrentState is Character.IAmBeingFullNelsoned))
			{
				// The sign is the animation's guessed direction multiplied by the attacker's
				// facing, so a forward guess from a left-facing attacker counts as hitting to the
				// left.
				int attackDirection = GuessAttackDirectionFromAnimation(attacker.CurrentFrame) * attacker.DirectionX;
				if(attackDirection < 0)
				{
					// Hitting to the left
					if(attackerAsChar.position.X > position.X)
					{
						// Pushes us left just far enough that our right physics edge sits at most
						// 3 pixels past the mask's left edge. Example: position 100, physicsEndX
						// 10 and no pending bumps give ourRight 109. A mask left edge of 104 gives
						// min(0, 104 - 109 + 3) = -2. A left edge of 110 gives 0, so there is no
						// push.
						int ourRight = position.X + bumpXPending + animationSet.physicsEndX - 1;
						xNudging = Math.Min(0, attackMask.Bounds.Left + attackerAsChar.bumpXPending - ourRight + 3);
					}
				}
				else if(attackDirection > 0)
				{
					// Hitting to the right
					if(attackerAsChar.position.X < position.X)
					{
						// Mirror of the left case, so xNudging is zero or positive. Example:
						// ourLeft 100 and mask right 106 give max(0, 105 - 100 - 3) = 2, which
						// leaves our left edge 3 pixels inside the mask.
						int ourLeft = position.X + bumpXPending + animationSet.physicsStartX;
						xNudging = Math.Max(0, attackMask.Bounds.Right - 1 + attackerAsChar.bumpXPending - ourLeft - 3);
					}
				}
			}

			Rectangle attackMaskBounds = attackMask.Bounds;
			// The impact point is the attack mask's front edge in the attacker's facing (Right - 1
			// is the last column inside the mask), at the mask's vertical middle. Sparks are
			// placed relative to our world zero point.
			int impactX = attacker.facingLeft ? attackMaskBounds.Left : attackMaskBounds.Right - 1;
			int impactY = (attackMaskBounds.Top + attackMaskBounds.Bottom) / 2;
			Point worldZeroPoint = this.position.ToWorldZero;

			// Allow special handling for a back swing hitting us. If they are out of alignment, better use
			// the body position of the first hit to compare.
			if(attackerAsCharState is Character.IAmAPinnedAttack && attacker.currentAnimation.tick == 0 && attacker.currentAnimation.frame != 0)
			{
				// Runs only on the first tick of a later frame of a pinned attack. Both frames
				// must have their own Attack mask rather than the base fallback; otherwise no move
				// is made.
				TagLookup<Mask> currentTaggedMasks = attacker.CurrentFrame.masks;
				TagLookup<Mask> previousTaggedMasks = attacker.currentAnimation.animation.Frames[attacker.currentAnimation.frame - 1].masks;

				Mask currentAttackMask; 
				Mask previousAttackMask;

				if( currentTaggedMasks.TryGetBestValue(Symbols.Attack, out currentAttackMask) &&
					!(currentTaggedMasks.HasBaseFallback &&
						ReferenceEquals(currentAttackMask, currentTaggedMasks.GetBaseFallback())) &&
					previousTaggedMasks.TryGetBestValue(Symbols.Attack, out previousAttackMask) &&
					!(previousTaggedMasks.HasBaseFallback &&
						ReferenceEquals(previousAttackMask, previousTaggedMasks.GetBaseFallback())) )
				{
					// Align the pass-through attack center with the position of the backswing.
					Rectangle currentAttackMaskBounds = currentAttackMask.Bounds;
					// The offset is how far the attack mask's center moved from the previous frame
					// to this one, mirrored when the attacker faces left. We are moved by it
					// through CharacterPhysics.TryMove, not by writing position directly.
					Position diff = new Position(
						currentAttackMaskBounds.Center.Subtract(previousAttackMask.Bounds.Center), 0);
					if (attacker.facingLeft)
						diff.X = -diff.X;

					CharacterPhysicsInfo info = new CharacterPhysicsInfo(this.animationSet, this);
					CharacterPhysics.TryMove(ref info, updateContext.physics, diff, false, ref this.position, false);
				}
			}
			
			// When the attacker is a weapon owned by a character, that character is credited, so
			// player checks, barks and lastMoveHit follow the wielder.
			Character other = attackerAsChar;
			if(other == null)
			{
				Weapon otherAsWeapon = attacker as Weapon;
				if(otherAsWeapon != null)
				{
					if(otherAsWeapon.owner is Character)
						other = (Character)otherAsWeapon.owner;
				}
			}

			// A player hitting another player registers friendly fire. A player hitting anything
			// else reports the enemy hit to the achievement tracker, if one exists, with an Abobo
			// type only for Abobo bosses.
			if(other != null && other.IsPlayer)
			{
				if(IsPlayer)
				{
					updateContext.GameState.RegisterFriendlyFireHit();
				}
				else
				{
					int playerIndex = other.GetPlayerIndex();
					AboboType? type = this is Bosses.Abobo ? 
						((Bosses.Abobo)this).GetAboboType(updateContext) : 
						(AboboType?)null;

					if(updateContext.achievementTracker != null)
					{
						updateContext.achievementTracker.RegisterEnemyHit(playerIndex, this.Type, this.IsClone, type);
					}
				}
			}

			// TryTakeDamage returns true when the hit was not blocked, and that result drives
			// everything below.
			bool didntBlock = TryTakeDamage(updateContext, wasntInGut, wasHitHeavy, damage, xNudging, attacker, triggers);

			if(didntBlock)
			{
				hitResult = true;

				// They didn't block at all, such a bum!
				climbCancelled = true;
				boringMoveCounter = 0;

				if(team == Team.EvilButLazy) // Upgrade our behavior if we were just hit
				{
					// A lazy enemy that gets hit switches to a combat controller and the Evil
					// team. Unless it is a Cop, every other lazy character with the same behaviour
					// setting is switched too, so the whole group turns on the players at once.
					controller = CharacterFactory.BuildCombatController(updateContext, this);
					team = Team.Evil;

					if(!(this is Cop))// Make all lazies like me, unless I'm a cop
					{
						foreach (Actor a in updateContext.GameState.actors)
						{
							if(a != this)
							{
								Character aAsCharacter = a as Character;
								if(aAsCharacter != null && 
									aAsCharacter.team == Team.EvilButLazy && 
									aAsCharacter.animationSet.behaviour == this.animationSet.behaviour)
								{
									aAsCharacter.controller = CharacterFactory.BuildCombatController(updateContext, aAsCharacter);
									aAsCharacter.team = Team.Evil;
								}
							}
						}
					}
				}

				// A weapon plays its own animation-set cue, or the default impact sound if it has
				// none. The attacker's animation cue can then play as well, so one weapon hit may
				// produce two cues.
				if(attacker is Weapon)
				{
					updateContext.PlayCueWorld(
						!string.IsNullOrWhiteSpace(attacker.animationSet.cue) ? 
						attacker.animationSet.cue : 
						CueName.DefaultImpactSound, this);
				}

				string cueName = attacker.currentAnimation.animation.cue;
				if(!string.IsNullOrWhiteSpace(cueName))
				{
					updateContext.PlayCueWorld(cueName, this);
				}
				// Hit sparks are random, gated by updateContext.random.NextBoolean(30), while
				// block sparks always spawn.
				if(updateContext.random.NextBoolean(30))
				{
					updateContext.Spawn(HitSparkSmall.Create(updateContext, this, impactX - worldZeroPoint.X, impactY - worldZeroPoint.Y));
				}

				// Team barks are random as well, and the losing line only plays when this
				// character is a player. lastMoveHit is set on the attacker in both the hit and
				// the block branch.
				if(other != null)
				{
					Team winTeam = other.team;
					if(winTeam == Team.Evil && updateContext.random.NextBoolean(15))
					{
						Speaker.Winning(updateContext, other, this);
					}

					if(winTeam == Team.Good && updateContext.random.NextBoolean(15) && this.IsPlayer)
					{
						Speaker.Losing(updateContext, this, other);
					}

					other.lastMoveHit = true;
				}

				// An AI character with a CombatController is told who hit it; other can be null
				// for attackers that are not characters.
				CombatController combatController = this.controller as CombatController;
				if(combatController != null)
				{
					Character otherAsCharacter = other;
					combatController.TakeHitFrom(otherAsCharacter, this, updateContext);
				}
			}
			else 				// getting blocked
			{
				TrackBlocks(updateContext);
				updateContext.Spawn(BlockSpark.Create(updateContext, this, impactX - worldZeroPoint.X, impactY - worldZeroPoint.Y));
				updateContext.PlayCueWorld(CueName.BlockSound, this);
				if(other != null)
				{
					other.lastMoveHit = true;
				}
			}

			// Whether we are blocking or not, adjust the Z order if we are attacked away, behind or in front
			if(attackerAsChar != null)
			{
				// Runs whether the hit was blocked or not. Unless its attack state forbids
				// nudging, the attacker steps one unit, through the third argument of
				// MoveTryHorizontal, toward our Z.
				if(attackerAsCharState == null || !attackerAsCharState.NoNudge)
				{
					if(attacker.position.Z > position.Z) attackerAsChar.MoveTryHorizontal(updateContext, 0, -1);
					else if(attacker.position.Z < position.Z) attackerAsChar.MoveTryHorizontal(updateContext, 0, 1);
				}
			}

			// A blocked hit, or a hit on a downed character, skips combat effects. That path only
			// acts when WillDie is set and we are not already in DefeatedState.
			bool isAlive = didntBlock && !(CurrentState is Character.IAmDowned);
			if(isAlive)
			{
				ApplyCombatEffect(attacker, updateContext, triggers);
			}
			else 
			{
				if(!WillDie) return hitResult;
				if(CurrentState is Character.DefeatedState) return hitResult;

				// Being knocked down will lead to we will be fully dead when landed on ground
				if(OnGround) 
				{
					// On the ground, defeat is immediate, face down when pendingHitBehind is set.
					// In the air we are knocked down by lastHitBy instead.
					if(pendingHitBehind)
						SetState<Character.DefeatedFaceDownState>(updateContext);
					else		// default of course
						SetState<Character.DefeatedState>(updateContext);
				}
				else KnockDown(updateContext, lastHitBy); 
			}

			// Rumble only reaches player-controlled characters that took a real hit and are now
			// ragdolling or being knocked down.
			if(isAlive && (ragdoll || CurrentState is Character.IAmBeingKnockedDown) && hitResult)
			{
				// rumble on actual hit
				PlayerController p = controller as PlayerController;
				if(p != null) p.RumbleOnHit();
			}

			return hitResult;
		}

		/// <summary>
		/// Helper function. Set <paramref name="match"/> to true if symbol is around.
		/// Return true if symbol is around but want to protect from this move. 
		/// </summary>
		protected static bool TriggerHelper(string symbol, List<string> triggers, 
			ref bool match, bool protect)
		{
			// Example: with protect true and KnockDown present, match becomes true but the call
			// returns false. The effect is skipped, and ApplyCombatEffect calls
			// ProtectFromLazyHits at its end.
			if(triggers.Contains(symbol))
			{
				match = true;
				return !protect;
			}
			return false;
		}

		/// <summary>
		/// Maps each reaction trigger on the hit frame to a state change. Every block is checked in
		/// turn, so several can fire and the last SetState wins. When ShouldProtectFromLazyHits is
		/// true, every matched trigger is suppressed, ground-only ones included.
		/// </summary>
		public virtual void ApplyCombatEffect(Actor attacker, UpdateContext updateContext, 
			List<string> triggers)
		{
			if(triggers == null || triggers.Count == 0) return;

			bool protect = ShouldProtectFromLazyHits(updateContext);
			
			bool matched = false;

			if(TriggerHelper(Symbols.KnockDown, triggers, ref matched, protect))
			{
				// The full-nelson check keeps a held victim from ragdolling, but the knockdown
				// itself still happens.
				if(!(CurrentState is Character.IAmBeingFullNelsoned))
				{
					StartRagDoll();
				}
				KnockDown(updateContext, attacker);
			}
			
			if(TriggerHelper(Symbols.KnockDownBehind, triggers, ref matched, protect))
			{
				if(!(CurrentState is Character.IAmBeingFullNelsoned))
				{
					StartRagDoll();
				}
				// pendingHitBehind is set before KnockDown, so a death during the fall picks the
				// face-down defeat. Facing flips after the knockdown state is entered.
				pendingHitBehind = true;
				KnockDown(updateContext, attacker);
				facingLeft = !facingLeft;
			}

			if(TriggerHelper(Symbols.KoPunch, triggers, ref matched, protect))
			{
				SetState<KoPunchState>(updateContext);
			}

			if(TriggerHelper(Symbols.KnockUp, triggers, ref matched, protect))
			{
				StartRagDoll();
				SetState<KnockDownState>(updateContext);
			}

			if(TriggerHelper(Symbols.Tossup, triggers, ref matched, protect)) // was thrown up in the air
			{
				StartRagDoll();
				SetState<TossupVictimState>(updateContext);
				// The toss-up animation starts at frame 6 instead of its first frame.
				currentAnimation.frame = 6;
			}

			if(TriggerHelper(Symbols.SpinningFall, triggers, ref matched, protect)) // spinning fall
			{
				SetState<SpinningFallState>(updateContext);
			}

			if(TriggerHelper(Symbols.Stun, triggers, ref matched, protect))
			{
				// A poop stun credits the causing player's achievement first; a victim with no
				// health is then knocked down instead of stunned.
				if(attacker is Poop || attacker is PoopPile)
				{
					if(updateContext.achievementTracker != null)
					{
						updateContext.achievementTracker.RegisterPoopStun(((ICausedByPlayer)attacker).PlayerIndex);
					}
				}

				if(HasNoHealth) KnockDown(updateContext, attacker);
				else Stun(updateContext);
			}

			if(TriggerHelper(Symbols.Headbutted, triggers, ref matched, protect)) // face smash
			{
				SetState<HeadbuttedState>(updateContext);
			}

			if(TriggerHelper(Symbols.FaceSmashed, triggers, ref matched, protect))
			{
				SetState<FaceSmashedState>(updateContext);
			}

			if(TriggerHelper(Symbols.Tripped, triggers, ref matched, protect))
			{
				SetState<TrippedState>(updateContext);
			}
			
			if(TriggerHelper(Symbols.Clotheslined, triggers, ref matched, protect))
			{
				SetState<ClotheslinedState>(updateContext);
			}

			if(TriggerHelper(Symbols.BlownBack, triggers, ref matched, protect) ||
				TriggerHelper(Symbols.BlownBackBehind, triggers, ref matched, protect))
			{
				StartRagDoll();
				SetState<BlownBackState>(updateContext);
			}

			if(TriggerHelper(Symbols.FireDamage, triggers, ref matched, protect))
			{
				StartRagDoll();
				SetState<FireDamageState>(updateContext);
			}
			
			if(TriggerHelper(Symbols.Electrocute, triggers, ref matched, protect))
			{
				StartRagDoll();
				SetState<ElectrocuteState>(updateContext);
			}

			if(TriggerHelper(Symbols.Twist, triggers, ref matched, protect)) // Spin in place (whip effect)
			{
				SetState<TwistState>(updateContext);
			}

			if(TriggerHelper(Symbols.NitrogenToss, triggers, ref matched, protect))
			{
				SetState<NitrogenVictimState>(updateContext);
			}

			if(TriggerHelper(Symbols.BackFlip, triggers, ref matched, protect)) // back flip (spin in air and hit ground)
			{
				// TimeFlux and RocketCut only matter together with BackFlip. They go through the
				// same helper, so protection suppresses them too.
				if(TriggerHelper(Symbols.TimeFlux, triggers, ref matched, protect))
				{
					SetState<TimeFluxBackFlipState>(updateContext);
				}
				else
				{
					SetState<BackFlipState>(updateContext);
					if(TriggerHelper(Symbols.RocketCut, triggers, ref matched, protect))
					{
						// Replaces the vertical velocity that BackFlipState set on entry.
						velocityY = new PackedVelocity(0x0C00);
					}
				}
			}

			if(TriggerHelper(Symbols.DodgeBallSpike, triggers, ref matched, protect))
			{
				// A dodge-ball spike reuses BackFlipState, with fixed horizontal and vertical
				// velocities set after entering it.
				SetState<BackFlipState>(updateContext);
				velocityX = new PackedVelocity(0x0800);
				velocityY = new PackedVelocity(0x0800);
			}

			if(TriggerHelper(Symbols.ClearEffect, triggers, ref matched, protect) &&
				attacker is Character)
			{
				Character otherCharacter = (Character)attacker;
				// Raises both fighters' impactTimer to at least 8 without shortening a longer
				// timer.
				otherCharacter.impactTimer = Math.Max(otherCharacter.impactTimer, (byte)8);
				this.impactTimer = Math.Max(this.impactTimer, (byte)8);
			}

			if(OnGround)
			{
				// These three reactions only apply while on the ground, and HitHeavy changes only
				// the animation, not the state.
				if(TriggerHelper(Symbols.Uppercutted, triggers, ref matched, protect)) // was uppercutted
				{
					if(HasNoHealth) KnockDown(updateContext, attacker);
					else SetState<UppercuttedState>(updateContext);
				}
				
				if(TriggerHelper(Symbols.BelowTheBelt, triggers, ref matched, protect))
				{
					if(HasNoHealth) KnockDown(updateContext, attacker);
					else SetState<BelowTheBeltState>(updateContext);
				}
				
				if(TriggerHelper(Symbols.HitHeavy, triggers, ref matched, protect))
				{
					SetAnimation(new TagSet(Symbols.HitHeavy), updateContext);
				}
			}

			// With protect, ProtectFromLazyHits runs and nothing is credited. Otherwise a
			// character attacker is credited with a knockdown only if this character ended up in
			// KnockDownState.
			if(matched)
				if(protect)
				{
					ProtectFromLazyHits(updateContext);
					return;
				}
				else if(attacker is Character && CurrentState is KnockDownState)
				{
					((Character)attacker).TrackKnockDowns(updateContext);
				}
		}
		
		#endregion

		#region Generic Attack State

		/// <summary>
		/// Entering an attack drops anything held. A held character gets pendingHitDamage set to
		/// -999 before release, and then the animation restarts on the state's symbol.
		/// </summary>
		protected void State_Attack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			AttackState attackState = (AttackState) CurrentState;

			Actor carrying = HeldActor;

			if(carrying != null)
			{
				Character carryingAsCharacter = carrying as Character;
				if(carryingAsCharacter != null)
				{
					carryingAsCharacter.pendingHitDamage = -999;
				}

				ReleaseHoldOn(updateContext, carrying);
			}

			ResetAnimation(updateContext, attackState.Symbol);
		} 

		protected void State_Attack_Update(UpdateContext updateContext)
		{
			AttackState attackState = (AttackState) CurrentState;
			// Hits are tested before movement, so this frame is checked at the position before
			// falling. A successful fall replacement returns early and skips the animation-done
			// check.
			TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits, attackState.DownedHitsOnly);

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity && 
				TryReplaceWithFall(updateContext)) return;
			
			if(currentAnimation.Done)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		protected void State_Attack_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			AttackTriggers(triggers, updateContext);
		}
		
		private void AttackTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// Either clear trigger resets the attack state here. Only ClearEffect also raises
			// impact timers in ApplyCombatEffect.
			if(triggers.Contains(Symbols.ClearEffect) || triggers.Contains(Symbols.ClearEffectNoImpact))
			{
				ResetAttackState();
			}

			if(triggers.Contains(Symbols.Shake) && OnGround)
			{
				updateContext.ScreenShake();
			}

			if(triggers.Contains(Symbols.GroundSmash) && OnGround)
			{
				updateContext.GroundThumpScreenShake();
			}

			// A successful FreeFall replacement returns, so Walk, EarlyOut and EarlyOutCancel on
			// the same frame are ignored.
			if(triggers.Contains(Symbols.FreeFall) && 
				TryReplaceWithFall(updateContext)) return; 

			if(triggers.Contains(Symbols.Walk))
			{
				ForceWalk();
			}

			// EarlyOut only cuts the attack short once haveDoneDamage is set.
			if(triggers.Contains(Symbols.EarlyOut) && haveDoneDamage)
			{
				EarlyOutAndTryGoToMove(updateContext);
			}

			if(triggers.Contains(Symbols.EarlyOutCancel))
			{
				specialTimer = 0;
			}
		}

		protected void State_Attack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			ResetAttackState();
		}

		#endregion

		#region RunningAttack

		protected void State_RunningAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Running attacks enter through the shared slide helper using the state's own symbol.
			SlideStopWithAnimation(updateContext, (RunningAttackState) CurrentState);
		}

		/// <summary>
		/// Restarts the animation with walking forced, and starts a slide from the run slide
		/// velocity when the state asks for it. A non-null symbol replaces the state's animation
		/// symbol.
		/// </summary>
		protected void SlideStopWithAnimation(UpdateContext updateContext, RunningAttackState runningAttackState, string symbol = null)
		{
			ForceWalk();

			ResetAnimation(updateContext, symbol ?? runningAttackState.Symbol);

			if(runningAttackState.SlideStop)
			{
				StartSlideFrom(GetMoveRate().GetRunSlideVelocity256());
			}
		}

		protected void State_RunningAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Forces walking, then runs the shared end handler, which resets the attack state.
			ForceWalk();
			State_Attack_EndState(updateContext, nextState);
		}

		#endregion

		#region AirAttack

		protected void State_AirAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Air attacks only restart the animation on entry; movement is handled by the update.
			ResetAnimation(updateContext, ((AttackState) CurrentState).Symbol);
		}

		protected void State_AirAttack_Update(UpdateContext updateContext)
		{
			AirAttackState attackState = (AirAttackState) CurrentState;

			// Touching the ground ends any air attack at once, before gravity or hit tests run.
			if(OnGround)
			{
				// Hit ground
				SetState<LandingState>(updateContext);
			}
			else
			{
				if(attackState.ApplyHorizontalMotion)
				{
					MoveHorizontalByInput(updateContext, movement);
				}

				// The gravity argument is -46 after a user jump and -40 otherwise. Movement and
				// gravity come before the hit test, so hits use the updated position.
				if(attackState.ApplyGravity) MoveTryFallToGround(updateContext, didUserJump ? -46 : -40);

				TryHitSomethingInAir(updateContext, attackState.AllowDownedHits);

				// Only air attacks without gravity end on animation completion while airborne; the
				// others end by landing.
				if(!attackState.ApplyGravity && currentAnimation.Done) // Just went up and now down
				{
					GoToGeneralState(updateContext);
				}
			}
		}

		protected void State_AirAttack_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);
		}
		#endregion

		#region SpecialAttack

		protected void State_SpecialAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The state is read through IAmASpecialAttack, not AttackState, to get the symbol.
			ResetAnimation(updateContext, ((IAmASpecialAttack) CurrentState).Symbol);
		}

		protected void State_SpecialAttack_Update(UpdateContext updateContext)
		{
			AttackState attackState = (AttackState) CurrentState;

			// Each tick whose hit test returns true counts as a landed special.
			if(TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits))
			{
				TrackSpecialsLanded(updateContext);
			}

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity && 
				TryReplaceWithFall(updateContext)) return;
			
			if(currentAnimation.Done)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		protected void State_SpecialAirAttack_BeginState(UpdateContext updateContex, StateProvider.State previousState)
		{
			SpecialAirAttackState attackState = (SpecialAirAttackState)CurrentState;
			ResetAnimation(updateContex, attackState.Symbol);
			// Without gravity, vertical velocity carried in from the previous state is dropped.
			if (!attackState.ApplyGravity)
				velocityY.Reset();
		}

		protected void State_SecondaryAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SecondaryAttackState attackState = (SecondaryAttackState) CurrentState;
			ResetAnimation(updateContext, attackState.Symbol);
		}

		protected void State_SecondaryAttack_Update(UpdateContext updateContext)
		{
			SecondaryAttackState attackState = (SecondaryAttackState) CurrentState;
			TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits);

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity && 
				TryReplaceWithFall(updateContext)) return;

			if(currentAnimation.Done)
			{
				// The swap runs before the state change, so the general state sees the corrected
				// facing.
				if(attackState.ReverseAfterCompleting)
				{
					// The animation has changed our direction, so we need
					// to correct that when we're done.
					facingLeft = !facingLeft;
				}
				
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}
		#endregion


		#region Splits

		// SplitStart

		private void State_Split_Update(UpdateContext updateContext)
		{
			// Split states hand over to the state registered for FallingSymbol through
			// _DirectlySetState once the animation finishes. The start state does no hit testing.
			Character.SplitState attackState = (Character.SplitState) CurrentState;

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);

			if(this.currentAnimation.Done)
			{
				StateProvider.State nextState = GetStateBySymbol(attackState.FallingSymbol); 
				this._DirectlySetState(nextState, updateContext);
			}
		}

		// SplitAttack

		protected void State_SplitAttack_Update(UpdateContext updateContext)
		{
			// Same handover as the split start, with a hit test first and an early return on a
			// successful fall replacement.
			Character.SplitAttackState attackState = (Character.SplitAttackState) CurrentState;
			TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits);

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity &&
				TryReplaceWithFall(updateContext)) return;
			
			if(this.currentAnimation.Done)
			{
				StateProvider.State nextState = GetStateBySymbol(attackState.FallingSymbol); 
				this._DirectlySetState(nextState, updateContext);
			}
		}

		/// <summary>
		/// Split attack states leave the attack state untouched on exit, unlike
		/// State_Attack_EndState, which resets it.
		/// </summary>
		private void State_SplitAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
		}

		// SplitRunningAttack

		private void State_SplitRunningAttack_Update(UpdateContext updateContext)
		{
			// The running variant forces walking before handing over to the falling state.
			SplitRunningAttackState attackState = (SplitRunningAttackState) CurrentState;
			TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits);

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity && 
				TryReplaceWithFall(updateContext)) return;
			
			if(this.currentAnimation.Done)
			{
				ForceWalk();
				StateProvider.State nextState = GetStateBySymbol(attackState.FallingSymbol); 
				this._DirectlySetState(nextState, updateContext);
			}
		}

		private void State_SplitRunningAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
		}

		// SplitSpecialAttack

		protected void State_SplitSpecialAttack_Update(UpdateContext updateContext)
		{
			// The state is read through IAmASplitAttackStart, and landed specials are counted as
			// in State_SpecialAttack_Update.
			Character.IAmASplitAttackStart attackState = (Character.IAmASplitAttackStart) CurrentState;

			if(TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits))
			{
				TrackSpecialsLanded(updateContext);
			}

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity &&
				TryReplaceWithFall(updateContext)) return;
			
			if(this.currentAnimation.Done)
			{
				StateProvider.State nextState = GetStateBySymbol(attackState.FallingSymbol); 
				this._DirectlySetState(nextState, updateContext);
			}
		}

		protected void State_SplitSpecialAttack_EndState(UpdateContext updateContext, StateProvider.State nextState) {
		}

		// SplitSpecialRunningAttack

		private void State_SplitSpecialRunningAttack_Update(UpdateContext updateContext)
		{
			// Combines the running and split handover: hit test, gravity, fall check, then forced
			// walking before the FallingSymbol state.
			SplitSpecialRunningAttackState attackState = (SplitSpecialRunningAttackState) CurrentState;
			TryHitSomething(updateContext, CurrentFrame.triggers, attackState.AllowDownedHits);

			if(attackState.ApplyGravity) MoveTryFallToGround(updateContext);
			if(attackState.InterruptedByGravity && 
				TryReplaceWithFall(updateContext)) return;
			
			if(this.currentAnimation.Done)
			{
				ForceWalk();

				StateProvider.State nextState = GetStateBySymbol(attackState.FallingSymbol); 
				this._DirectlySetState(nextState, updateContext);
			}
		}

		private void State_SplitSpecialRunningAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
		}

		// SplitFallAttack

		protected void State_SplitFallAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Sets the animation with SetAnimation rather than ResetAnimation and clears vertical
			// velocity. It also sets didUserJump, the flag State_AirAttack_Update reads to pick
			// its gravity argument.
			SplitFallAttackState attackState = (SplitFallAttackState) CurrentState;
			SetAnimation(new TagSet(attackState.Symbol), updateContext);
			velocityY.Reset();
			didUserJump = true; 
		}
		#endregion
	}
}
