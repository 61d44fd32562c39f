/*
 * A Nature-category weapon of type Rock with its own rotation, bounce and friction values and a
 * default throw of ThrowInfo.Pitch(1020).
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
	public class Rock : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Nature; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Rock; }
		}

		/// <summary>
		/// SteelChair uses these same three values. Restitution 102 is half the Football's 204, and
		/// friction 50 is far below its 254.
		/// </summary>
		public override int Rotation256PerFrame { get { return 500; } }
		public override int CoefficientOfRestitution256 { get { return 102; } }
		public override int GroundFriction256 { get { return 50; } }

		public Rock(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public Rock(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1020);
		}
	}
}
