/*
 * Adds a wrench drop to a citizen's hit handling: after the normal attack handling, a random check
 * may spawn an ownerless wrench thrown against the worker's DirectionX.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public class ConstructionWorker : Citizen
    {
        public ConstructionWorker(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        { }

        public override void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins = true)
        {
            base.RegisterAttack(updateContext, attacker, canDropCoins);

            if (updateContext.random.NextBoolean(5))
            {
                Weapon wrench = Weapon.Create(updateContext, Story.WeaponType.Wrench, position);
                // The worker and the attacker go into the wrench's hitByContinuousEffect before it
                // is thrown and spawned.
                wrench.hitByContinuousEffect.Add(this);
                wrench.hitByContinuousEffect.Add(attacker);
                // The horizontal speed is 256 opposite to DirectionX; the second value is a fixed
                // 256.
                wrench.ThrowNoOwner(updateContext, 256 * -DirectionX, 256);
                updateContext.Spawn(wrench);
            }
        }
    }
}
