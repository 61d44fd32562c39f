/*
 * A thrown gas grenade that bounces like a physics bomb without exploding on landing. It keeps
 * dropping gas clouds at random while in flight and at rest, and is destroyed once it is on the
 * ground and its animation finishes. Two prediction methods fill an AI danger buffer: a static one
 * for a throw not yet made, and one for a grenade already in the world.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Unlocks;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class GasGrenade : Projectiles.Bomb
    {
        public override bool CanBeBlocked { get { return true; } }

        public GasGrenade(UpdateContext updateContext, Character owner, StateProvider.State damageSource,
            int offsetX, int offsetY, int velocityX256, int velocityY256
            ) : base(updateContext.Definitions.gasGrenade, owner, damageSource,updateContext, offsetX, offsetY, velocityX256, velocityY256)
        {
        }

        public override bool ExplodesOnGround { get { return false; } }


        /// <summary>
        /// Predicts a throw before the grenade exists. It uses the grenade's default animation,
        /// with fixed constants in the places where GetMovePrediction passes the instance's own
        /// restitution and friction.
        /// </summary>
        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, int velocityX256, int velocityY256,
            byte* dangerBuffer, AimSetup* aim)
        {
            PhysicsActor.PredictPhysics(ref start,
                new PackedVelocity(velocityX256), new PackedVelocity(velocityY256), false, false,
                204, 254, 45, 1, false, new AnimationPlayer(definitions.gasGrenade.DefaultAnimation),
                groundY,
                dangerBuffer, aim);
        }


        public override unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset,
            byte* dangerBuffer, AimSetup* aim)
        {
            // While the grenade is in any physics state other than idle, its path is simulated
            // from the current velocity; otherwise only the effect animation at its spot is
            // predicted.
            if (this.CurrentState is PhysicsActor.PhysicsState && !(this.CurrentState is PhysicsActor.IdleState))
            {
                var start = new PredictionStart(this.position, this.facingLeft, tickOffset);
                PhysicsActor.PredictPhysics(ref start,
                    this.velocityX, this.velocityY, this.onGround, this.CurrentState is PhysicsActor.FlyingState,
                    this.CoefficientOfRestitution256, this.GroundFriction256,
                    45, 1, false, currentAnimation, GroundHeight(updateContext.physics), dangerBuffer, aim);
                return;
            }

            MovePrediction.GetPredictionForEffectAnimation(currentAnimation,
                new PredictionStart(this.position, this.facingLeft, tickOffset), dangerBuffer, aim);
        }


        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            // Gas drops are rarer once the grenade has landed: each tick the chance is 7 on the
            // ground against 30 in the air.
            TryGasDrop(updateContext, onGround?7:30 );
            
            for (var index = 0; index < hitByContinuousEffect.Count; index++)
            {
                var actor = hitByContinuousEffect[index];
                var c = actor as Character;
                if (c == null) continue;
                // Characters leave the already-hit list once they are no longer stunned, so the
                // gas can catch them again.
                if (!(c.CurrentState is Character.StunnedState))
                {
                    hitByContinuousEffect.Remove(c);
                }
            }
  
            if (onGround)
            {
                if (currentAnimation.Done)
                {
                    updateContext.Destroy(this);
                }
            }
        }

        private void TryGasDrop(UpdateContext updateContext, int percent)
        {
            if (updateContext.random.NextBoolean(percent))
            {
                var pos =new Pixel3D.Position(this.position.X, this.position.Y+4, this.position.Z);
// If the current frame has a base attachment, the cloud appears at that point relative to the
// grenade; otherwise it appears 4 units up in Y.
if(currentAnimation.CurrentFrame.outgoingAttachments.GetBaseFallback()!= null)
{
    pos = currentAnimation.CurrentFrame.outgoingAttachments.GetBaseFallback().position + this.position;
}

                var child = new Projectiles.GasCloud(updateContext, this.Owner, null,
                    this, pos, facingLeft);

                updateContext.Spawn(child);
            }
        }
    }
}
