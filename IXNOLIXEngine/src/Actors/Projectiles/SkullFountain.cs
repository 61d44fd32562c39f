/*
 * Delayed ground combat effect built from the skullFountain definition, with its position, facing
 * and delay byte handed to the base class.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class SkullFountain : DelayedGroundCombatEffect, ISpecialProjectile
    {
        /// <summary>
        /// Returns false for every instance, so blocking never applies to this effect.
        /// </summary>
        public override bool CanBeBlocked
        {
            get { return false; }
        }

        public SkullFountain(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay)
            : base(updateContext.Definitions.skullFountain, updateContext, owner, damageSource, position, facingLeft, delay)
        {
        }
    }
}
