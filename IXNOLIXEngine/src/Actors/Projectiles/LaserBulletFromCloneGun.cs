/*
 * Projectile with no behaviour of its own, built from the laserBulletFromCloneGun definition with
 * owner, damage source and offsets passed straight to the base.
 */
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class LaserBulletFromCloneGun : Projectile
    {
        public LaserBulletFromCloneGun(UpdateContext updateContext, Actor owner, StateProvider.State damageSource, int offsetX, int offsetY)
            : base(updateContext.Definitions.laserBulletFromCloneGun, owner, damageSource, updateContext, offsetX, offsetY)
        {
        }
    }
}
