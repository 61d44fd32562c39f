namespace IXNOLIX.Engine.LevelBehaviours
{
	/// <summary>
	/// Where a level sits on the world map: a district and its west, central or east part.
	/// Missing is the default for behaviours that do not say; Unknown is for levels off the map.
	/// </summary>
	public enum MapDistrict : byte
	{
		Missing,
		Unknown,
		Flashback,
		FlatironsWest,
		FlatironsCentral,
		FlatironsEast,
		ForestWest,
		ForestCentral,
		ForestEast,
		LittleTokyoWest,
		LittleTokyoCentral,
		LittleTokyoEast,
		MervilleWest,
		MervilleCentral,
		MervilleEast,
		MervilleHarrier,
		OakHillWest,
		OakHillCentral,
		OakHillEast,
		OceanHeightsWest,
		OceanHeightsCentral,
		OceanHeightsEast,
		OldRCHSWest,
		OldRCHSCentral,
		OldRCHSEast,
		RCHSWest,
		RCHSCentral,
		RCHSEast,
		RollingwoodWest,
		RollingwoodCentral,
		RollingwoodEast,
		SticksvilleWest,
		SticksvilleCentral,
		SticksvilleEast,
	}

	public enum WeatherType : byte
	{
		None,
		Raining,
		Snowing,
	}

	/// <summary>
	/// A dojo's index into Definitions.dojoItemsBank.
	/// </summary>
	public enum DojoType : byte
	{
		MartialArtsDojo = 0,
		WrestlingDojo = 1,
		SpecialsDojo = 2,
		Merlins = 3,
	}
}
