/*
 * HiddenBook.Create builds a simple effect from the hiddenBook animations at the given position,
 * not facing left, and initializes it before returning it.
 */
namespace IXNOLIX.Engine.Actors.Props
{
	public class HiddenBook : Actors.Effects.SimpleEffect
	{
		public HiddenBook(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet)
		{ }


		public static HiddenBook Create(UpdateContext updateContext, Pixel3D.Position position)
		{
			var c = new HiddenBook(updateContext.Definitions.hiddenBook);
			c.position = position;
			c.facingLeft = false;
			c.Initialize(updateContext, null, 0, 0, false);
			return c;
		}
	}
}
