/*
 * A bat variant that keeps all of Weapons.Bat's behaviour, changing only its reported type to
 * DoubleBat and marking itself exclusive; both constructors pass their arguments unchanged to the
 * base.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Navigation;
using Pixel3D.Physics;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors
{
	public class DoubleBat : Weapons.Bat
	{
		public override WeaponType Type
		{
			get { return WeaponType.DoubleBat; }
		}

		public override bool IsExclusive
		{
			get { return true; }
		}

		public DoubleBat(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public DoubleBat(Position position, AnimationSet animationSet) : base(position, animationSet) { }
	}
}
