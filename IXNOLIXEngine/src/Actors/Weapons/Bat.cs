/*
 * Declares the Bat as a Sports-category Weapon that keeps the base physics values and only sets
 * its type and a default throw.
 */
using System;

using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;
using Common;
using Galaxy.Api;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class Bat : Weapon
	{
		public override WeaponCategory Category
		{
			get
			{
				return WeaponCategory.Sports;
			}
		}

		public override WeaponType Type
		{
			get
			{
				return WeaponType.Bat;
			}
		}

		public Bat(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : 
			base(thing, updateContext)
		{
		}
		
		public Bat(Position position, AnimationSet animationSet) : 
			base(position, animationSet)
		{
		}

		/// <summary>
		/// Pitch 1200, lower than the 1536 of Blaive and Boomerang.
		/// </summary>
		public override ThrowInfo GetDefaultThrow() { return ThrowInfo.Pitch(1200); }
	}
}
