/*
 * Predicts an Ambulator's motion a few ticks ahead, so that callers can ask where its attack mask
 * would land. The constructor seeds its own fields from the source: animation, position, vertical
 * velocity and a horizontal direction taken from the last input. It also samples the ground height
 * under the source. Each Tick advances the animation, any walk or run movement and any falling, in
 * that order. GetDamageBounds then returns the attack mask's rectangle at the predicted position,
 * or null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine {
    internal struct AmbulatorPredictor {
        public Ambulator source;
        public int direction;
        public Position position;
        public AnimationPlayer animation;
        public PackedVelocity velocityY;
        public int groundHeight;
        public bool didHitGround;
        
        public AmbulatorPredictor(UpdateContext updateContext, Ambulator source) {
            this.source = source;
            this.animation = source.currentAnimation;
            this.position = source.position;
            this.velocityY = source.velocityY;
            this.direction = 0;
            // Direction ends as -1, 0 or +1; holding both Left and Right cancels to 0.
            if ((source.lastInput & PlayerButton.Left.AsInput()) != 0) this.direction--;
            if ((source.lastInput & PlayerButton.Right.AsInput()) != 0) this.direction++;
            // Ground is searched from 8 left to 9 right of X, and from the current Y up to 32
            // above it.
            this.groundHeight = updateContext.physics.GetGroundHeightInXRange(
                position.X + -8, position.X + 9,
                position.Z,
                position.Y, position.Y + 32,
                source);
            this.didHitGround = false;
        }

        public void Tick(int frameNumber) {
            animation.Tick();
            Position movement = animation.PositionDeltaThisTick();
            // The animation's X delta is scaled by direction, so with no horizontal input its own
            // horizontal motion is dropped.
            movement.X = movement.X * this.direction;
            this.position += movement;

            // Walking, running and being airborne are read from the source's current flags, so
            // they stay fixed across predicted ticks.
            if (this.source.didWalk || this.source.didRun) {
                var moveRate = this.source.GetMoveRate();
                position.X += (int)(this.direction * MoveSpeed.GetMoveSpeedForFrame(frameNumber, this.source.didRun ? moveRate.runSpeedX : moveRate.walkSpeedX));
            }

            if (!this.source.OnGround) {
                // Gravity is -46 while rising; when not rising it is -102 after a user jump and
                // -40 otherwise.
                this.position.Y = velocityY.Update(position.Y, velocityY.Velocity256 > 0 ? -46 : (this.source.didUserJump ? -102 : -40));
                // Landing clamps Y to the sampled ground, and didHitGround then makes
                // GetDamageBounds return null.
                if (position.Y < groundHeight) {
                    this.position.Y = groundHeight;
                    this.didHitGround = true;
                }
            }
        }

        public Rectangle? GetDamageBounds()
        {
            if (animation.Done)
                return null;
            if (didHitGround)
                return null;

            List<string> triggers = animation.CurrentFrame.triggers;
            Mask mask;

            if (triggers != null &&
                triggers.Contains(Symbols.Attack) &&
                animation.CurrentFrame.masks.TryGetBestValue(Symbols.Attack, out mask))
            {
                return mask.GetTransformedMaskData(position, source.facingLeft).Bounds;
            }
            return null;
        }
    }
}
