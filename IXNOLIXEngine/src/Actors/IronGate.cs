/*
 * A door whose opening depends on gang story flags rather than the clock: it can open while gangs
 * are not hostile, and otherwise only while ShouldSlickAppearAgain is false.
 */
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
	public class IronGate : Door
	{
		public IronGate (AnimationSet animationSet) : base(animationSet)
        {
        }

        public IronGate(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            if (!updateContext.GameState.storyProgress.GangsAreHostile) return true;

            // it's the gang door, and it's closed.

            return !updateContext.GameState.storyProgress.ShouldSlickAppearAgain;
        }
	}
}
