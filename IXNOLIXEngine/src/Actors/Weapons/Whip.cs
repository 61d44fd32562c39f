/*
 * Two non-throwable MartialArts weapons. Whip reports CanThrow as false and does not override the
 * default throw. MorningStar extends Whip, inheriting its category and throw rule, and changes
 * only its type and exclusivity.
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
	public class Whip : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.MartialArts; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Whip; }
		}

		/// <summary>
		/// Setting this to false is the only behaviour Whip changes from Weapon.
		/// </summary>
		public override bool CanThrow
		{
			get { return false; }
		}

		public Whip(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public Whip(Position position, AnimationSet animationSet) : base(position, animationSet) { }
	}

	public class MorningStar : Whip
	{
		public override WeaponType Type
		{
			get { return WeaponType.MorningStar; }
		}

		/// <summary>
		/// MorningStar shares this exclusive flag with DoubleBat.
		/// </summary>
		public override bool IsExclusive
		{
			get { return true; }
		}
		
		public MorningStar (IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public MorningStar (Position position, AnimationSet animationSet) : base(position, animationSet) { }
	}
}
