/*
 * A Construction-category weapon of type Wrench whose only behaviour of its own is a default throw
 * of ThrowInfo.Pitch(1200), matching Pipe. Construction passes straight to Weapon.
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
	public class Wrench : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Construction; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Wrench; }
		}

		public Wrench(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public Wrench(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1200);
		}
	}
}
