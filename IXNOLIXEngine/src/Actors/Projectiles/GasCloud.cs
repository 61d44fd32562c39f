/*
 * Defines a gas cloud combat effect that deals 1 damage to what it touches while its animation
 * plays, then destroys itself and reports completion. Each update ticks the animation and, until
 * the animation is done, tests every other actor in Z range against the cloud's hit mask. Struck
 * actors are recorded in the grenade's hitByContinuousEffect list, which is shared with the
 * grenade that made the cloud. An actor is not struck again while it stays in that list. The three
 * cop kinds shown here and agents are never hit through the character path.
 */
using System.Linq;
using Pixel3D;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Props;
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class GasCloud : CombatEffect
    {
        Weapons.GasGrenade grenade; 

        public GasCloud(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Weapons.GasGrenade grenade, Position position, bool facingLeft)
            : base(updateContext.Definitions.gasCloud, owner, damageSource)
        {
            this.grenade = grenade;
            this.position = position;
            this.facingLeft = facingLeft;
            SetAnimation(new TagSet(Symbols.GasCloud), updateContext);
        }

        public override short GetDamage(UpdateContext updateContext)
        {
            return 1;
        }

        public override void Update(UpdateContext updateContext)
        {
            TickAnimation(updateContext);
            if(currentAnimation.Done)
            {
                updateContext.Destroy(this);
                // OnEffectCompleted runs after Destroy has been requested, in the same update.
                OnEffectCompleted();
            }
            else
            {
                TryHitSomething(updateContext);
            }
        }
        private static bool IsTargetFor(Character character)
        {
            //  Do not target police or agents
            return !(
                character is FistCop ||
                character is GasCop ||
                character is BatonCop ||

                (character is Agent));
        }

        private void TryHitSomething(UpdateContext updateContext)
        {
            TransformedMaskData ownMask = GetOwnMask(Symbols.Hit);
            foreach (Actor otherActor in updateContext.GameState.actors)
            {
                if (otherActor != this && otherActor.IsInAttackZRangeOf(this) && !grenade.hitByContinuousEffect.Contains(otherActor))
                {
                    // Actors whose current frame carries the Invincible trigger are skipped before
                    // either hit path is tried.
                    if (otherActor.CurrentFrame.triggers != null && otherActor.CurrentFrame.triggers.Contains(Symbols.Invincible)) continue;

                    TransformedMaskData otherMask = otherActor.GetMask(Symbols.Hit);
                    IHittable hittable = otherActor as IHittable;
                    // Hit hittable stuff
                    if (hittable != null && hittable.TryTakeImpact(updateContext, CurrentFrame.triggers, ownMask, otherMask, this, 1, true))
                    {
                        grenade.hitByContinuousEffect.Add(otherActor);
                        if (Owner != null) Owner.TrackDamageDealt(updateContext, 1);
                    }

                    Character otherCharacter = otherActor as Character;
                    // Hit character stuff
                    if (otherCharacter != null && IsTargetFor(otherCharacter) && !(otherCharacter.CurrentState is Ambulator.ICantBeHit) && !otherCharacter.IsInvincible(updateContext, 180) && !(otherCharacter.CurrentState is Character.IAmDowned))
                    {
                        // Characters must pass this mask overlap check, as well as the
                        // IsInvincible(180) and state checks above, before the impact is
                        // attempted.
                        if (!ownMask.CollidesWith(otherMask)) continue;

                        // Other is Character, this all applies
                        if (otherCharacter.TryTakeImpact(updateContext, currentAnimation.CurrentFrame.triggers, ownMask, otherMask, this, 1, false))
                        {
                            grenade.hitByContinuousEffect.Add(otherActor);
                            if (Owner != null) Owner.TrackDamageDealt(updateContext, 1);
                        }
                    }

                }
            }
        }
    }

}
