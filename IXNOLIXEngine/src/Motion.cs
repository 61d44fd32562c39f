/*
 * Advances a character by one physics step, with the vertical and horizontal axes in separate
 * methods. Both take position and velocity by ref, update them in place against WorldPhysics
 * collision queries, and report what was hit through MotionResult. Gravity, restitution and
 * friction are passed in as integer factors with a 256 suffix. The vertical step also maintains
 * the caller's onGround flag, which the horizontal step then uses for friction and wall movement.
 */
using Pixel3D;
using Pixel3D.Physics;

namespace IXNOLIX.Engine
{
    public static class Motion
    {
        /// <summary>
        /// Locking clears vertical velocity and moves nothing. Upward motion checks for a ceiling.
        /// Otherwise the step decides whether the character is grounded and, if not, falls and
        /// lands.
        /// </summary>
        public static MotionResult PhysicsStepVertical(ref CharacterPhysicsInfo cpi, ref Position position, ref ThreeDVelocity velocity, ref bool onGround, int coefficientOfRestitution256, int gravityUp256, int gravityDown256, bool lockVertical, WorldPhysics physics, bool groundIsAPit)
        {
            if (lockVertical)
            {
                velocity.Y.Reset();
                return MotionResult.None;
            }

            if (velocity.Y.Velocity256 > 0)
            {
                onGround = false;
                int oldHeadY = position.Y + cpi.height;
                position.Y = velocity.Y.Update(position.Y, gravityUp256);
                int headY = position.Y + cpi.height;
                // The ceiling is checked only if the head actually rose during this step.
                if (headY > oldHeadY)
                {
                    int collidesWithY = physics.GetCeilingHeightInXRange(position.X + cpi.startX, position.X + cpi.endX, position.Z, oldHeadY, headY, cpi.owner, false);
                    if (collidesWithY < headY)
                    {
                        position.Y = collidesWithY - cpi.height;
                        // The character snaps below the ceiling and bounces down. For example,
                        // velocity 512 with restitution 128 becomes -((512*128)>>8) = -256.
                        velocity.Y.Velocity256 = -((velocity.Y.Velocity256 * coefficientOfRestitution256) >> 8);
                        return MotionResult.HitCeiling;
                    }
                }
            }
            else
            {
                int collidesWithY = CharacterPhysics.GroundHeight(ref cpi, physics, position, false);

                // Above the ground means airborne, and below it means grounded. Level with the
                // ground at zero velocity also means grounded. Level with the ground while moving
                // down keeps the caller's onGround value.
                if (position.Y > collidesWithY)
                {
                    onGround = false;
                }
                else if (position.Y < collidesWithY)
                {
                    onGround = true;
                }
                else if (position.Y == collidesWithY && velocity.Y.Velocity256 == 0)
                {
                    onGround = true;
                }

                if (!onGround)
                {
                    position.Y = velocity.Y.Update(position.Y, gravityDown256);
                    if (position.Y <= collidesWithY)
                    {
                        position.Y = collidesWithY;
                        // Landing at height 0 over a pit clears all velocity and reports the pit.
                        // onGround stays false in that case.
                        if (collidesWithY == 0)
                        {
                            if (groundIsAPit)
                            {
                                velocity = new ThreeDVelocity();
                                return MotionResult.HitBottomOfPit;
                            }
                        }
                        // Slow landings, above -128, settle onto the ground. Faster ones bounce:
                        // vertical velocity is reversed and all three axes are scaled by
                        // restitution.
                        if (velocity.Y.Velocity256 > -128)
                        {
                            // We probably hit the ground by walking off a ledge
                            onGround = true;
                            velocity.Y.Reset();
                        }
                        else
                        {
                            onGround = false;
                            velocity.Y.Scale256(-coefficientOfRestitution256);
                            velocity.X.Scale256(coefficientOfRestitution256);
                            velocity.Z.Scale256(coefficientOfRestitution256);
                        }

                        return MotionResult.HitGround;
                    }
                }
            }

            return MotionResult.None;
        }

        /// <summary>
        /// X and Z are moved one at a time, so a wall on one axis doesn't block sliding along the
        /// other.
        /// </summary>
        public static MotionResult PhysicsStepHorizontal(ref CharacterPhysicsInfo cpi, ref Position position, ref ThreeDVelocity velocity, bool onGround, int coefficientOfRestitution256, int groundFriction256, WorldPhysics physics)
        {
            MotionResult motionResult = MotionResult.None;

            int newX = velocity.X.Update(position.X);
            int newZ = velocity.Z.Update(position.Z);

            int distanceX = newX - position.X;
            int distanceZ = newZ - position.Z;

            if (distanceX != 0 && CharacterPhysics.TryMoveHorizontalDidHitWall(ref cpi, physics, distanceX, 0, onGround, ref position, false))
            {
                // Only an X collision bounces and sets HitWall. A Z collision just stops Z and
                // leaves the result unchanged.
                velocity.X.Scale256(-coefficientOfRestitution256);
                motionResult = MotionResult.HitWall;
            }

            if (distanceZ != 0 && CharacterPhysics.TryMoveHorizontalDidHitWall(ref cpi, physics, 0, distanceZ, onGround, ref position, false))
            {
                velocity.Z.Reset();
            }

            // Friction is applied only on the ground, so airborne horizontal speed is kept.
            if (onGround)
            {
                velocity.X.Scale256(groundFriction256);
                velocity.Z.Scale256(groundFriction256);
            }

            return motionResult;
        }
    }
}
