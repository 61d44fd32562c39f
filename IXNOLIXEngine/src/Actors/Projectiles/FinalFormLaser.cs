/*
 * An ownerless Bomb that also moves along Z, explodes on reaching the ground, and casts the
 * character shadow. While ballistic, each update first steps Z by velocityZ through character
 * physics. If that step collides, it reverses and scales velocityZ and calls OnHitWall. The base
 * update then runs for the other axes and the state logic. With a null owner, damage falls back to
 * the damage source or the default.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using static IXNOLIX.Engine.StateProvider;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class FinalFormLaser : Bomb
    {
        public PackedVelocity velocityZ;
        /// <summary>
        /// Owner is null, so every damage value comes from the ownerless fallbacks in Bomb.
        /// </summary>
        public FinalFormLaser(UpdateContext updateContext, Position position, ThreeDVelocity velocity, State damageSource)
            : base(updateContext.Definitions.doctorDFinalFormLaser, null, damageSource)
        {
            this.position = position;
            this.velocityX = velocity.X;
            this.velocityY = velocity.Y;
            this.velocityZ = velocity.Z;
            this.SetState<BallisticState>(updateContext);
        }

        public override bool ExplodesOnGround { get { return true; } }

        public override void Update(UpdateContext updateContext)
        {
            if (this.CurrentState is BallisticState)
            {
                var physicsInfo = new CharacterPhysicsInfo(this.animationSet, this);

                //update the height
                var newZ = velocityZ.Update(this.position.Z);

                //Check if this moves it through the floor.
                int moveZ = newZ - this.position.Z;
                // The collision test is skipped when velocityZ moves the actor less than one whole
                // unit this tick.
                if (moveZ != 0)
                {
                    // The horizontal move test is reused with an X delta of 0 and the Z delta,
                    // moving position by ref.
                    if (CharacterPhysics.TryMoveHorizontalDidHitWall(ref physicsInfo, updateContext.physics, 0, moveZ, this.onGround, ref this.position, false))
                    {
                        PackedVelocity oldVelocityZ = velocityZ;
                        // The pre-bounce velocity is kept so that OnHitWall receives the speed of
                        // the impact, not the reversed one.
                        this.velocityZ.Scale256(-CoefficientOfRestitution256);
                        this.OnHitWall(updateContext, oldVelocityZ);
                    }
                }
            }
            // The base update runs on every tick after the Z step, whatever the state.
            base.Update(updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            if (this.CurrentState is ExplodingState)
                return;

            // The shadow is placed at the smoothed render position and sized by the animation
            // set's physics X extents, using the shared character shadow layers.
            Position rp = this.GetRenderPosition(sp);
            shadowCasterList.AddShadowCaster(
                definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
                this.animationSet.physicsStartX, this.animationSet.physicsEndX, rp,
                this.CurrentFrame.shadowOffset, this.facingLeft);
        }
    }
}
