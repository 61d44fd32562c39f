/*
 * A small flying effect spawned by a character. It waits near its owner, can home in on the
 * nearest viable target, and damages what it touches on frames marked with the Attack trigger.
 * Idle waits while the owner exists; Leaving drifts off and is destroyed; Seeking homes in for up
 * to 300 frames; Defeated plays a final animation while still hitting, then destroys the cherub.
 * Any impact it takes, or any hit it lands while seeking, moves it to Defeated, and a list of
 * actors already hit keeps it from damaging the same actor twice.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class Cherub : Actor, IHittable, IDamageSource
    {
        /// <summary>
        /// The character that spawned it. The owner is excluded from hits, supplies the damage
        /// value and is credited with the damage dealt.
        /// </summary>
        public Character owner;
        private int seekingStarted;
        /// <summary>
        /// Actors already hit by this cherub; later hits skip them for the rest of its life.
        /// </summary>
        private readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public StateProvider.State DamageSource { get; private set; }

        public Cherub(AnimationSet animationSet) : base(animationSet)
        {
            
        }

        public Cherub(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext, false);
        }


        public static Cherub Create(UpdateContext updateContext,Character owner, StateProvider.State damageSource)
        {
            var animationSet = updateContext.GameState.definitions.cherub;
            var cherub = new Cherub(animationSet)
            {
                position = new Position(owner.position.X + (owner.facingLeft ? 15 : -15), owner.position.Y + 30, owner.position.Z), owner = owner, facingLeft = owner.facingLeft,
                DamageSource = damageSource
            };

            cherub.SetState<IdleState>(updateContext, false);

            return cherub;
        }

        protected class IdleState : StateProvider.State
        { }
        protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(GetTagSet(updateContext), updateContext);
        }

        protected void State_Idle_Update(UpdateContext updateContext)
        {
            // Once the owner is no longer among the game's actors, the cherub leaves instead of
            // staying idle.
            if (!updateContext.GameState.actors.Contains(owner))
            {
                SetState<LeavingState>(updateContext, false);
            }
        }
        protected void State_Defeated_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            var tagSet = new TagSet(GetTagSet(updateContext),Symbols.Defeated);
            SetAnimation(tagSet, updateContext);
        }
        protected void State_Defeated_Update(UpdateContext updateContext)
        {
            // The defeat animation can still do damage on its Attack frames until it finishes.
            TryHitSomething(updateContext);
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        protected class DefeatedState : StateProvider.State
        { }
        protected class LeavingState : StateProvider.State
        { }

        protected void State_Leaving_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(GetTagSet(updateContext), updateContext);
        }

        protected void State_Leaving_Update(UpdateContext updateContext)
        {
            // It rises one unit per tick and is destroyed once Y passes 2048.
            position.Y += 1;
            if (position.Y > 2048)
            {
                updateContext.Destroy(this);
            }

            // X steps along the facing direction only on even frames, so sideways moves happen
            // half as often as the climb.
            if (updateContext.GameState.frameCounter %2==0)
            {
                position.X += DirectionX;
            }
        }

        public class SeekingState : StateProvider.State
        { }

        protected void State_Seeking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            seekingStarted = updateContext.GameState.frameCounter;
            SetAnimation(GetTagSet(updateContext), updateContext);
        }

        protected void State_Seeking_Update(UpdateContext updateContext)
        {
            var v = Position.Zero;
            var physicsInfo = new CharacterPhysicsInfo(animationSet, this);

            // Touching the ground ends seeking at once.
            if (CharacterPhysics.OnGround(ref physicsInfo, updateContext.physics, position))
            {
                SetState<DefeatedState>(updateContext, false);
                return;
            }
            Character target;

            // After 300 frames of seeking, or when there is no viable target, it moves one step
            // along its facing and subtracts one from Y each tick.
            if (updateContext.TimeElapsed(seekingStarted, 300))
            {
                v.X = this.DirectionX;
                v.Y = -1;
            }
            else if ((target = NavigationHelpers.GetClosestViableTarget(owner, updateContext, false, false)) == null)
            {
                v.X = this.DirectionX;
                v.Y = -1;
            }
            else
            {
                // Otherwise each axis steps by one toward the target and stays put on any axis
                // where the two already match. For example, a target at X 40 and a cherub at X 50
                // give v.X of -1. Z is never changed.
                if (target.position.X > this.position.X)
                {
                    v.X = 1;
                }
                else if (target.position.X < this.position.X)
                {
                    v.X = -1;
                }
                if (target.position.Y > this.position.Y)
                {
                    v.Y = 1;
                }
                else if (target.position.Y < this.position.Y)
                {
                    v.Y = -1;
                }
            }
            CharacterPhysics.TryMove(ref physicsInfo, updateContext.physics, v, false, ref position, false);
            // Landing a hit while seeking sends the cherub to the defeated state.
            if (this.TryHitSomething(updateContext))
            {
                SetState<DefeatedState>(updateContext, false);
            }
        }

        private TagSet GetTagSet(UpdateContext updateContext)
        {
            // Ether owners and non-hero owners use the SpawnEnemy animations; hero owners use the
            // untagged ones.
            return owner is Bosses.Ether ? new TagSet(Symbols.SpawnEnemy) : (updateContext.Definitions.IsHero(owner.animationSet) ? new TagSet() : new TagSet(Symbols.SpawnEnemy));
        }

        public bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            // Every actor may target a cherub.
            return true;
        }


        public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // Any incoming impact defeats the cherub and is always reported as taken, whatever the
            // damage.
            SetState<DefeatedState>(updateContext, false);
            return true;
        }

        private bool TryHitSomething(UpdateContext updateContext)
        {
            // Only frames carrying the Attack trigger can hit.
            if (this.CurrentFrame.triggers == null || !this.CurrentFrame.triggers.Contains(Symbols.Attack))
            {
                return false;
            }
            var ownHit = this.GetOwnMask(Symbols.Hit);
            foreach (var actor in updateContext.GameState.actors)
            {
                if (actor != this && owner != actor) //hit something
                {
                    if (actor.IsInAttackZRangeOf(this)) //in the same z
                    {
                        if (!hitByContinuousEffect.Contains(actor)) // was not hit by this effect before
                        {
                            if (actor.CurrentFrame.triggers == null || !actor.CurrentFrame.triggers.Contains(Symbols.Invincible))
                            {
                                // Damage comes from the owner's projectile base damage, or 0 when
                                // there is no owner.
                                short dammage = owner != null ? owner.GetProjectileBaseDamage(this, updateContext) : (short)0;


                                // Hittable actors receive an impact when the masks collide, and
                                // are recorded as hit only when there is an owner.
                                var otherHittable = actor as IHittable;
                                if (otherHittable != null)
                                {
                                    var hurtMask = actor.GetMask(Symbols.Hit);
                                    if (ownHit.CollidesWith(hurtMask))
                                    {
                                        if (otherHittable.TryTakeImpact(updateContext, CurrentFrame.triggers, ownHit, hurtMask, this, dammage, true))
                                        {
                                            if (owner != null)
                                            {
                                                hitByContinuousEffect.Add(actor);
                                                owner.TrackDamageDealt(updateContext, dammage);
                                            }
                                        }
                                    }
                                }

                                var c = actor as Character;
                                // Characters the owner can target that are not downed take damage
                                // when the masks collide. On success they also get combat effects
                                // from the current frame's triggers.
                                if (c != null && c.IsTargetFor(owner, updateContext))
                                {
                                    if (!(c.CurrentState is Character.IAmDowned))
                                    {
                                        var hurtMask = actor.GetMask(Symbols.Hit);
                                        if (ownHit.CollidesWith(hurtMask))
                                        {
                                            if (c.TryTakeDamage(updateContext, false, false, dammage, 0, this, null))
                                            {
                                                hitByContinuousEffect.Add(c);
                                                c.ApplyCombatEffect(this, updateContext, this.CurrentFrame.triggers);
                                                if (owner != null)
                                                {
                                                    owner.TrackDamageDealt(updateContext, dammage);
                                                }
                                            }
                                            // The first character whose masks collide ends the
                                            // scan with true even if the damage was refused, so
                                            // one call hits at most one character.
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

    }
}
