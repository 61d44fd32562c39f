/*
 * Bomb variant built from the catLobProjectile definition and marked ISpecialProjectile. It can be
 * blocked and explodes on reaching the ground. Predict forwards to Bomb.Predict with the same
 * definition, so a caller's forecast uses the same data as the live projectile.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class CatLobProjectile : Bomb, ISpecialProjectile
    {
        public override bool CanBeBlocked { get { return true; } }

        public CatLobProjectile(UpdateContext updateContext, Character owner, StateProvider.State damageSource,
            int offsetX, int offsetY, int velocityX256, int velocityY256)
            : base(
            updateContext.Definitions.catLobProjectile, 
            owner,
            damageSource,
            updateContext, 
            offsetX, 
            offsetY, 
            velocityX256, 
            velocityY256)
        {

        }

        public override bool ExplodesOnGround
        {
            get { return true; }
        }

        /// <summary>
        /// Velocities are supplied by the caller, matching the constructor, which also takes them
        /// as arguments.
        /// </summary>
        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, 
            int velocityX256, int velocityY256, byte* dangerBuffer, AimSetup* aim)
        {
            Bomb.Predict(definitions.catLobProjectile, true, start, groundY, velocityX256, velocityY256, dangerBuffer, aim);
        }
    }
}
