using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	/// <summary>
	/// GoldTrashCan is a TrashCan variant with its own weapon type, marked as exclusive.
	/// </summary>
	public class GoldTrashCan : TrashCan
	{
		public override WeaponType Type { get { return WeaponType.GoldTrashCan; } }
		/// <summary>
		/// The base TrashCan returns its own value for this; here it is always true.
		/// </summary>
		public override bool IsExclusive { get { return true; } }

		public GoldTrashCan(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public GoldTrashCan(Position position, AnimationSet animationSet) : base(position, animationSet) { }
	}
}
