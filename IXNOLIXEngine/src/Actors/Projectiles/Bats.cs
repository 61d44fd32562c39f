/*
 * Bats fly as a projectile that moves 3 units along its facing and 1 unit down in Y each idle
 * tick, through physics so that walls and floors stop them. A stop on either axis sends the bats
 * to the hit state and its explode animation. GetPredictionForBats replays the same per-tick
 * motion without physics, writing danger masks for AI use and optionally an end position for
 * aiming.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Bats : Projectile, ISpecialProjectile
    {
        private const int batSpeedY = -1;

        public Bats(UpdateContext updateContext, Actor owner, StateProvider.State damageSource, int offsetX, int offsetY)
            : base(updateContext.Definitions.effects, owner, damageSource, updateContext, offsetX, offsetY)
        {
        }

        private void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimationSingleTag(Symbols.BatsExplode, updateContext);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimationSingleTag(Symbols.Bats, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            // The position before the move is kept so the check below can tell whether physics
            // blocked either axis.
            int prevX = position.X;
            int prevY = position.Y;

            // NOTE: when we flew the bats directly using the position member, they would launch through solid geometry
            CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, null);
            // The move is 3 × DirectionX horizontally and batSpeedY vertically, with physics
            // clipping the result against level geometry.
            CharacterPhysics.TryMove(ref physicsInfo, updateContext.physics, new Position(3 * DirectionX, batSpeedY, 0), false, ref position, false);

            // Both axes must change every tick, so blocking on X alone or on Y alone (say a floor
            // stops the 1-unit drop) ends the flight.
            if (prevX == position.X || prevY == position.Y)
            {
                OnHit(updateContext);
            }
        }

        public unsafe override void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            if (CurrentState is Projectile.IdleState)
            {
                // The ground is looked up in a one-unit Y range at the bats' own height;
                // prediction is skipped when the lookup returns 10000.
                int heightBelow = updateContext.physics.GetGroundHeightAt(position.X, position.Z, position.Y, position.Y + 1, this, false);
                if (heightBelow != 10000)
                {
                    // At most 45 ticks ahead are predicted.
                    GetPredictionForBats(currentAnimation.animation, new PredictionStart(position, facingLeft, tickOffset), heightBelow, dangerBuffer, aim, 45);                    
                }
            }
        }

        /// <summary>
        /// Bats flying from start as State_Idle_Update moves them, until they reach groundY.
        /// </summary>
        public static unsafe void GetPredictionForBats(Animation animation, PredictionStart start, int groundY, byte* dangerBuffer, AimSetup* aim, int framesToPredict)
        {
            var player = new AnimationPlayer(animation);
            // Stops after framesToPredict ticks or once Y is no longer above groundY; from Y=20
            // with groundY=0 it runs 20 ticks and moves X by 60.
            for (int i = 0; i < framesToPredict && start.position.Y > groundY; i++, start.tick++)
            {
                start.position.X += start.facingLeft ? -3 : 3;
                start.position.Y += batSpeedY;
                MovePrediction.WriteMask(player.CurrentFrame, start.position, start.facingLeft, start.tick, DangerBuffer.FlagForDirection(start.facingLeft), dangerBuffer, aim);
                player.Tick();
            }
            // The end position is written only when an aim setup was supplied.
            if (aim != null)
                aim->WriteEndPosition(start.position, start.tick);
        }
    }
}
