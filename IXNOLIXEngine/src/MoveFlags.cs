using System;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// A move table entry's flags: the categories a move can start from (what the character is
	/// doing or holding), its move type, fixed conditions, AI hints, and the Has* bits MoveTable
	/// derives from the entry's data.
	/// </summary>
	[Flags]
	public enum MoveFlags : uint
	{
		None = 0,

		// Categories
		Grounded = 1u << 0,
		Airborne = 1u << 1,
		Running = 1u << 2,
		Weapon = 1u << 3,
		GrappleFront = 1u << 4,
		GrappleBack = 1u << 5,
		FullNelson = 1u << 6,
		GrappleBoth = GrappleFront | GrappleBack,
		CategoriesHoldingNothing = Grounded | Airborne | Running,
		AllCategoryFlags = Grounded | Airborne | Running | Weapon | GrappleFront | GrappleBack | FullNelson,

		// Move types
		Standard = 1u << 7,
		Special = 1u << 8,
		PunchCharge = 1u << 9,
		KickCharge = 1u << 10,
		State = 1u << 11,
		AnyCharge = PunchCharge | KickCharge,
		AllMoveTypesExceptCharge = Standard | Special | State,
		AllMoveTypes = Standard | Special | AnyCharge | State,

		// Fixed conditions
		CurrentAnimationDone = 1u << 12,
		IsOnGround = 1u << 13,
		IsInAir = 1u << 14,
		AllFixedConditions = CurrentAnimationDone | IsOnGround | IsInAir,
		CrouchMove = CurrentAnimationDone,
		NoGround = IsOnGround,
		NoAir = IsInAir,

		// Downed targets
		HintRequireDownedCharacter = 1u << 15,
		CouldAttackHitADownedCharacter = 1u << 16,
		IsOverADownedCharacter = 1u << 17,
		AllRequireDownedCharacter = HintRequireDownedCharacter | CouldAttackHitADownedCharacter | IsOverADownedCharacter,

		// AI
		AiSkip = 1u << 18,
		AiDodge = 1u << 19,
		AiRepeatAction = 1u << 20,

		AltMove = 1u << 21,
		NeverBoring = 1u << 22,

		// Set by MoveTable.Add from the entry's data
		HasUnlockIndex = 1u << 23,
		HasSpecialPoints = 1u << 24,
		HasFromState = 1u << 25,
		HasMoveCondition = 1u << 26,
		HasMoveFindVictims = 1u << 27,
		HasStatelessAction = 1u << 28,
	}
}
