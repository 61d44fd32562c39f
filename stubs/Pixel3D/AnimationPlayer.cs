// Stand-in for the Pixel3D engine's AnimationPlayer: steps through an Animation's frames tick by tick.

namespace Pixel3D.Animations
{
    /// <summary>
    /// tick counts the ticks already spent on the current frame. A frame's cue, triggers and
    /// position delta belong to its first tick (tick 0).
    /// </summary>
    public struct AnimationPlayer
    {
        public Animation animation;
        public int frame;
        public int tick;
        /// <summary>Set once the animation has run through to its end, looped or not.</summary>
        public bool reachedEnd;

        public AnimationPlayer(Animation animation)
        {
            this.animation = animation ?? Animation.Blank;
            frame = 0;
            tick = 0;
            reachedEnd = false;
        }

        public AnimationFrame CurrentFrame
        {
            get { return animation.Frames[frame]; }
        }

        public bool OnLastFrame
        {
            get { return frame >= animation.FrameCount - 1; }
        }

        /// <summary>A looped animation is never done; another is done once its last frame has run out.</summary>
        public bool Done
        {
            get { return !animation.isLooped && OnLastFrame && tick >= CurrentFrame.delay; }
        }

        /// <summary>True after the first full play, even for a looped animation.</summary>
        public bool DoneOnce
        {
            get { return reachedEnd || Done; }
        }

        /// <summary>The tick after this one starts the animation over (or, unlooped, is past its end).</summary>
        public bool OnLastTickOfCurrentLoop
        {
            get { return OnLastFrame && tick == CurrentFrame.delay - 1; }
        }

        public void SetCurrentFrame(int frame)
        {
            this.frame = frame;
            tick = 0;
        }

        /// <summary>Moves straight to the start of the next frame, as if the current one had run out.</summary>
        public void AdvanceFrame()
        {
            if (!OnLastFrame)
            {
                SetCurrentFrame(frame + 1);
            }
            else if (animation.isLooped)
            {
                SetCurrentFrame(0);
                reachedEnd = true;
            }
            else
            {
                tick = CurrentFrame.delay;
            }
        }

        public void Tick()
        {
            if (Done)
            {
                return;
            }
            tick++;
            if (tick < CurrentFrame.delay)
            {
                return;
            }
            if (!OnLastFrame)
            {
                frame++;
                tick = 0;
            }
            else if (animation.isLooped)
            {
                frame = 0;
                tick = 0;
                reachedEnd = true;
            }
        }

        /// <summary>Switches to animation from its start, unless it is already playing.</summary>
        public void SetWithoutRestart(Animation animation)
        {
            if (this.animation != animation)
            {
                this = new AnimationPlayer(animation);
            }
        }

        public string CueThisTick()
        {
            return tick == 0 ? CurrentFrame.cue : null;
        }

        public System.Collections.Generic.List<string> TriggersThisTick()
        {
            return tick == 0 ? CurrentFrame.triggers : null;
        }

        public Position PositionDeltaThisTick()
        {
            return tick == 0 ? CurrentFrame.positionDelta : Position.Zero;
        }

        public static bool operator ==(AnimationPlayer a, AnimationPlayer b)
        {
            return a.animation == b.animation && a.frame == b.frame && a.tick == b.tick && a.reachedEnd == b.reachedEnd;
        }

        public static bool operator !=(AnimationPlayer a, AnimationPlayer b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is AnimationPlayer && this == (AnimationPlayer)obj;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(animation, frame, tick, reachedEnd);
        }
    }
}
