/*
 * Declares BrassKnuckles as a MartialArts Weapon that overrides only category, type and default
 * throw, leaving the physics tuning that Blaive overrides at base values.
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
	public class BrassKnuckles : Weapon
	{
		public override WeaponCategory Category
		{
			get
			{
				return WeaponCategory.MartialArts;
			}
		}

		public override WeaponType Type
		{
			get
			{
				return WeaponType.BrassKnuckles;
			}
		}

		public BrassKnuckles(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : 
			base(thing, updateContext)
		{
		}
		
		public BrassKnuckles(Position position, AnimationSet animationSet) : 
			base(position, animationSet)
		{
		}

		/// <summary>
		/// Same 1200 pitch as Bat and Crowbar, below the 1536 of Blaive and Boomerang.
		/// </summary>
		public override ThrowInfo GetDefaultThrow() { return ThrowInfo.Pitch(1200); }
	}
}
