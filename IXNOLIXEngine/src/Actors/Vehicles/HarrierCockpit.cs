/*
 * A cockpit actor with no states of its own whose only added behaviour is a red crash flash: once
 * crashingStartedAt holds a frame number, Update sets a two-frame red count on the same quickening
 * schedule as Harrier, and Draw paints the current frame tinted by GetSelfColor over whatever
 * base.Draw renders.
 */
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Vehicles
{
	class HarrierCockpit : Actor
	{
		/// <summary>
		/// -1 means not crashing; nothing in this class sets it.
		/// </summary>
		public int crashingStartedAt = -1;

		protected byte redFlashFrames = 0;

		public HarrierCockpit(AnimationSet animationSet) : base(animationSet) {}

		public HarrierCockpit(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {}

		public Color GetSelfColor()
		{
			return redFlashFrames != 0 ? new Color(255, 0, 0, 0) : Color.White;
		}

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			if (redFlashFrames > 0)
			{
				--redFlashFrames;
			}

			int deltaFrames = updateContext.GameState.frameCounter - crashingStartedAt;

			if (crashingStartedAt > -1)
			{
				if (deltaFrames > Fixed65536.FromDivision(90, 2))
				{
					if (deltaFrames % 8 >= 4)
						redFlashFrames = (1 + 1);		// two frames on
				}
				else if (deltaFrames > (Fixed65536.FromDivision(90, 3)))
				{
					if (deltaFrames % 16 >= 8)
						redFlashFrames = (1 + 1);     // two frames on
				}
				else if (deltaFrames > (Fixed65536.FromDivision(90, 4)))
				{
					if (deltaFrames % 32 >= 16)
						redFlashFrames = (1 + 1);     // two frames on
				}
			}
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			// The base draw comes first, so the tinted copy of the current frame is painted on top
			// of it.
			base.Draw(drawContext, tag, sp);

			Color selfColour = GetSelfColor();
			this.currentAnimation.CurrentFrame.Draw(drawContext, GetRenderPosition(sp), false, selfColour);
		}
	}
}
