using System;

namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// A move list entry's category bits. The moves list menu filters by one of its tab values
	/// (General, InTheAir, OnTheGround, Specials, Grapples, ComboList) with HasFlag, and All shows
	/// everything.
	/// </summary>
	[Flags]
	public enum MoveListCategory
	{
		None = 0,
		General = 1 << 0,
		SpecialAttack = 1 << 1,
		Grapple = 1 << 2,
		OnlyInAir = 1 << 3,
		AlsoInAir = 1 << 4,
		Guard = 1 << 5,
		ComboList = 1 << 6,

		Specials = SpecialAttack,
		Grapples = Grapple,
		InTheAir = OnlyInAir,
		OnTheGround = AlsoInAir,
		All = General | SpecialAttack | Grapple | OnlyInAir | AlsoInAir | Guard | ComboList,
	}
}
