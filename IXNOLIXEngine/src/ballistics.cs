namespace IXNOLIX.Engine {
    using System;
    using Pixel3D;
    using Common;

    public static class Ballistics {
        /// <summary>
        /// Gets the velocity at which to launch a projectile from `position`,
        /// with the expectation of reaching `goal` at a given `gravity`,
        /// using a set `clearanceHeight` for obstacles.
        /// </summary>
        /// <param name="position">The position of the projectile being launched.</param>
        /// <param name="goal">The position of the object the projectile should hit.</param>
        /// <param name="clearanceHeight">The maximum height touched by the projectile's arc trajectory.</param>
        /// <param name="gravity256">The rate of acceleration of the projectile due to gravity.</param>
        /// <returns>The velocity to launch the projectile with.</returns>
        internal static ThreeDVelocity GetVelocityToHit(Position position, Position goal, int clearanceHeight, int gravity256) {
            // Protect against a division by zero for projectiles launched under very particular conditions.
            if(clearanceHeight == 0 && position.Y == goal.Y)
                clearanceHeight = 10;
            
            // Compute phase time.
            int peakHeight = Math.Max(position.Y, goal.Y) + clearanceHeight;
            int ascentPhaseDistance = peakHeight - position.Y;
            int descentPhaseDistance = goal.Y - peakHeight;
            Fixed65536 gravity = new Fixed65536(gravity256 * 256);
            
            // Our object is under constant acceleration.
            // Thus, we can use the physics equation `v_final * v_final = v_initial * v_initial + 2 * acceleration * distance`.
            // Note that during the ascending phase, our object reaches an apogee.
            // At this apogee, its velocity is null.
            // Thus, we can use `0 = v_initial * v_initial + 2 * acceleration * ascentPhaseDistance`,
            // hence we can compute `v_initial`, which we will call `verticalVelocity`
            // Since acceleration is negative during ascent, while ascentPhaseDistance is positive, we will invert the equation's signs in our computation.
            Fixed65536 verticalVelocity = Fixed65536.Sqrt(-2 * ascentPhaseDistance * gravity);
            // Next we use `a = delta_v / delta_t`.
            // For simplicty, we will consider the `relativeVerticalVelocity = 0`.
            // For the time to ascend, this gives `gravity = (0 - verticalVelocity) / ascentPhaseTime`.
            Fixed65536 ascentPhaseTime = -verticalVelocity / gravity;
            
            // Our object is under acceleration.
            // Thus, we can use the physics equation `distance = v_initial * time_delta + 0.5 * acceleration * time_delta * time_delta`.
            // Replacing v_initial by the null velocity we know the apogee reaches, this gives us `descentPhaseDistance = 0.5 * acceleration * time_delta * time_delta`.
            // Isolating `time_delta`, we obtain `time_delta = sqrt(2 * descentPhaseDistance / acceleration)`.
            Fixed65536 descentPhaseTime = Fixed65536.Sqrt((Fixed65536) (2 * descentPhaseDistance) / gravity);
            
            // Global flight time is simply the addition of both phases times.
            Fixed65536 flightTime = ascentPhaseTime + descentPhaseTime;
            // Thus we can compute the velocity required to cover the horizontal and depth distances in the duration of the flight using `a = delta_v / delta_t`.
            // For simplicty, we consider that the initial horizontal and depth velocities to be null.
            Fixed65536 horizontalVelocity = (Fixed65536) (goal.X - position.X) / flightTime;
            Fixed65536 depthVelocity = (Fixed65536) (goal.Z - position.Z) / flightTime;
            return new ThreeDVelocity {
                X = {packedValue = horizontalVelocity.value65536 & ~0xff},
                Y = {packedValue = verticalVelocity.value65536 & ~0xff},
                Z = {packedValue = depthVelocity.value65536 & ~0xff}
            };
        }
    }
}
