namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// Stored as one byte. The 36 weapons 0..35 are drawn at random (random % 36) and the pawn shop
	/// keeps one bit per weapon, with its items indexed by this value. Hands and NumberOne_MiniGolf
	/// are no pickable weapon: they sit at the top of the byte range, where the pawn shop's
	/// 5-bit shift lands on blacklisted weapons (Mouse, CatSword), so they are never stocked.
	/// </summary>
	public enum WeaponType : byte
	{
		Bat,
		Pipe,
		Baseball,
		TrashCan,
		Rock,
		Crate,
		Tire,
		Snowball,
		IceBlock,
		BrassKnuckles,
		FishBowl,
		Blaive,
		Wrench,
		Whip,
		Boomerang,
		Fish,
		Rake,
		ExerciseBall,
		BowlingBall,
		Barbell,
		Stick,
		GolfClub,
		SteelChair,
		Football,
		Crowbar,
		Dodgeball,
		Basketball,
		Hat,
		Milk,
		Yarn,
		Mouse,
		CatSword,
		GoldTrashCan,
		DoubleBat,
		MorningStar,
		CompactDisc,

		Count,

		NumberOne_MiniGolf = 254,
		Hands = 255,
	}
}
