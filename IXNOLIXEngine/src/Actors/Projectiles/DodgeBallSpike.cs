/*
 * Bomb variant launched at 1024 forward and 1024 in negative Y. It explodes on the ground and
 * bounces with a coefficient of restitution and a ground friction of 256. After every update, Y
 * velocity is forced to at least 1024 in the negative direction. When a wall flips or zeroes its X
 * velocity, it enters StartState. There it plays its animation and tries to hit things, then
 * relaunches diagonally and returns to BallisticState.
 */
using System;

using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class DodgeBallSpike : Bomb, ISpecialProjectile
    {
        public const int VelocitySide256 = 1024; // 4 px per frame

        public DodgeBallSpike(UpdateContext updateContext, Character owner, StateProvider.State damageSource,
            int offsetX, int offsetY)
            : base(
            updateContext.Definitions.dodgeBallSpike,
            owner,
            damageSource,
            updateContext,
            offsetX,
            offsetY,
            VelocitySide256,
            -VelocitySide256)
        {
        }

        public override bool ExplodesOnGround
        {
            get { return true; }
        }

        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, byte* dangerBuffer, AimSetup* aim)
        {
            // Uses the constructor's fixed velocities so the forecast matches the actual launch.
            Bomb.Predict(definitions.dodgeBallSpike, true, start, groundY, VelocitySide256, -VelocitySide256, dangerBuffer, aim);

        }

        public override int CoefficientOfRestitution256
        {
            get { return 256; }
        }

        public override int GroundFriction256
        {
            get { return 256; }
        }

        public override void Update(UpdateContext updateContext)
        {
            // Make sure it always bounces up.
            base.Update(updateContext);
            // After base.Update, a Y velocity of 300 or of -200 is replaced with -1024, while
            // -1500 is kept.
            if (this.velocityY.Velocity256 > -VelocitySide256)
                this.velocityY.Velocity256 = -VelocitySide256;
        }

        protected override bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
        {
            bool triggered = base.OnHitWall(updateContext, originalVelocityX);

            // bounce off other side
            if (Math.Sign(originalVelocityX.Velocity256) != Math.Sign(this.velocityX.Velocity256))
            {
                this.SetState<StartState>(updateContext);
                triggered = true;
            }

            return triggered;
        }

        protected class StartState : State { }
        private void State_Start_BeginState(UpdateContext updateContext, State previousState)
        {
            // Plays the animation chosen by a null single tag.
            this.SetAnimationSingleTag(null, updateContext);
        }

        private void State_Start_Update(UpdateContext updateContext)
        {
            // Tries to hit every update while in this state, using the owner's GetProjectileDamage
            // for this projectile, so Owner is expected to be set.
            this.TryHitSomething(updateContext, this.Owner.GetProjectileDamage(this, updateContext));

            if (this.currentAnimation.Done)
            {
                // Keeps only the direction of travel: negative X becomes -1024, while zero or
                // positive becomes 1024.
                this.velocityX = new PackedVelocity(this.velocityX.Velocity256 < 0 ? -VelocitySide256 : VelocitySide256);
                this.velocityY = new PackedVelocity(-VelocitySide256);
                this.SetState<BallisticState>(updateContext);
            }
        }
    }
}
