using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Unlocks
{
	/// <summary>
	/// Which characters one player (or save game) has unlocked, one bit per character type (see
	/// CharacterTypeExtensions.GetUnlockBit), and the progress records of the twelve heroes.
	/// </summary>
	public class UnlockCollection
	{
		/// <summary>
		/// Set in GetUnlockBits when Kunio and Riki are exclusively playable.
		/// </summary>
		public const ulong ExclusiveKunioAndRikiBit = 0x8000000000000000UL;

		public const ulong HeroesMask = 0x0FFFUL;

		/// <summary>
		/// Everyone who can be picked to play, less Kunio and Riki.
		/// </summary>
		public const ulong PlayableMask = 63613344199737071UL;

		private static readonly ulong OriginalsMask = CharacterType.Kunio.GetUnlockBit() | CharacterType.Riki.GetUnlockBit();

		private ulong unlockBits;
		private readonly Unlock[] heroes = new Unlock[(int)CharacterType.Bruno];

		public bool HasExclusiveKunioAndRiki { get; set; }

		public UnlockCollection() { }

		public UnlockCollection(SaveGameDeserializeContext context)
		{
			this.unlockBits = context.br.ReadUInt64();
			for (int i = 0; i < this.heroes.Length; i++)
			{
				if (context.br.ReadBoolean())
					this.heroes[i] = new Unlock(context) { characterType = (CharacterType)(i + 1) };
			}
		}

		public void Serialize(SaveGameSerializeContext context)
		{
			context.bw.Write(this.unlockBits);
			foreach (Unlock hero in this.heroes)
			{
				context.bw.Write(hero != null);
				if (hero != null)
					hero.Serialize(context);
			}
		}

		#region Masks

		/// <summary>
		/// The characters that may be picked: Kunio and Riki alone in the story's act 0; the heroes
		/// in the story; everyone playable in the arena or once the story was won. Kunio and Riki
		/// only outside act 0 when they are exclusively playable.
		/// </summary>
		public static ulong GetMaskFor(bool isArena, bool isActZero, bool wonAndResetStory, bool hasExclusiveKunioAndRiki)
		{
			if (isActZero && !isArena)
				return OriginalsMask;

			ulong mask = isArena || wonAndResetStory ? PlayableMask | OriginalsMask : HeroesMask;
			if (!hasExclusiveKunioAndRiki)
				mask &= ~OriginalsMask;
			return mask;
		}

		public static bool MaskContains(ulong mask, CharacterType characterType)
		{
			return (mask & characterType.GetUnlockBit()) != 0;
		}

		public static CharacterType MaskGetRandom(XorShift random, ulong mask)
		{
			return random.MaskGetRandom(mask);
		}

		#endregion

		#region Unlocking

		public ulong GetUnlockBits()
		{
			return this.HasExclusiveKunioAndRiki ? this.unlockBits | ExclusiveKunioAndRikiBit : this.unlockBits;
		}

		public void MergeUnlockBits(ulong bits)
		{
			this.unlockBits |= bits & ~ExclusiveKunioAndRikiBit;
		}

		public bool IsUnlocked(CharacterType characterType)
		{
			return MaskContains(this.unlockBits, characterType);
		}

		public bool IsAvailable(CharacterType characterType, ulong mask)
		{
			return IsUnlocked(characterType) && MaskContains(mask, characterType);
		}

		public void Unlock(CharacterType characterType)
		{
			this.unlockBits |= characterType.GetUnlockBit();
		}

		/// <summary>
		/// The heroes everyone starts with: Alex and Ryan, and Kunio and Riki for the prologue.
		/// </summary>
		public void UnlockDefaultHeros()
		{
			Unlock(CharacterType.Alex);
			Unlock(CharacterType.Ryan);
			Unlock(CharacterType.Kunio);
			Unlock(CharacterType.Riki);
		}

		/// <summary>
		/// Unlocks a hero who joins late at the level of the most advanced hero record, so the new
		/// hero is not left behind. Backpacks the record had are kept.
		/// </summary>
		public void UnlockWithStatsBoost(CharacterType characterType)
		{
			Unlock(characterType);
			if (!characterType.IsHero())
				return;

			Unlock record = LazyGetHeroUnlock(characterType);
			int bestXp = record.Xp;
			foreach (Unlock hero in this.heroes)
				if (hero != null && hero.Xp > bestXp)
					bestXp = hero.Xp;

			if (bestXp > record.Xp)
			{
				var boosted = new Unlock(characterType, RPG.GetLevelForXp(bestXp));
				boosted.moveUnlockFlags = record.moveUnlockFlags;
				boosted.Merge(record, BackpackMergePolicy.Append, true);
				this.heroes[HeroIndex(characterType)] = boosted;
			}
		}

		/// <summary>
		/// A random available character, or None when none is.
		/// </summary>
		public CharacterType GetRandomAvailable(XorShift random, ulong mask)
		{
			return random.MaskGetRandom(this.unlockBits & mask);
		}

		/// <summary>
		/// The next available character after current in the direction's sign (wrapping around),
		/// or Invalid when none is available.
		/// </summary>
		public CharacterType GetNextAvailable(CharacterType current, ulong mask, int direction)
		{
			int count = (int)CharacterType._COUNT - 1;
			int step = direction < 0 ? -1 : 1;
			int index = current > CharacterType.None && current < CharacterType._COUNT ? (int)current - 1 : (step > 0 ? -1 : 0);
			for (int i = 0; i < count; i++)
			{
				index = (index + step + count) % count;
				var candidate = (CharacterType)(index + 1);
				if (IsAvailable(candidate, mask))
					return candidate;
			}
			return CharacterType.Invalid;
		}

		#endregion

		#region Hero records

		private static int HeroIndex(CharacterType characterType)
		{
			return (int)characterType - 1;
		}

		public Unlock GetRawHeroUnlock(CharacterType characterType)
		{
			return this.heroes[HeroIndex(characterType)];
		}

		public void SetRawHeroUnlock(CharacterType characterType, Unlock unlock)
		{
			this.heroes[HeroIndex(characterType)] = unlock;
		}

		public Unlock LazyGetHeroUnlock(CharacterType characterType)
		{
			return this.heroes[HeroIndex(characterType)] ??= new Unlock(characterType, 1);
		}

		public Unlock GetHeroIfUnlockedAndHasData(CharacterType characterType)
		{
			return characterType.IsHero() && IsUnlocked(characterType) ? GetRawHeroUnlock(characterType) : null;
		}

		public Unlock GetHeroIfUnlockedLazyCreate(CharacterType characterType)
		{
			return characterType.IsHero() && IsUnlocked(characterType) ? LazyGetHeroUnlock(characterType) : null;
		}

		/// <summary>
		/// Starts the hero over at level 1, with nothing carried.
		/// </summary>
		public void ResetHero(CharacterType characterType)
		{
			this.heroes[HeroIndex(characterType)] = new Unlock(characterType, 1);
		}

		/// <summary>
		/// Takes the other collection's unlocks and hero records (their stats win; backpacks as the
		/// policy says).
		/// </summary>
		public void MergeFrom(UnlockCollection other, BackpackMergePolicy policy)
		{
			MergeUnlockBits(other.unlockBits);
			for (int i = 0; i < this.heroes.Length; i++)
			{
				if (other.heroes[i] == null)
					continue;
				Unlock record = this.heroes[i] ??= new Unlock((CharacterType)(i + 1), 1);
				record.Merge(other.heroes[i], policy, false);
			}
		}

		#endregion

		#region Backpacks

		/// <summary>
		/// Pours the hero's backpacks that no player carries into one, as far as its money and
		/// inventory limits allow.
		/// </summary>
		public void MergeBackpacksFor(CharacterType characterType, EnumerablePlayers allPlayers)
		{
			if (!characterType.IsHero() || GetRawHeroUnlock(characterType) == null)
				return;

			Unlock record = GetRawHeroUnlock(characterType);
			Backpack target = null;
			for (int i = 0; i < record.backpacks.Count; i++)
			{
				Backpack backpack = record.backpacks[i];
				if (backpack.IsInUse(allPlayers))
					continue;
				if (target == null)
				{
					target = backpack;
					continue;
				}
				PourInto(target, backpack);
				record.backpacks.RemoveAt(i--);
			}
		}

		/// <summary>
		/// With no one playing (a save just loaded), every hero's backpacks become one.
		/// </summary>
		public void MergeBackpacksOffline()
		{
			foreach (Unlock record in this.heroes)
			{
				if (record == null)
					continue;
				while (record.backpacks.Count > 1)
				{
					PourInto(record.backpacks[0], record.backpacks[1]);
					record.backpacks.RemoveAt(1);
				}
			}
		}

		private static void PourInto(Backpack target, Backpack source)
		{
			target.money = Math.Min(Backpack.MaxMoney, target.money + source.money);
			foreach (InventorySlot slot in source.inventory)
				if (target.inventory.Count < Backpack.MaxInventory)
					target.inventory.Add(slot);
		}

		#endregion
	}
}
