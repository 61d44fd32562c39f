using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	/// <summary>
	/// Dodgeball is a SportsBall whose default throw depends on whether its owner is airborne.
	/// </summary>
	public class Dodgeball : SportsBall
	{
		public override WeaponType Type { get { return WeaponType.Dodgeball; } }

		public Dodgeball(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public Dodgeball(Position position, AnimationSet animationSet) : base(position, animationSet) { }

		public override ThrowInfo GetDefaultThrow()
		{
			// An airborne owner throws with a negative second component, for example Throw(1460,
			// -760). A grounded owner, or no owner at all, gets Pitch(1460).
			if (owner != null && !owner.OnGround)
				return ThrowInfo.Throw(1460, -760);
			else
				return ThrowInfo.Pitch(1460);
		}
	}
}
