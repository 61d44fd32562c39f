/*
 * A bouncing projectile built on Bomb. Its first ceiling, wall or ground impact starts a 60-tick
 * expiry countdown, and the ball destroys itself when the countdown runs out. Every impact plays a
 * sound cue, but only the first ground impact also spawns an explosion effect. The same countdown
 * sets how far ahead the AI move prediction looks and which tint is used to draw the ball during
 * its last ticks.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class CatBall: Bomb, ISpecialProjectile
    {
        /// <summary>
        /// Ticks left before the ball destroys itself. A value of 0 means no impact has started the
        /// countdown, so the impact handlers set it only when it is 0 and later bounces don't
        /// extend it.
        /// </summary>
        private byte expiryCountdown;
        private const int expiryTime = 60;
        private const int whiteFlashTime = 8;

        public CatBall(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY, int velocityX256, int velocityY256) : base(updateContext.Definitions.catBall, owner, damageSource, updateContext, offsetX, offsetY, velocityX256, velocityY256)
        {
        }

        /// <summary>
        /// Static form of the prediction that needs no instance: it forwards the catBall definition
        /// and a false flag to the base Predict.
        /// </summary>
        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, int velocityX256, int velocityY256, byte* dangerBuffer, AimSetup* aim)
        {
            Predict(definitions.catBall, false, start, groundY, velocityX256, velocityY256, dangerBuffer, aim);
        }

        public override unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            // Uses the ticks left on the countdown as the prediction length, or a fixed 45 while
            // no impact has started the countdown.
            base.GetMovePrediction(updateContext, tickOffset, expiryCountdown <= 0 ? 45 : expiryCountdown, dangerBuffer, aim);
        }

        public override bool CanBeBlocked
        {
            get { return true; }
        }

        public override bool FaceDirectionOfTravel
        {
            get { return true; }
        }

        protected override bool OnHitCeiling(UpdateContext updateContext)
        {
            PlayImpactCue(updateContext);
            if (expiryCountdown == 0)
            {
                expiryCountdown = expiryTime;
            }

            return false;
        }

        protected override bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
        {
            PlayImpactCue(updateContext);
            if (expiryCountdown == 0)
            {
                expiryCountdown = expiryTime;
            }

            return false;
        }

        /// <summary>
        /// Unlike the ceiling and wall handlers, this returns true. On the first impact only, it
        /// also spawns an Explode effect at the ball's position and facing.
        /// </summary>
        protected override bool OnHitGround(UpdateContext updateContext)
        {
            PlayImpactCue(updateContext);
            if (expiryCountdown == 0)
            {
                expiryCountdown = expiryTime;
                updateContext.Spawn(new SimpleEffect(animationSet, updateContext, Symbols.Explode, position, facingLeft));
            }

            return true;
        }

        private void State_Ballistic_BeginState(UpdateContext updateContext, State previousState)
        {
            Animation animation;
            // Picks one of the set's untagged animation choices using the update's random number,
            // then swaps it in through SetWithoutRestart rather than with a restarting set.
            animationSet.animations.TryGetBestValueChoice(TagSet.Empty, updateContext.random.Next(), out animation);
            currentAnimation.SetWithoutRestart(animation);
        }

        private void PlayImpactCue(UpdateContext updateContext)
        {
            // Plays the current animation's own cue when it is not blank, otherwise the default
            // weapon bounce sound.
            if (!string.IsNullOrWhiteSpace(currentAnimation.animation.cue))
                updateContext.PlayCueWorld(currentAnimation.animation.cue, this);
            else
                updateContext.PlayCueWorld(CueName.DefaultWeaponBounceSound, this);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // The countdown runs after base.Update. Starting from 60 on impact, the 60th update
            // after that brings it to 0 and destroys the ball.
            if (expiryCountdown > 0)
            {
                expiryCountdown--;
                if (expiryCountdown == 0)
                {
                    updateContext.Destroy(this);
                }
            }
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            // While the countdown is between 8 and 1, the frame is drawn with a white, zero-alpha
            // color instead of plain white. Before any impact the countdown is 0, so the plain
            // white mask is used.
            var mask = expiryCountdown > 0 && expiryCountdown <= whiteFlashTime ? new Color(255, 255, 255, 0) : Color.White;
            currentAnimation.CurrentFrame.Draw(drawContext, this.GetRenderPosition(sp), facingLeft, mask);
        }
    }
}
