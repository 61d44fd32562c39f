/*
 * A heavy nature-category weapon that breaks after 10 hits. Both constructors, the level-placed
 * one and the one taking a position, call Initialize, so every block starts with the same hit
 * count. Its restitution of 100 and friction of 247 are in the base class's 256-suffixed units.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class IceBlock : BreakableWeapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Nature; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.IceBlock; }
		}

		public override bool IsHeavy
		{
			get { return true; }
		}

		public override int CoefficientOfRestitution256
		{
			get { return 100; }
		}

		public override int GroundFriction256
		{
			get { return 247; }
		}
		
		public override int Mass
		{
			get { return 10; }
		}

		public IceBlock(Thing thing, UpdateContext updateContext) :base(thing, updateContext)
		{
			Initialize();
		}

		public IceBlock(Position position, AnimationSet animationSet) : base(position, animationSet)
		{
			Initialize();	
		}

		void Initialize()
		{
			// Kept in one helper so both construction paths stay in step.
			HitsBeforeBreaking = 10;
		}
	}
}
