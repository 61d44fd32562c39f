/*
 * A blockable bomb projectile that explodes on contact with the ground, built from the koken
 * animation set. A static Predict helper hands the same animation set to the shared Bomb
 * prediction, which fills the caller's danger buffer and aim setup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Controllers;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Koken : Bomb, ISpecialProjectile
    {
        public override bool CanBeBlocked { get { return true; } }
        public override bool ExplodesOnGround { get { return true; } }

        public Koken(UpdateContext updateContext, Character owner, State damageSource, int offsetX, int offsetY, int velocityX256, int velocityY256)
            : base(updateContext.Definitions.koken, owner, damageSource, updateContext, offsetX, offsetY, velocityX256, velocityY256)
        {
        }

        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, int velocityX256, int velocityY256, byte* dangerBuffer, AimSetup* aim)
        {
            // The pointers pass straight through, so the caller owns the danger buffer and the
            // AimSetup and must keep both valid for the whole call.
            Bomb.Predict(definitions.koken, true, start, groundY, velocityX256, velocityY256, dangerBuffer, aim);
        }
    }
}
