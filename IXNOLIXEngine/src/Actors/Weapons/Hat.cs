/*
 * Hat is a household weapon that spins more slowly than sports balls. It has the same bounce value
 * but a lower ground friction value, and it is thrown as a pitch.
 */
using System;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors.Effects;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class Hat : Weapon
	{
		public override WeaponCategory Category
		{
			get
			{
				return WeaponCategory.Household;
			}
		}

		public override WeaponType Type { get { return WeaponType.Hat; } }

		/// <summary>
		/// 700 per frame, versus 1200 for SportsBall.
		/// </summary>
		public override int Rotation256PerFrame
		{
			get
			{
				return 700;
			}
		}

		public override int CoefficientOfRestitution256
		{
			get
			{
				return 204;
			}
		}

		public override int GroundFriction256
		{
			get
			{
				return 183;
			}
		}

		public Hat(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public Hat(Position position, AnimationSet animationSet) : base(position, animationSet) { }

		/// <summary>
		/// Pitch takes one value, unlike the two-value Throw used by Basketball.
		/// </summary>
		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1536);
		}
	}
}
