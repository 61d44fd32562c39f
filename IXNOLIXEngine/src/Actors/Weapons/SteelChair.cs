/*
 * A Household weapon of type SteelChair whose physics values and default throw of
 * ThrowInfo.Pitch(1020) match Rock exactly; only its category and type differ.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Navigation;
using Pixel3D.Physics;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class SteelChair : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Household; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.SteelChair; }
		}

		/// <summary>
		/// Rotation 500, restitution 102 and friction 50 are identical to Rock's; restitution is
		/// half the Football's 204.
		/// </summary>
		public override int Rotation256PerFrame { get { return 500; } }
		public override int CoefficientOfRestitution256 { get { return 102; } }
		public override int GroundFriction256 { get { return 50; } }

		public SteelChair(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public SteelChair(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1020);
		}
	}
}
