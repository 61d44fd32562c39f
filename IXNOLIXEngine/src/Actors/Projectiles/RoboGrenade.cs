/*
 * A grenade thrown by a character that moves under PhysicsActor physics and bursts on its first
 * collision with a ceiling, the ground or a wall. Create sets its starting velocity from the
 * owner's facing. Each collision handler calls GoBoom, which spawns a RoboGrenadeBoom at the
 * grenade's position, carrying the same owner and damage source, and then destroys the grenade.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.Projectiles;
using static IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class RoboGrenade : PhysicsActor, ISpecialProjectile
    {
        public Character owner;
        public State damageSource;

        public Character Owner { get { return owner; } }

        public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public RoboGrenade(AnimationSet animationSet)
            : base(animationSet)
        { }

        /// <summary>
        /// Returns the grenade without spawning it. Horizontal velocity is 2 * 256 times
        /// owner.DirectionX, and vertical velocity is 768, so the grenade starts moving up and
        /// forward. onGround starts false so the grenade begins airborne.
        /// </summary>
        public static RoboGrenade Create(UpdateContext updateContext, Character owner, State damageSource, Position position)
        {
            RoboGrenade newRoboGrenade = new RoboGrenade(updateContext.Definitions.roboGrenade)
            {
                owner = owner,
                damageSource = damageSource,
                facingLeft = owner.facingLeft,
                position = position,
                velocityX = new PackedVelocity(2 * owner.DirectionX * 256),
                velocityY = new PackedVelocity(768),
                onGround = false
            };

            return newRoboGrenade;
        }

        protected override bool OnHitCeiling(UpdateContext updateContext)
        {
            GoBoom(updateContext);
            return true;
        }

        protected override bool OnHitGround(UpdateContext updateContext)
        {
            GoBoom(updateContext);
            return true;
        }

        protected override bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
        {
            GoBoom(updateContext);
            return true;
        }

        /// <summary>
        /// The boom is spawned before the grenade is destroyed, using the grenade's current
        /// position. It takes over the owner and damage source so the explosion is tied to the same
        /// attacker and move.
        /// </summary>
        void GoBoom(UpdateContext updateContext)
        {
            updateContext.Spawn(new RoboGrenadeBoom(updateContext, this.owner, this.damageSource, position));
            updateContext.Destroy(this);
        }

    }
}
