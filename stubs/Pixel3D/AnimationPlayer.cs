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

        public AnimationPlayer(Animation animation)
        {
            this.animation = animation ?? Animation.Blank;
            frame = 0;
            tick = 0;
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
    }
}
