namespace IXNOLIX.Engine {
    using Pixel3D;
    using Actors;
    using AI;
    using Pixel3D.Animations;
    using Microsoft.Xna.Framework;

    public static unsafe partial class MovePrediction {
        /// <summary>
        /// The move in moveTable at moveIndex, started now from the initial conditions. A stateless
        /// action predicts nothing.
        /// </summary>
        public static void GetPredictionForMove(Character owner, MoveTable moveTable, int moveIndex, ref InitialConditions initialConditions, Definitions definitions, AimSetup* aim) {
            var state = moveTable.states[moveIndex];
            if (state != null)
                GetPredictionForState(owner, state, ref initialConditions, 0, definitions, aim);
        }

        /// <summary>
        /// Plays the owner's move forward from the player's place, one tick at a time, until its
        /// animation is done (at most FadeOutTime ticks, or landing for an air attack): frame
        /// motion, slide, steering and gravity as the attack states apply them. Each tick of a frame
        /// with the Attack trigger writes its attack mask; each frame's first tick is handed to the
        /// state's MovePrediction method (projectiles and effects the move spawns). The end position
        /// goes to the aim.
        /// </summary>
        private static void GetPrediction(Character owner, StateProvider.State state, ref InitialConditions initialConditions, AnimationPlayer player,
                PackedVelocity slideVelocity, int tick, Definitions definitions, byte* prereadDangerBuffer, AimSetup* aim) {
            var methodTable = state.methodTable as Character.MethodTable;
            var attackState = state as Character.AttackState;
            var airAttackState = state as Character.AirAttackState;
            bool applyGravity = attackState == null || attackState.ApplyGravity;
            bool steer = airAttackState != null && airAttackState.ApplyHorizontalMotion;

            Point position = initialConditions.position;
            bool facingLeft = initialConditions.facingLeft;
            int groundY = initialConditions.groundY;
            PackedVelocity velocityY = initialConditions.velocityY;
            bool onGround = position.Y <= groundY;

            for (int i = 0; i < FadeOutTime; i++, tick++) {
                AnimationFrame frame = player.CurrentFrame;
                if (player.tick == 0) {
                    position.X += facingLeft ? -frame.positionDelta.X : frame.positionDelta.X;
                    position.Y += frame.positionDelta.Y;
                    if (methodTable != null && methodTable.MovePrediction != null)
                        methodTable.MovePrediction(owner, new PredictionStart(position, facingLeft, tick), groundY, player.animation, player.frame, frame.triggers, definitions, prereadDangerBuffer, aim);
                }

                position.X += Character.UpdateAndGetSlideXDelta(ref slideVelocity, onGround);
                if (steer)
                    position.X += initialConditions.movementX * MoveSpeed.GetMoveSpeedForFrame(tick, initialConditions.speedX);

                if (applyGravity && !onGround) {
                    position.Y = velocityY.Update(position.Y, -40);
                    if (position.Y <= groundY) {
                        position.Y = groundY;
                        onGround = true;
                    }
                }

                if (frame.triggers != null && frame.triggers.Contains(Symbols.Attack))
                    WriteMask(frame, position, facingLeft, tick, DangerBuffer.FlagForDirection(facingLeft), prereadDangerBuffer, aim);

                if (player.Done || (airAttackState != null && applyGravity && onGround))
                    break;
                player.Tick();
            }

            if (aim != null)
                aim->WriteEndPosition(position, tick);
        }

        /// <summary>
        /// An effect that stands where it is put and hits on its Attack frames, played from the
        /// given frame and tick until done (a looped one for FadeOutTime ticks). Returns where and
        /// when it ends, so effects that follow each other can be chained.
        /// </summary>
        public static PredictionStart GetPredictionForEffectAnimation(Animation animation, PredictionStart start, byte* dangerBuffer, AimSetup* aim, int fromFrame = 0, int fromTick = 0) {
            var player = new AnimationPlayer(animation) { frame = fromFrame, tick = fromTick };
            for (int i = 0; i < FadeOutTime; i++, start.tick++) {
                AnimationFrame frame = player.CurrentFrame;
                if (player.tick == 0) {
                    start.position.X += start.facingLeft ? -frame.positionDelta.X : frame.positionDelta.X;
                    start.position.Y += frame.positionDelta.Y;
                }
                if (frame.triggers != null && frame.triggers.Contains(Symbols.Attack))
                    WriteMask(frame, start.position, start.facingLeft, start.tick, 0, dangerBuffer, aim);
                if (player.Done)
                    break;
                player.Tick();
            }
            return start;
        }

        /// <summary>
        /// Writes the frame's attack mask, placed at position (world zero), for one tick. Without
        /// direction flags the danger is marked as coming from position.X.
        /// </summary>
        internal static void WriteMask(AnimationFrame frame, Point position, bool facingLeft, int tick, DangerFlags flags, byte* dangerBuffer, AimSetup* aim) {
            Mask mask;
            if (!frame.masks.TryGetBestValue(Symbols.Attack, out mask))
                return;
            var boundsW0 = new Bounds(mask.GetTransformedMaskData(new Position(position, 0), facingLeft).Bounds);
            if (!boundsW0.HasPositiveArea)
                return;
            if (dangerBuffer != null)
                DangerBuffer.Write(dangerBuffer, boundsW0, tick, tick + 1, flags, position.X);
            if (aim != null)
                aim->Write(boundsW0, tick, tick + 1);
        }
    }
}
