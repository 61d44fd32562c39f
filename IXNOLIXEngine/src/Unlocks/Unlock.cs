using System.Collections.Generic;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Unlocks
{
	/// <summary>
	/// How Unlock.Merge treats the backpacks of the record merged in.
	/// </summary>
	public enum BackpackMergePolicy
	{
		/// <summary>The other record's backpacks replace these.</summary>
		Overwrite,
		/// <summary>The other record's backpacks are added after these.</summary>
		Append,
	}

	/// <summary>
	/// A hero's saved progress: stats, meters, xp, unlocked moves, and the backpacks the hero's
	/// players carry.
	/// </summary>
	public class Unlock
	{
		public CharacterType characterType;

		public short Stamina;
		public byte Willpower;
		public byte Attack;
		public byte Weapon;
		public byte Throwing;
		public byte Agility;
		public byte Defense;
		public byte Strength;
		public byte MaxSpecial;
		public short MaxStamina;
		public short MaxEnergy;
		public int Xp;
		public bool HasEarnedXp;
		/// <summary>
		/// Bit n set means the move with unlock index n is unlocked.
		/// </summary>
		public uint moveUnlockFlags;

		public readonly List<Backpack> backpacks = new List<Backpack>();

		public byte Level => RPG.GetLevelForXp(this.Xp);

		/// <summary>
		/// A fresh record at the stat caps of the given level, with full stamina and no backpack.
		/// </summary>
		public Unlock(CharacterType characterType, byte level)
		{
			this.characterType = characterType;
			this.Attack = RPG.LevelCaps.Attack(characterType, level);
			this.Weapon = RPG.LevelCaps.Weapon(characterType, level);
			this.Throwing = RPG.LevelCaps.Throwing(characterType, level);
			this.Agility = RPG.LevelCaps.Agility(characterType, level);
			this.Defense = RPG.LevelCaps.Defense(characterType, level);
			this.Strength = RPG.LevelCaps.Strength(characterType, level);
			this.MaxSpecial = RPG.LevelCaps.LevelToMaxSpecialPower[level];
			this.MaxStamina = RPG.LevelCaps.LevelToMaxPower[level];
			this.MaxEnergy = RPG.LevelCaps.LevelToMaxEnergy[level];
			this.Stamina = this.MaxStamina;
			this.Xp = RPG.GetXpForLevel(level);
		}

		/// <summary>
		/// Reads a record written by Serialize. The character type is not part of the record; the
		/// reader sets it.
		/// </summary>
		public Unlock(SaveGameDeserializeContext context)
		{
			var br = context.br;
			this.Stamina = br.ReadInt16();
			this.Willpower = br.ReadByte();
			this.Attack = br.ReadByte();
			this.Weapon = br.ReadByte();
			this.Throwing = br.ReadByte();
			this.Agility = br.ReadByte();
			this.Defense = br.ReadByte();
			this.Strength = br.ReadByte();
			this.MaxSpecial = br.ReadByte();
			this.MaxStamina = br.ReadInt16();
			this.MaxEnergy = br.ReadInt16();
			this.Xp = br.ReadInt32();
			this.HasEarnedXp = br.ReadBoolean();
			this.moveUnlockFlags = br.ReadUInt32();

			for (int b = br.ReadInt32(); b > 0; b--)
			{
				var backpack = new Backpack { money = br.ReadInt32() };
				for (int i = br.ReadByte(); i > 0; i--)
					backpack.inventory.Add(new InventorySlot((ShopType)br.ReadByte(), br.ReadByte()));
				this.backpacks.Add(backpack);
			}
		}

		public void Serialize(SaveGameSerializeContext context)
		{
			var bw = context.bw;
			bw.Write(this.Stamina);
			bw.Write(this.Willpower);
			bw.Write(this.Attack);
			bw.Write(this.Weapon);
			bw.Write(this.Throwing);
			bw.Write(this.Agility);
			bw.Write(this.Defense);
			bw.Write(this.Strength);
			bw.Write(this.MaxSpecial);
			bw.Write(this.MaxStamina);
			bw.Write(this.MaxEnergy);
			bw.Write(this.Xp);
			bw.Write(this.HasEarnedXp);
			bw.Write(this.moveUnlockFlags);

			bw.Write(this.backpacks.Count);
			foreach (Backpack backpack in this.backpacks)
			{
				bw.Write(backpack.money);
				bw.Write((byte)backpack.inventory.Count);
				foreach (InventorySlot slot in backpack.inventory)
				{
					bw.Write((byte)slot.shopType);
					bw.Write(slot.itemIndex);
				}
			}
		}

		/// <summary>
		/// Old saves (before version 13) list records each behind a header: the character type, the
		/// unlock bits of the whole collection and the name the player gave the character.
		/// </summary>
		public static CharacterType DeserializeLegacyHeader(SaveGameDeserializeContext context, out ulong unlocks, out string modifiedName)
		{
			var characterType = (CharacterType)context.br.ReadByte();
			unlocks = context.br.ReadUInt64();
			modifiedName = context.br.ReadBoolean() ? context.br.ReadString() : null;
			return characterType;
		}

		/// <summary>
		/// Takes other's stats (unless backpacksOnly) and its backpacks as the policy says.
		/// </summary>
		public void Merge(Unlock other, BackpackMergePolicy policy, bool backpacksOnly)
		{
			if (!backpacksOnly)
			{
				this.Stamina = other.Stamina;
				this.Willpower = other.Willpower;
				this.Attack = other.Attack;
				this.Weapon = other.Weapon;
				this.Throwing = other.Throwing;
				this.Agility = other.Agility;
				this.Defense = other.Defense;
				this.Strength = other.Strength;
				this.MaxSpecial = other.MaxSpecial;
				this.MaxStamina = other.MaxStamina;
				this.MaxEnergy = other.MaxEnergy;
				this.Xp = other.Xp;
				this.HasEarnedXp = other.HasEarnedXp;
				this.moveUnlockFlags = other.moveUnlockFlags;
			}

			if (policy == BackpackMergePolicy.Overwrite)
				this.backpacks.Clear();
			foreach (Backpack backpack in other.backpacks)
				if (!this.backpacks.Contains(backpack))
					this.backpacks.Add(backpack);
		}

		/// <summary>
		/// The first backpack no player is carrying, or null.
		/// </summary>
		public Backpack GetFirstUnusedBackpack(EnumerablePlayers allPlayers)
		{
			foreach (Backpack backpack in this.backpacks)
				if (!backpack.IsInUse(allPlayers))
					return backpack;
			return null;
		}

		/// <summary>
		/// Index -1 counts as always unlocked.
		/// </summary>
		public bool IsMoveUnlocked(int moveIndex)
		{
			return moveIndex == -1 || (this.moveUnlockFlags & (1u << moveIndex)) != 0;
		}

		public void UnlockMove(int moveIndex)
		{
			this.moveUnlockFlags |= 1u << moveIndex;
		}
	}
}
