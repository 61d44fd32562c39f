/*
 * An abstract actor base layers timed invincibility, sprite blinking, red or white colour flashes
 * and a flash-out removal on top of Ambulator. Update ticks the blink timer and both flash
 * counters once per frame after the base update, and Draw reads them to hide the sprite or tint
 * it. FlashOut starts a six-frame white flash and sets a flag, and Update destroys the actor when
 * that flash reaches zero.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public abstract class MortalHost : Ambulator
    {
        /// <summary>
        /// -1 means no invincibility was ever started, so IsInvincible stays false until
        /// BecomeInvincibleAfterRespawn records a frame.
        /// </summary>
        private int invincibilityStarted = -1;
        private const int InvincibilityDuration = 180;
        /// <summary>
        /// One blink cycle is 16 frames: 6 hidden and 10 shown.
        /// </summary>
        private const int blinkOffTime = 6, blinkOnTime = 10,
            blinkRate = blinkOffTime + blinkOnTime;

        public byte whiteFlashFrames;
        protected byte redFlashFrames;
        private ushort blinkTimer;
        protected bool blinkForever;
        private bool deathRattle;

        protected MortalHost(AnimationSet animationSet) : base(animationSet) { }
        protected MortalHost(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public class TalkingState : StateProvider.State, ICantBeHurt, ICantBeGrabbed, 
            IAiCanChangeFacing
        {
        }

        public class FlashInState : StateProvider.State, ICantBeHit, ICantBeGrabbed
        {
        }

        public void BecomeInvincibleAfterRespawn(UpdateContext updateContext, bool blink = true)
        {
            if (blink)
                StartBlinking(InvincibilityDuration);

            invincibilityStarted = updateContext.GameState.frameCounter;
        }

        public bool IsInvincible(UpdateContext updateContext, int duration = InvincibilityDuration)
        {
            // The caller may pass a shorter duration to test against the same start frame.
            return invincibilityStarted != -1 && !updateContext.TimeElapsed(invincibilityStarted, duration);
        }

        /// <summary>
        /// The sprite is hidden when blinkTimer mod 16 is 1 to 6. Timer 6 gives (6+15)%16 = 5,
        /// hidden; timer 16 gives 15, shown; timer 0 gives 15, so a stopped timer always shows.
        /// </summary>
        public bool BlinkOff => (blinkTimer + blinkRate - 1) % blinkRate < blinkOffTime;

        public void StartBlinking(int duration)
        {
            duration++; // Normally it should start blinking on the very next frame. Just the way it is.
            // This only lengthens a blink; a longer one already running is kept.
            if (duration > blinkTimer)
                blinkTimer = (ushort)duration;
        }

        public void StartBlinkingForever()
        {
            blinkForever = true;
            // BlinkTick reloads 16 whenever the timer reaches 0, so the cycle repeats until
            // StopBlinking clears the flag.
            blinkTimer = blinkRate;
        }

        public void StopBlinking()
        {
            blinkTimer = 0;
            blinkForever = false;
        }

        protected void BlinkTick()
        {
            if (blinkTimer > 0)
                blinkTimer--;
            if (blinkForever && blinkTimer == 0)
                blinkTimer = blinkRate;
        }

        public virtual Color GetSelfColor()
        {
            if (redFlashFrames != 0)
                return new Color(255, 0, 0, 0);
            if (whiteFlashFrames != 0)
                return new Color(255, 255, 255, 0);
            return Color.White;
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            // Hidden frames return before BeginFade, so the fade calls stay paired.
            if (BlinkOff) return;

            int fadeLevel = GetFadeLevel();
            if (fadeLevel > 0)
                drawContext.BeginFade(fadeLevel);

            var selfColor = GetSelfColor();

            currentAnimation.CurrentFrame.Draw(drawContext, GetRenderPosition(sp), facingLeft, selfColor);

            if (fadeLevel > 0)
                drawContext.EndFade(fadeLevel);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            BlinkTick();

            if (whiteFlashFrames > 0)
                whiteFlashFrames--;
            if (redFlashFrames > 0)
                redFlashFrames--;

            // The actor is destroyed on the update where the white flash set by FlashOut has
            // counted down to zero.
            if (deathRattle)
            {
                if (whiteFlashFrames == 0)
                {
                    updateContext.Destroy(this);
                }
            }
        }

        void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Talking), updateContext);
        }

        void State_Talking_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);
            FacingHelper.FaceBestCombatTarget(this, updateContext);
        }

        void State_FlashIn_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            whiteFlashFrames = 6;
            MoveTryFallToGround(updateContext);
            ResetAnimation(new TagSet(Symbols.Stand), updateContext);
        }

        void State_FlashIn_Update(UpdateContext updateContext)
        {
            // The state lasts until the six-frame white flash set on entry runs out.
            if (whiteFlashFrames == 0)
                ReplaceWithGeneralStateOrJump(updateContext);
        }

        public void FlashOut(UpdateContext updateContext)
        {
            // Repeated calls do not restart the flash or delay destruction.
            if (deathRattle) return;
            whiteFlashFrames = 6;
            deathRattle = true;
        }
    }
}
