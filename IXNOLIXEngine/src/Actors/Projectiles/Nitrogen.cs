using Pixel3D;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    /// <summary>
    /// A thrown nitrogen canister that bursts where it lands.
    /// </summary>
    public class Nitrogen : Bomb, ISpecialProjectile
    {
        public Nitrogen(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY, int velocityX256, int velocityY256)
            : base(updateContext.Definitions.nitrogen, owner, damageSource, updateContext, offsetX, offsetY, velocityX256, velocityY256)
        {
        }

        public override bool ExplodesOnGround
        {
            get { return true; }
        }

        /// <summary>
        /// Where a throw with these arguments will be dangerous, before any canister exists.
        /// </summary>
        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, int velocityX256, int velocityY256, byte* dangerBuffer, AimSetup* aim)
        {
            Predict(definitions.nitrogen, true, start, groundY, velocityX256, velocityY256, dangerBuffer, aim);
        }
    }
}
