namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// The icon a Charm effect shows over a character's head.
	/// </summary>
	public enum CharmType
	{
		NoCharm,
		Happy,
		Sad,
		Indifferent,
		Love,
		Shock,
		Silent,
		Surprise,
		Talking,
		Exclamation,
		Fear,
		Music,
		Star,
		OhNo,
		Upbeat,
		Sonix,
		TepidMoon,
		HolySymbol,
		BossFight,
		MushroomBomb,
		MasterWords,
		MasterMushrooms,
		HighconFistGift1,
		HighconFistGift3,
	}
}
