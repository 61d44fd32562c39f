/*
 * Holds one playable character's saved progress: its skins, the move unlock bits, RPG stats,
 * money, xp and inventory. SetStatsToLevel fills the stats from the level cap tables for the
 * character type resolved from the first skin. The save-game constructor reads fields back in the
 * order Serialize writes them, and fields added in later save versions are gated on
 * context.Version.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LocalData
{
    public class UnlockedCharacter
    {
        public CharacterType characterType;

        /// <summary>
        /// Starts at -1. This value is neither written nor read by the save code here.
        /// </summary>
        public sbyte roguePlayerIndex = -1;

        private List<AnimationSet> animationSets = new List<AnimationSet>();
        /// <summary>
        /// One skin choice per slot, four slots in all. Each entry is an index into animationSets.
        /// </summary>
        public byte[] selectedSkinIndex = new byte[4];

        /// <summary>
        /// One bit per move index. Bit n set means move n is unlocked.
        /// </summary>
        public uint unlockFlags;

        public byte attack;
        public byte weapon;
        public byte throwing;
        public byte agility;
        public byte defense;
        public byte strength;
        public byte willPower;
        public byte maxSpecialPower;
        public short maxEnergy;
        public short maxStamina;

        public short stamina;
        public int money;
        public int xp;

        public short energy;
        public byte specialPower;

        public List<InventorySlot> inventory;

        public UnlockedCharacter(CharacterType characterType)
        {
            this.characterType = characterType;
        }

        /// <summary>
        /// At least one skin must be passed, since skins[0] is read. Its behaviour text is parsed
        /// case-insensitively, and Alex is used when it names no CharacterType.
        /// </summary>
        public UnlockedCharacter(string unusedNameRemoveMe = null, params AnimationSet[] skins)
        {
            animationSets.AddRange(skins);
            if (!System.Enum.TryParse(skins[0].behaviour, true, out characterType))
            {
                characterType = CharacterType.Alex;
            }
        }

        public void Reset(Definitions definitions)
        {
            SetStatsToLevel(definitions, 1);
        }

        private void FillTransientMeters()
        {
            this.energy = this.maxEnergy;
            this.specialPower = this.maxSpecialPower;
        }

        /// <summary>
        /// Derived from xp on every read, so changing xp changes the level directly.
        /// </summary>
        public byte Level
        {
            get
            {
                return RPG.GetLevelForXp(this.xp);
            }
        }

        /// <summary>
        /// i is a slot number (0 to 3). The skin for that slot is picked through selectedSkinIndex.
        /// </summary>
        public AnimationSet AnimationSet(int i)
        {
            return this.animationSets[this.selectedSkinIndex[i]];
        }

        public virtual void Serialize(SaveGameSerializeContext context)
        {
            // Writes a null placeholder string that the reader consumes and discards, keeping the
            // layout aligned.
            context.bw.WriteNullableString(null);

            context.bw.Write(this.selectedSkinIndex[0]);
            context.bw.Write(this.animationSets.Count);
            foreach (AnimationSet animationSet in this.animationSets)
            {
                // Skins are stored as indices into definitions and resolved back through
                // characterAnimationSets on load.
                context.bw.Write(context.definitions.GetCharacterAnimationSetIndex(animationSet));
            }

            context.bw.Write(this.unlockFlags);
            context.bw.Write(this.attack);
            context.bw.Write(this.weapon);
            context.bw.Write(this.throwing);
            context.bw.Write(this.agility);
            context.bw.Write(this.defense);
            context.bw.Write(this.strength);
            context.bw.Write(this.willPower);
            context.bw.Write(this.maxStamina);
            context.bw.Write(this.maxEnergy);
            context.bw.Write(this.maxSpecialPower);
            context.bw.Write(this.money);
            context.bw.Write(this.xp);
            // A null inventory is written as count 0. The reader leaves inventory null for count
            // 0, so an empty list also comes back as null.
            if (this.inventory != null)
            {
                context.bw.Write(this.inventory.Count);
                foreach (InventorySlot slot in this.inventory)
                {
                    context.bw.Write(slot.itemIndex);
                    // A constant true per slot. The reader reads it and ignores it.
                    context.bw.Write(true);
                    context.bw.Write((byte)slot.shopType);
                }
            }
            else
            {
                context.bw.Write(0);
            }

            // Stamina exists only from save version 5 on. Older saves load with stamina 0.
            if (context.Version >= 5)
            {
                context.bw.Write(this.stamina);
            }

            if (context.Version >= 6)
            {
                // Slot 0 is written earlier, so this loop covers slots 1 to 3.
                for (int i = 1; i < this.selectedSkinIndex.Length; i++)
                {
                    context.bw.Write(this.selectedSkinIndex[i]);
                }
            }
        }

        public UnlockedCharacter(SaveGameDeserializeContext context)
        {
            // Discards the placeholder string written first by Serialize.
            context.br.ReadNullableString();

            this.selectedSkinIndex[0] = context.br.ReadByte();
            int animationSetCount = context.br.ReadInt32();
            for (int i = 0; i < animationSetCount; i++)
            {
                this.animationSets.Add(context.definitions.characterAnimationSets[context.br.ReadByte()]);
            }
            this.unlockFlags = context.br.ReadUInt32();
            // Requires at least one stored skin. The type comes from the first skin, not from
            // saved data.
            this.characterType = context.definitions.GetCharacterType(this.animationSets[0]);

            this.attack = context.br.ReadByte();
            this.weapon = context.br.ReadByte();
            this.throwing = context.br.ReadByte();
            this.agility = context.br.ReadByte();
            this.defense = context.br.ReadByte();
            this.strength = context.br.ReadByte();
            this.willPower = context.br.ReadByte();
            this.maxStamina = context.br.ReadInt16();
            this.maxEnergy = context.br.ReadInt16();
            this.maxSpecialPower = context.br.ReadByte();
            this.money = context.br.ReadInt32();
            this.xp = context.br.ReadInt32();

            int inventoryCount = context.br.ReadInt32();
            // With a count of 0, inventory stays null.
            if (inventoryCount > 0)
            {
                this.inventory = new List<InventorySlot>(inventoryCount);
                for (int i = 0; i < inventoryCount; i++)
                {
                    InventorySlot inventorySlot = new InventorySlot();
                    inventorySlot.itemIndex = context.br.ReadByte();
                    context.br.ReadBoolean();
                    inventorySlot.shopType = (ShopType)context.br.ReadByte();
                    this.inventory.Add(inventorySlot);
                }
            }

            if (context.Version >= 5)
            {
                this.stamina = context.br.ReadInt16();
            }

            // In saves before version 6, slots 1 to 3 keep their default skin index 0.
            if (context.Version >= 6)
            {
                for (int i = 1; i < this.selectedSkinIndex.Length; i++)
                {
                    this.selectedSkinIndex[i] = context.br.ReadByte();
                }
            }
        }

        /// <summary>
        /// -1 counts as always unlocked. Otherwise the move's bit is tested: moveIndex 3 checks
        /// mask 8, so unlockFlags 0b1010 reports move 3 as unlocked and move 2 as locked.
        /// </summary>
        public bool IsMoveUnlocked(int moveIndex)
        {
            return moveIndex == -1 || (this.unlockFlags & (1 << moveIndex)) != 0;
        }

        protected void LockMove(int moveIndex)
        {
            // XOR with all ones builds a mask with only the move's bit cleared. For moveIndex 2
            // this clears bit 2 and leaves every other bit as it was.
            this.unlockFlags &= uint.MaxValue ^ (1u << moveIndex);
        }

        public void UnlockMove(int moveIndex)
        {
            this.unlockFlags |= 1u << moveIndex;
        }

        public void UnlockAllMoves()
        {
            this.unlockFlags = uint.MaxValue;
        }

        /// <summary>
        /// The type is taken again from the first skin through definitions, not from the
        /// characterType field. Caps come from per-type functions, and the meter maxima come from
        /// per-level tables indexed by level. willPower is left unchanged.
        /// </summary>
        public void SetStatsToLevel(Definitions definitions, byte level)
        {
            CharacterType characterType = definitions.GetCharacterType(this.animationSets[0]);

            this.attack = RPG.LevelCaps.Attack(characterType, level);
            this.weapon = RPG.LevelCaps.Weapon(characterType, level);
            this.throwing = RPG.LevelCaps.Throwing(characterType, level);
            this.agility = RPG.LevelCaps.Agility(characterType, level);
            this.defense = RPG.LevelCaps.Defense(characterType, level);
            this.strength = RPG.LevelCaps.Strength(characterType, level);

            this.maxStamina = RPG.LevelCaps.LevelToMaxPower[level];
            this.maxEnergy = RPG.LevelCaps.LevelToMaxEnergy[level];
            this.maxSpecialPower = RPG.LevelCaps.LevelToMaxSpecialPower[level];
            this.stamina = this.maxStamina;
            this.money = 0;
            // xp is set to the amount that level needs, so Level then reports the same level.
            this.xp = RPG.GetXpForLevel(level);
            FillTransientMeters();

            // Replaces any existing inventory with an empty list.
            this.inventory = new List<InventorySlot>();
        }
    }
}
