/*
 * A nature-category weapon that breaks on its first hit, adds no rotation per frame and offers a
 * pitch of 1750 as its default throw. Both constructors run Initialize to set that hit count. Its
 * restitution is 102 and its ground friction 50, in the base class's 256-suffixed units.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class Snowball : BreakableWeapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Nature; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Snowball; }
		}

		public override int Rotation256PerFrame
		{
			// Returning 0 adds no rotation on any frame.
			get { return 0; }
		}

		public override int CoefficientOfRestitution256
		{
			get { return 102; }
		}

		public override int GroundFriction256
		{
			get { return 50; }
		}

		public Snowball(Position position, AnimationSet animationSet) : base(position, animationSet)
		{
			Initialize();
		}

		public Snowball(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			Initialize();
		}

		void Initialize()
		{
			HitsBeforeBreaking = 1;
		}

		public override ThrowInfo GetDefaultThrow()
		{
			// Default throw for this weapon: a pitch built from the value 1750.
			return ThrowInfo.Pitch(1750);
		}
	}
}
