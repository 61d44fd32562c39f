/*
 * Defines a household-category weapon that reports itself as exclusive, supplies fixed rotation,
 * restitution and friction constants, and offers a default pitched throw, while passing both ways
 * of construction straight to the Weapon base class.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class CompactDisc : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Household; }
		}

		public override WeaponType Type
		{
			get { return WeaponType.CompactDisc; }
		}

		public override Boolean IsExclusive
		{
			get { return true; }
		}

		public override Int32 Rotation256PerFrame
		{
			get { return 700; }
		}

		public override Int32 CoefficientOfRestitution256
		{
			get { return 204; }
		}

		public override Int32 GroundFriction256
		{
			get { return 254; }
		}

		/// <summary>
		/// Both constructors only forward to the matching base constructor (from a Thing with an
		/// update context, or from a position with an animation set) and add no setup of their own.
		/// </summary>
		public CompactDisc(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public CompactDisc(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{
		}

		/// <summary>
		/// Each call yields a pitch throw built from the same fixed value.
		/// </summary>
		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1536);
		}
	}
}
