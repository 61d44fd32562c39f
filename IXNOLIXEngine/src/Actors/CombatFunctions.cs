/*
 * Extension methods that test an attacking actor's Attack mask against every actor in
 * updateContext.GameState.actors and deliver impacts to the actors it overlaps. Both methods skip
 * the attacker itself, actors outside the attack Z range, actors whose current frame carries the
 * Invincible trigger, and actors already in the caller's hitByContinuousEffect list. For each
 * remaining actor, they check its type and test its Hit mask for collision. The list is owned by
 * the caller and only grows here, so each victim is struck at most once until the caller clears
 * it. TryHitSomething also credits damage and combo to the owning Character.
 */
using System;
using System.Collections.Generic;

using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public static class CombatFunctions
    {
        /// <summary>
        /// Reads the attack mask with GetMask and does not check for an Attack trigger on the
        /// current frame. A victim joins the list only when TryTakeImpact returns true, so a
        /// refused impact can be retried on the next call. An actor that is both IHittable and
        /// Character passes through both blocks: first with the final argument true, then with
        /// false.
        /// </summary>
        public static void TryHitCharacter(this Actor @this, UpdateContext updateContext, Character owner, // invoker of attack acting on Character
                                           short damage, List<Actor> hitByContinuousEffect)
        {
            TransformedMaskData attacksrHitter = @this.GetMask(Symbols.Attack);
            foreach (Actor victim in updateContext.GameState.actors)
            {
                // Z range here is asked of the victim relative to the attacker. TryHitSomething
                // flips this direction for large objects.
                if (@this == victim || !victim.IsInAttackZRangeOf(@this))
                continue;

                if (victim.CurrentFrame.triggers != null && 
                        victim.CurrentFrame.triggers.Contains(Symbols.Invincible))
                    continue;

                if (hitByContinuousEffect.Contains(victim))
                    continue;

                // Try to hit objects
                IHittable chr1 = victim as IHittable;
                if (chr1 != null)
                {
                    TransformedMaskData hittee = victim.GetMask(Symbols.Hit);
                    if (attacksrHitter.CollidesWith(hittee))
                    {
                        // Objects pass true as the last argument; the character block below passes
                        // false for the same call.
                        if ((chr1.TryTakeImpact(updateContext, @this.CurrentFrame.triggers, attacksrHitter, 
					hittee, @this, damage, true)))
                        {
                            hitByContinuousEffect.Add(victim);
                        }
                    }
                }

                // Try to hit characters
                Character chr2 = victim as Character;
                if (chr2 != null)
                {
                    // Stunned characters, characters that are not targets for the owner, and
                    // downed characters are never hit here. Because owner goes to IsTargetFor
                    // directly, it is expected to be a real Character.
                    if (chr2.CurrentState is Character.StunnedState)
                        continue;
                 
                    if (!chr2.IsTargetFor(owner, updateContext))
                        continue;

                    if (chr2.CurrentState is Character.IAmDowned)
                        continue;

                    TransformedMaskData hittee = victim.GetMask(Symbols.Hit);
                    if (attacksrHitter.CollidesWith(hittee))
                    {
                        if ((chr2.TryTakeImpact(updateContext, @this.CurrentFrame.triggers, attacksrHitter, 
						    hittee, @this, damage, false)))
                        {
                            hitByContinuousEffect.Add(chr2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once unless the current frame has the Attack trigger, so it is safe to call
        /// every update. Unlike TryHitCharacter, a colliding victim is added to the list, and to
        /// owner's list when owner is not null, before TryTakeImpact runs. It is therefore marked
        /// as hit even when the impact is refused. The defaults exclude downed characters and allow
        /// hits on characters getting up.
        /// </summary>
        public static void TryHitSomething(this Actor @this, UpdateContext updateContext, Character owner,
                                           short damage, List<Actor> hitByContinuousEffect, 
                                           bool attackerIsLargeObject = false,
                                           bool allowDownedHits = false, bool allowGetUpHits = true)
        {
            if (@this.CurrentFrame.triggers == null || !@this.CurrentFrame.triggers.Contains(Symbols.Attack))
                return;

            TransformedMaskData attacksrHitter = @this.GetOwnMask(Symbols.Attack);
            foreach (Actor victim in updateContext.GameState.actors)
            {
                if (@this == victim
                    || hitByContinuousEffect.Contains(victim))
                    continue;
                
                // For a large attacker, the range test is asked from the attacker's side instead
                // of the victim's.
                if (attackerIsLargeObject)
                {
                    if (!@this.IsInAttackZRangeOf(victim))
                        continue;
                }
                else if (!victim.IsInAttackZRangeOf(@this))
                    continue;

                if (victim.CurrentFrame.triggers != null && 
                        victim.CurrentFrame.triggers.Contains(Symbols.Invincible))
                    continue;

                // Prevents a large attacker from hitting the actors stacked on it.
                if (attackerIsLargeObject)
                {
                    bool foundWhipple = false;
                    // The loop has no break. The flag ends true if any stack child of the attacker
                    // is this victim.
                    foreach (Actor attackrChild in updateContext.physics.GetStackChildren(@this))
                    {
                        if (victim == attackrChild)
                            foundWhipple = true;
                    }

                    if (foundWhipple)
                        continue;
                }

                // Try to hit objects
                IHittable chr1 = victim as IHittable;
                
                // Objects must also accept the attacker itself, not the owner, as a valid target.
                if (chr1 != null && chr1.IsTargetFor(@this, updateContext))
                {
                    TransformedMaskData hittee = victim.GetMask(Symbols.Hit);
                    if (attacksrHitter.CollidesWith(hittee))
                    {
                        hitByContinuousEffect.Add(victim);
                        if (owner != null)
                            owner.hitByContinuousEffect.Add(victim);
                        if ((chr1.TryTakeImpact(updateContext, @this.CurrentFrame.triggers, attacksrHitter, hittee, 
					@this, damage, true)) && owner != null)
                        {
                            // Damage and combo are credited only when the impact is accepted and
                            // an owner exists. Cyclist passes a null owner, so its hits credit no
                            // one.
                            owner.TrackDamageDealt(updateContext, damage);
                            owner.IncrementComboCounter(updateContext);
                        }
                    }
                }

                // Try to hit projectiles
                Projectile projectile = victim as Projectile;
                if (projectile != null)
                {
                    TransformedMaskData hittee = victim.GetMask(Symbols.Hit);
                    if (attacksrHitter.CollidesWith(hittee))
                    {
                        hitByContinuousEffect.Add(projectile);
                        if (owner != null)
                            owner.hitByContinuousEffect.Add(projectile);
                        // Projectiles get OnHit on collision. No damage value is passed to them.
                        projectile.OnHit(updateContext);
                    }
                }

                // Try to hit other weapons
                Weapon weapon = victim as Weapon;
                if (weapon != null)
                {
                    TransformedMaskData hittee = victim.GetMask(Symbols.Hit);
                    if (attacksrHitter.CollidesWith(hittee))
                    {
                        // A weapon takes an impact only when there is an owner to credit. It is
                        // added to the list either way, so an ownerless attack skips it on later
                        // calls.
                        if (owner != null)
                            weapon.TryTakeImpact(updateContext, owner);

                        hitByContinuousEffect.Add(victim);
                    }
                }

                // Try to hit characters
                Character chr2 = victim as Character;
                // The owner can never be hit by its own attack. With a null owner, the IsTargetFor
                // check below is skipped and any character can be hit.
                if (chr2 != null && chr2 != owner)
                {
                    if (owner != null && !chr2.IsTargetFor(owner, updateContext))
                        continue;

                    if (chr2.IsDefeated)
                        continue;

                    if (!allowDownedHits && chr2.CurrentState is Character.IAmDowned)
                        continue;

                    if (!allowGetUpHits && chr2.CurrentState is Character.IAmGettingUp)
                        continue;

                    TransformedMaskData hittee = victim.GetMask(Symbols.Hit);
                    if (attacksrHitter.CollidesWith(hittee))
                    {
                        hitByContinuousEffect.Add(chr2);
                        if (owner != null)
                            owner.hitByContinuousEffect.Add(chr2);

                        if ((chr2.TryTakeImpact(updateContext, @this.currentAnimation.CurrentFrame.triggers, attacksrHitter,
                            hittee, @this, damage, true)) && owner != null)
                        {
                            owner.TrackDamageDealt(updateContext, damage);
                            owner.IncrementComboCounter(updateContext);
                        }
                    }
                }
            }
        }
    }
}
