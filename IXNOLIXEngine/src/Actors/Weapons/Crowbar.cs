/*
 * Declares the Crowbar as a Construction-category Weapon that sets only its type and a 1200
 * default pitch, with both constructors forwarding their arguments unchanged.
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
	public class Crowbar : Weapon
	{
		public override WeaponCategory Category
		{
			get
			{
				return WeaponCategory.Construction;
			}
		}

		public override WeaponType Type
		{
			get
			{
				return WeaponType.Crowbar;
			}
		}

		public Crowbar(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : 
			base(thing, updateContext)
		{
		}
		
		/// <summary>
		/// Takes a ready Position and AnimationSet instead of a level Thing and UpdateContext.
		/// </summary>
		public Crowbar(Position position, AnimationSet animationSet) : 
			base(position, animationSet)
		{
		}

		public override ThrowInfo GetDefaultThrow() { return ThrowInfo.Pitch(1200); }
	}
}
