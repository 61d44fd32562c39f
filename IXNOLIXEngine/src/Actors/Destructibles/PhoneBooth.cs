/*
 * A breakable prop that starts with 20 stamina, built either from a level thing with its update
 * context or directly from an animation set.
 */
namespace IXNOLIX.Engine.Actors.Destructibles
{
	using Pixel3D;
	using Pixel3D.Animations;
	using IXNOLIX.Engine.Levels;

	// Include Microsoft Xna
	using Microsoft.Xna.Framework;

	public class PhoneBooth : Prop
	{
		public override bool IsBreakable
		{
			get
			{
				return true;
			}
		}
		public PhoneBooth(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{ }

		public PhoneBooth(AnimationSet animationSet)
			: base(animationSet)
		{ }

		/// <summary>
		/// Sealed, so classes derived from the booth cannot change this starting value.
		/// </summary>
		public sealed override short StartingStamina
		{
			get { return 20; }
		}
	}
}
