using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// Stored as one byte in save games. The twelve heroes come first (names are kept at
	/// (int)type - 1), and a type's unlock bit is 1 &lt;&lt; ((int)type - 1), so the masks written
	/// as numbers in the code depend on this order: 0x0FFF is the heroes, from Alex to Bruno (as
	/// the loops over them run), 0x110 is Kunio and Riki, the cops and Thug are never unlocked, and
	/// the bosses unlocked when beaten (Character.DamageAndDefeat.cs) leave out Chris, Bruno and the Dummy.
	/// </summary>
	public enum CharacterType : byte
	{
		None,

		// Heroes: bits 0..11 of the unlock masks
		Alex,
		Wes,
		Chris,
		Glen,
		Kunio,
		Mike,
		Paul,
		Provie,
		Riki,
		Rudy,
		Ryan,
		Bruno,

		Alexis,
		Agent,
		Danny,
		Dallaria,
		John,
		Lawrence,
		Kevin,
		Mel,
		Derrick,
		Bomber,
		Luchador,
		Nerd,
		RichKid,
		Roid,
		Vixen,
		Squid,
		Cowboy,
		Thug,
		Plague,
		Warlock,
		Abobo,
		Adam,
		Andy,
		Calvin,
		Coach,
		DoctorD,
		Ether,
		Ivan,
		Me,
		Otis,
		Dummy,
		PinkBee,
		Randy,
		Simon,
		Slick,
		Tex,
		Proto,
		FistCop,
		ShieldCop,
		BatonCop,
		GasCop,
		PurpleBee,
		Zombie,
		Sentinel,
		Balto,

		_COUNT,
		Invalid,
	}

	public static class CharacterTypeExtensions
	{
		public static bool IsHero(this CharacterType characterType)
		{
			return characterType >= CharacterType.Alex && characterType <= CharacterType.Bruno;
		}

		public static ulong GetUnlockBit(this CharacterType characterType)
		{
			return 1ul << ((int)characterType - 1);
		}

		/// <summary>
		/// A random character among the mask's unlock bits, or None for an empty mask.
		/// </summary>
		public static CharacterType MaskGetRandom(this XorShift random, ulong mask)
		{
			int count = 0;
			for (ulong bits = mask; bits != 0; bits &= bits - 1)
				count++;
			if (count == 0)
				return CharacterType.None;

			int choice = random.Next(count);
			for (int bit = 0; bit < 64; bit++)
			{
				if ((mask & (1ul << bit)) != 0 && choice-- == 0)
					return (CharacterType)(bit + 1);
			}
			return CharacterType.None;
		}
	}
}
