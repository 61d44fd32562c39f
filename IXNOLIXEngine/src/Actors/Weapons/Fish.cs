/*
 * A Nature-category weapon of type Fish whose only behaviour of its own is a default throw of
 * ThrowInfo.Pitch(1536). Construction, whether from a level Thing or from a position and animation
 * set, goes straight to Weapon.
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
	public class Fish : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Nature; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Fish; }
		}

		public Fish(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public Fish(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1536);
		}
	}
}
