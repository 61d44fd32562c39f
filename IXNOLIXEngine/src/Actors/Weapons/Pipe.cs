/*
 * A Construction-category weapon of type Pipe whose only behaviour of its own is a default throw
 * of ThrowInfo.Pitch(1200). Both constructors forward to Weapon unchanged.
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
	public class Pipe : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Construction; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Pipe; }
		}

		public Pipe(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public Pipe(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1200);
		}
	}
}
