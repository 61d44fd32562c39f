/*
 * Straight-flying shots and their shared hit logic. A Projectile starts in IdleState and moves
 * speedX units per tick in the direction it faces. After the base update, Update scans every actor
 * for an overlap between its attack mask and their hit masks. A hit, or running into a wall, sends
 * it to HitState, which plays the hit animation, flips its facing and destroys it when that
 * animation is done. hitByContinuousEffect holds actors already struck and is cleared on leaving
 * either state. Damage comes from the owning Character when there is one.
 * GetPredictionForProjectile writes the shot's future attack masks into a danger buffer, which
 * dodging code can read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public abstract class Projectile : Actor, IHittable, IDodgableActor, IDamageSource
    {
        /// <summary>
        /// Distance per tick along X. Both State_Idle_Update and GetPredictionForProjectile use it,
        /// so the predicted path matches the real one.
        /// </summary>
        public const int speedX = 3;
        /// <summary>
        /// The shooter. TryHitSomething never hits it, and a Character owner supplies the damage
        /// and receives combo credit. Projectiles with the same owner are not targets for each
        /// other.
        /// </summary>
        protected Actor owner;

        public Character Owner
        {
            get { return this.owner as Character; }
        }

        public StateProvider.State DamageSource { get; protected set; }

        /// <summary>
        /// Actors already struck in the current state. TryHitSomething skips them, so an overlap
        /// lasting several ticks lands only once.
        /// </summary>
        protected readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        /// <summary>
        /// Sets neither position nor state. A caller using this constructor must place the shot and
        /// set its state itself.
        /// </summary>
        public Projectile(AnimationSet animationSet, Actor owner, StateProvider.State damageSource) : base(animationSet)
        {
            this.owner = owner;
            this.DamageSource = damageSource;
        }

        public Projectile(AnimationSet animationSet, Actor owner, StateProvider.State damageSource, UpdateContext updateContext, Position position, bool facingLeft) : base(animationSet)
        {
            this.owner = owner;
            this.position = position;
            this.facingLeft = facingLeft;
            this.DamageSource = damageSource;
            this.SetState<IdleState>(updateContext);
        }

        /// <summary>
        /// Places the shot relative to the owner, with offsetX mirrored by the owner's DirectionX.
        /// Example: owner at X 100 with DirectionX -1 and offsetX 10 gives a shot at X 90. It also
        /// copies the owner's Z and facing.
        /// </summary>
        public Projectile(AnimationSet animationSet, Actor owner, StateProvider.State damageSource, UpdateContext updateContext, int offsetX, int offsetY)
            : base(animationSet)
        {
            this.owner = owner;
            this.position.X = owner.position.X + offsetX * owner.DirectionX;
            this.position.Y = owner.position.Y + offsetY;
            this.position.Z = owner.position.Z;
            this.facingLeft = owner.facingLeft;
            this.DamageSource = damageSource;
            this.SetState<IdleState>(updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // No shadow while the hit animation plays.
            if (this.CurrentState is HitState)
            {
                return;
            }

            base.RegisterShadow(shadowCasterList, definitions, sp);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // TryHitSomething returns false in HitState, so a shot already struck does not restart
            // its hit state here.
            if (this.TryHitSomething(updateContext))
            {
                this.OnHit(updateContext);
            }
        }

        public void OnHit(UpdateContext updateContext)
        {
            this.SetState<HitState>(updateContext);
        }

        /// <summary>
        /// Returns false only when the other actor is a projectile with the same owner. Two shots
        /// whose owners are both null also count as sharing an owner, because ReferenceEquals(null,
        /// null) is true.
        /// </summary>
        public virtual bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            Projectile projectile = actor as Projectile;

            if (projectile != null && ReferenceEquals(this.owner, projectile.owner))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any impact ends the shot: it enters HitState and reports the impact as taken, whatever
        /// the damage.
        /// </summary>
        public virtual bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            this.OnHit(updateContext);
            return true;
        }

        /// <summary>
        /// A Character owner decides the damage. Without one, HarrierBullet and
        /// LaserBulletFromTurret deal 10 and any other shot deals 0.
        /// </summary>
        private short GetProjectileDamage(Projectile projectile, UpdateContext updateContext)
        {
            Character c = this.owner as Character;
            if (c != null)
            {
                return c.GetProjectileDamage(this, updateContext);
            }

            if  (this is HarrierBullet || this is LaserBulletFromTurret)
            {
                return 10;
            }
            return 0;
        }
        
        /// <summary>
        /// The IHittable, Weapon and Character checks below are independent, so an actor matching
        /// more than one is tested by each. Only an overlapping Character that is not downed makes
        /// this return true. Hits on other IHittables or weapons send the shot to HitState but let
        /// the scan go on.
        /// </summary>
        protected bool TryHitSomething(UpdateContext updateContext)
        {
            // A shot that has already struck hits nothing more.
            if (this.CurrentState is HitState)
            {
                return false;
            }

            TransformedMaskData attackMask = this.GetOwnMask(Symbols.Attack);

            //try to hit something
            foreach (Actor actor in updateContext.GameState.actors)
            {
                // Skips the shot itself, its owner, and actors outside its attack Z range before
                // any mask work is done.
                if (actor != this && this.owner != actor && actor.IsInAttackZRangeOf(this))
                {
                    if (!this.hitByContinuousEffect.Contains(actor))
                    {
                        // A frame with no triggers list counts as not invincible.
                        if (actor.CurrentFrame.triggers == null || !actor.CurrentFrame.triggers.Contains(Symbols.Invincible))
                        {
                            IHittable hittable = actor as IHittable;
                            if (hittable != null)
                            {
                                if (hittable.IsTargetFor(this, updateContext))
                                {
                                    TransformedMaskData hitMask = actor.GetMask(Symbols.Hit);

                                    if (attackMask.CollidesWith(hitMask))
                                    {
                                        short projectileDamage = this.GetProjectileDamage(this, updateContext);
                                        // Passes this frame's triggers and asks for a bump.
                                        if (hittable.TryTakeImpact(updateContext, CurrentFrame.triggers, attackMask, hitMask, this, projectileDamage, true /*shouldBump*/))
                                        {
                                            Character character = owner as Character;
                                            // Damage and combo count are credited only when a
                                            // Character owns the shot and the target is marked
                                            // ICountTowardsCombos.
                                            if (character != null && hittable is ICountTowardsCombos)
                                            {
                                                character.TrackDamageDealt(updateContext, projectileDamage);
                                                character.IncrementComboCounter(updateContext);
                                            }
                                            // The target is recorded only when it accepts the
                                            // impact. OnHit below still runs on a refused impact,
                                            // so a blocked shot ends as well.
                                            this.hitByContinuousEffect.Add(actor);
                                        }

                                        this.OnHit(updateContext);
                                    }
                                }
                            }

                            Weapon weapon = actor as Weapon;
                            if (weapon != null)
                            {
                                // Weapons are checked against their own hit mask whether or not
                                // they are also IHittable.
                                TransformedMaskData hitMask = actor.GetMask(Symbols.Hit);

                                if (attackMask.CollidesWith(hitMask))
                                {
                                    // The owner's type picks which weapon reaction runs: a
                                    // Character owner, then a Weapon owner, and otherwise the
                                    // projectile itself.
                                    Character characterOwner = owner as Character;
                                    if (characterOwner != null)
                                    {
                                        weapon.TryTakeImpact(updateContext, characterOwner);
                                    }
                                    else
                                    {
                                        Weapon weaponOwner = owner as Weapon;
                                        if (weaponOwner != null)
                                        {
                                            weapon.TryTakeImpact(updateContext, weaponOwner);
                                        }
                                        else
                                        {
                                            weapon.ProjectileImpact(updateContext, this);
                                        }
                                    }
                                    // The weapon is recorded once its mask overlaps, whether or
                                    // not it reacted, so it is not struck again in this state.
                                    hitByContinuousEffect.Add(weapon);
                                }
                            }

                            Character victim = actor as Character;
                            if (victim != null)
                            {
                                Character owningCharacter = owner as Character;
                                // A shot with no Character owner may hit any character. Otherwise
                                // the victim decides whether the owner can target it.
                                if (owningCharacter == null || victim.IsTargetFor(owningCharacter, updateContext))
                                {
                                    //can't be hurt while down
                                    if (!(victim.CurrentState is Character.IAmDowned))
                                    {
                                        // Downed victims were already filtered out, so only
                                        // standing characters reach the mask test.
                                        TransformedMaskData hitMask = actor.GetMask(Symbols.Hit);

                                        if (attackMask.CollidesWith(hitMask))
                                        {
                                            short projectileDamage = this.GetProjectileDamage(this, updateContext);
                                            // Damage is asked for with the owner's or the fixed
                                            // damage value. The combat effect applies only if
                                            // TryTakeDamage accepts the hit.
                                            if (victim.TryTakeDamage(updateContext, false, false, projectileDamage, 0, this, null))
                                            {
                                                if (owningCharacter != null)
                                                {
                                                    owningCharacter.TrackDamageDealt(updateContext, projectileDamage);
                                                    owningCharacter.IncrementComboCounter(updateContext);
                                                }
                                                this.hitByContinuousEffect.Add(victim);
                                                // Combat effects use the shot's current frame
                                                // triggers.
                                                victim.ApplyCombatEffect(this, updateContext, CurrentFrame.triggers);
                                            }

                                            // Returns on the first overlapping character even if
                                            // damage was refused. Update then calls OnHit, and
                                            // later actors in the list are not scanned.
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

        protected void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimationSingleTag(Symbols.Hit, updateContext);
            // Flipping the facing makes the hit animation play mirrored against the flight
            // direction.
            facingLeft = !facingLeft;
        }

        protected void State_Hit_Update(UpdateContext updateContext)
        {
            // Destruction waits for the hit animation to finish, so the impact is always shown in
            // full.
            if (this.currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        protected void State_Hit_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // Clearing the list on leaving a state means a reused shot starts with no remembered
            // targets.
            this.hitByContinuousEffect.Clear();
        }
        
        protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimationSingleTag(null, updateContext);
        }

        protected void State_Idle_Update(UpdateContext updateContext)
        {
            // Example: with DirectionX -1 the shot moves -3 along X each tick.
            int xSpeed = speedX * this.DirectionX;

            CharacterPhysicsInfo characterPhysicsInfo = new CharacterPhysicsInfo(this.animationSet, this);
            // With stairStepMaxHeight 0 the shot may climb no step at all.
            characterPhysicsInfo.stairStepMaxHeight = 0;
            // Running into a wall ends the shot the same way as hitting an actor.
            if (CharacterPhysics.TryMoveHorizontalDidHitWall(ref characterPhysicsInfo, updateContext.physics, xSpeed, 0, false, ref this.position, false))
            {
                this.OnHit(updateContext);
            }
        }

        protected void State_Idle_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            this.hitByContinuousEffect.Clear();
        }

        protected class HitState : StateProvider.State { }
        protected class IdleState : StateProvider.State { }

        /// <summary>
        /// Only a flying shot is predicted. In HitState nothing is written.
        /// </summary>
        public virtual unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            if (this.CurrentState is Projectile.IdleState)
            {
                GetPredictionForProjectile(this.currentAnimation.animation, new PredictionStart(this.position, this.facingLeft, tickOffset), dangerBuffer, aim);
            }
        }

        /// <summary>
        /// A shot flying from start at speedX, striking with its attack mask each tick.
        /// </summary>
        public static unsafe void GetPredictionForProjectile(Animation animation, PredictionStart start, byte* dangerBuffer, AimSetup* aim, int framesToPredict = 45)
        {
            var player = new AnimationPlayer(animation);
            for (int i = 0; i < framesToPredict; i++, start.tick++)
            {
                // The position moves before each mask is written, so the first mask is already one
                // step ahead. Example: starting at X 100 facing right, masks go to 103, 106 and
                // onward. After 45 frames the end position is 235.
                start.position.X += start.facingLeft ? -speedX : speedX;
                MovePrediction.WriteMask(player.CurrentFrame, start.position, start.facingLeft, start.tick, DangerBuffer.FlagForDirection(start.facingLeft), dangerBuffer, aim);
                player.Tick();
            }
            // aim may be null, and then only the danger buffer is filled.
            if (aim != null)
                aim->WriteEndPosition(start.position, start.tick);
        }
    }

    /// <summary>
    /// A shot that travels toward lower Z instead of along X. It is destroyed when it touches a
    /// solid shim, hits something, or passes a depth threshold, and it never shows a hit animation.
    /// </summary>
    public sealed class HarrierBullet : Projectile
    {
        public HarrierBullet(UpdateContext updateContext, Actor owner, StateProvider.State damageSource, Position position, bool facingLeft)
            : base(updateContext.Definitions.harrierBullet, owner, damageSource, updateContext, position, facingLeft)
        {
        }
        
        public override bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            // Harrier bullets never target each other, whatever their owners, and then the base
            // owner rule applies.
            if (actor is HarrierBullet)
            {
                return false;
            }

            return base.IsTargetFor(actor, updateContext);
        }
        
        public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
        {
            // Ties this bullet's draw order to its owner before the normal registration.
            sortedDrawList.ForceDrawOrderDeferred(this, 0, owner, 0);
            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimationSingleTag(Symbols.Bullet, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            // Moves 3 units toward lower Z each tick, and does not move along X.
            this.position.Z += -3;
            
            foreach (Shim shim in updateContext.GameState.currentLevel.shims)
            {
                // Only shims that have a heightmap and are within 12 Z of the bullet are tested.
                if (shim.AnimationSet.Heightmap != null && Math.Abs(shim.Position.Z - this.position.Z) < 12)
                {
                    // Shims with the Passable property never stop the bullet.
                    if (!shim.properties.ContainsKey(Symbols.Passable))
                    {
                        TransformedMaskData attackMask = this.GetOwnMask(Symbols.Attack);
                        TransformedMaskData hitMask = shim.GetAlphaMask();

                        if (attackMask.CollidesWith(hitMask))
                        {
                            updateContext.Spawn(Engine.Actors.Effects.HitSparkHarrier.Create(updateContext, this, 0, 0));
                            updateContext.Destroy(this);
                        }
                    }
                }
            }

            // A hit on a non-Character IHittable sends the bullet to HitState, and
            // State_Hit_BeginState returns it straight to IdleState. Only a true result here
            // destroys it.
            if (this.TryHitSomething (updateContext)) 
            {
                updateContext.Spawn(Engine.Actors.Effects.HitSparkHarrier.Create(updateContext, this, 0, 0));
                updateContext.Destroy(this);
            }

            // Example: a bullet at Z -200 is removed on most levels but keeps flying in
            // KrugerOfficeC, where the limit is -350.
            int threshold = -150;
            if (updateContext.GameState.currentLevelBehaviour is KrugerOfficeC)
            {
                threshold = -350;
            }
            if (this.position.Z < threshold)
            {
                updateContext.Destroy(this);
            }
        }

        private void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Leaves HitState at once, so OnHit never plays the base hit animation for this
            // bullet.
            this.SetState<IdleState>(updateContext);
        }

        private void State_Hit_Update(UpdateContext updateContext)
        {
        }

        private void State_Hit_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
        }

        /// <summary>
        /// Left empty, so these bullets write nothing to the danger buffer.
        /// </summary>
        public override unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
        }
    }

    /// <summary>
    /// Uses the base flight along X and the base hit state unchanged.
    /// </summary>
    public class LaserBulletFromTurret : Projectile
    {
        public LaserBulletFromTurret(UpdateContext updateContext, Actor owner, StateProvider.State damageSource, Position position, bool facingLeft)
            : base(updateContext.Definitions.laserBulletFromTurret, owner, damageSource, updateContext, position, facingLeft)
        {
          
        }

        /// <summary>
        /// Laser bullets and turrets are never targets of a laser bullet, and then the base owner
        /// rule applies.
        /// </summary>
        public override bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            if (actor is LaserBulletFromTurret)
            {
                return false;
            }

            if (actor is Turret)
            {
                return false;
            }



            return base.IsTargetFor(actor, updateContext);
        }
    }
}
