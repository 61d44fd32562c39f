/*
 * A Sports-category weapon of type Football that overrides three physics tuning values and uses
 * ThrowInfo.Pitch(1536) as its default throw. Everything else is inherited from Weapon.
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
	public class Football : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Sports; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Football; }
		}

		public override int Rotation256PerFrame { get { return 700; } }
		/// <summary>
		/// Restitution 204 is twice the 102 used by Rock and SteelChair, and ground friction 254 is
		/// more than five times their 50.
		/// </summary>
		public override int CoefficientOfRestitution256 { get { return 204; } }
		public override int GroundFriction256 { get { return 254; } }

		public Football(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public Football(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1536);
		}
	}
}
