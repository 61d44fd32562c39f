using System;

namespace IXNOLIX.Engine.Story
{
	// Collection progress kept in StoryProgress, each stored as one byte. Every bit is one part;
	// All holds every part, and progress counts its bits.

	[Flags]
	public enum RoboParts : byte
	{
		None = 0,
		Legs = 1 << 0,
		Arms = 1 << 1,
		Torso = 1 << 2,
		Head = 1 << 3,
		All = Legs | Arms | Torso | Head,
	}

	/// <summary>
	/// CanBuyHat is no part of its own: the suit store sells the hat once the four other parts
	/// are owned.
	/// </summary>
	[Flags]
	public enum SuitParts : byte
	{
		None = 0,
		Shoes = 1 << 0,
		Pants = 1 << 1,
		Tie = 1 << 2,
		Jacket = 1 << 3,
		Hat = 1 << 4,
		All = Shoes | Pants | Tie | Jacket | Hat,
		CanBuyHat = Shoes | Pants | Tie | Jacket,
	}

	[Flags]
	public enum AdoptedCats : byte
	{
		None = 0,
		Bigby = 1 << 0,
		Caramel = 1 << 1,
		Fizzy = 1 << 2,
		Skye = 1 << 3,
		Steve = 1 << 4,
		All = Bigby | Caramel | Fizzy | Skye | Steve,
	}

	/// <summary>
	/// A box in a level takes its flag from its name (Enum.TryParse), so the names are the ones a
	/// level's boxes carry.
	/// </summary>
	[Flags]
	public enum MysteryBoxes : byte
	{
		None = 0,
		One = 1 << 0,
		Two = 1 << 1,
		Three = 1 << 2,
		Four = 1 << 3,
		Five = 1 << 4,
		Six = 1 << 5,
		Seven = 1 << 6,
		Eight = 1 << 7,
		All = One | Two | Three | Four | Five | Six | Seven | Eight,
	}

	[Flags]
	public enum FoodShopsPatronized : byte
	{
		None = 0,
		BurgerShack = 1 << 0,
		CarnitasWay = 1 << 1,
		LeJambonCache = 1 << 2,
		ChickenBurger = 1 << 3,
		MaosSushi = 1 << 4,
		MervsBurger = 1 << 5,
		WeeMart = 1 << 6,
	}

	[Flags]
	public enum BookfaceBooksBought : byte
	{
		None = 0,
		BrownBook = 1 << 0,
		RedBook = 1 << 1,
		GreenBook = 1 << 2,
		BlueBook = 1 << 3,
		PurpleBook = 1 << 4,
	}

	[Flags]
	public enum OstubashRecordsBought : byte
	{
		None = 0,
		Ackwrite = 1 << 0,
		DatThinna = 1 << 1,
		MassAJoke = 1 << 2,
		GodsendBlitz = 1 << 3,
		DigitalFiend = 1 << 4,
	}

	[Flags]
	public enum GeoffreysComicsBought : byte
	{
		None = 0,
		DerniereCriDePlume = 1 << 0,
		ArachnidGuy = 1 << 1,
		CaptainGreedy = 1 << 2,
		MajorAmerica = 1 << 3,
		SadshirtDude = 1 << 4,
		WondrousLady = 1 << 5,
	}
}
