/*
 * SwingSetBeam is a static actor that forces itself to be drawn after every Swings actor in the
 * game state, so the beam always appears in front of them.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Props
{
	public class SwingSetBeam : Actor
	{
		public SwingSetBeam(AnimationSet animationSet) : base(animationSet) { }
		public SwingSetBeam(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
		{
			// we have to be drawn in front of swings

			foreach (var a in readOnlyGameState.actors)
			{
				if (a is Swings)
				{
					// Order constraints are added for each Swings instance before the beam
					// registers itself.
					sortedDrawList.ForceDrawOrderDeferred(a, 0, this, 0);
				}
			}

			base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
		}
	}
}
