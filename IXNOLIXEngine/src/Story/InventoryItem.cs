using System;
using Pixel3D;



namespace IXNOLIX.Engine.Story
{
    /// <summary>
    /// A item in a persons inventory.
    /// </summary>

    public class InventoryItem : IStoreItem
    {

#region fields

        #region serialized fields

        public ShopType shopType;
        public int index;

        public byte hour;
        /// <summary>
        /// Whether we have the drink version of the food item or
        /// only the undrinkable version
        /// </summary>
        public bool drink;
        public string itemTag;

        public string effectTag;

        /// <summary>
        /// Only used by food, determines whether we eat the food item when we pick it from the inventory,
        /// or split.
        /// </summary>
        public bool consumable;

        /// <summary>
        /// Only used by food, determines whether we took the food *home*, that is whether split targets
        /// a dorm player or split.
        /// </summary>
        public bool takeout;
        /// <summary>
        /// Is this item something that must be taken out immediately?
        /// </summary>
        /// <remarks>
        /// Mostly used for quest items, but potentially usable for anything
        /// </remarks>
        public bool mustTakeout;

        /// <summary>
        /// Some items lock things or have an additional benefit when combined with a
        /// weapon
        /// </summary>
        public WeaponType? storedWeapon;
        public int xp;

        /// <summary>
        /// Attack bonuses, this attack is (max)
        /// </summary>
        public byte attack;

        /// <summary>
        /// The wielding bonus. Not used at the moment
        /// </summary>
        public byte weapon;

        /// <summary>
        /// Throwing bonus. Not used at the moment
        /// </summary>
        public byte throwing;

        /// <summary>
        /// Agility bonus, this defense is (max)
        /// </summary>
        public byte agility;

        /// <summary>
        /// Physical defense bonus, this defense is (max)
        /// </summary>
        public byte defense;

        /// <summary>
        /// Strength bonus, makes your power bar fillup faster
        /// </summary>
        public byte strength;

        /// <summary>
        /// Willpower bonus, need more power to fill up the bar
        /// </summary>
        public byte willPower;

        /// <summary>
        /// Hitpoints bonus, this HP is (max)
        /// </summary>
        public short stamina;

        /// <summary>
        /// AP bonus, The units you can move
        /// </summary>
        public short energy;

        /// <summary>
        /// Special bonus, the units for your spell abilitys
        /// </summary>
        public short specialPower;

#endregion

        public int Price
        {
            get;
            set;
        }

#endregion
        
        public short CalculateMaxPower(short sta, short mpow)
        {
            // Zero stamina yields 0 rather than the minimum of 1 below.
            if (stamina == 0)
            {
                return 0;
            }

            int power = MaxPowerUnits();

            // Never goes below 1 while stamina is nonzero. The gap mpow - sta is subtracted, so 20
            // stamina (5 units) with sta 3 and mpow 5 gives 3, and sta above mpow adds units.
            return (short)(Math.Max(1, power - (mpow - sta)));
        }

        public short MaxPowerUnits()
        {
            // Stamina divided by 4 and floored: 10 gives 2, and -5 gives -2, not -1.
            return (short)(Math.Floor(stamina / (float)4));
        }

        public short CalculateMaxEnergy(short def, short mnrg)
        {
            // Gated on defense, not on the energy field, and units come from defense too.
            if (defense == 0)
            {
                return 0;
            }

            int energy = MaxEnergyUnits();

            return (short)(Math.Max(1, energy - (mnrg - def)));
        }

        public short MaxEnergyUnits()
        {
            // Defense divided by 2 and floored: 7 gives 3.
            return (short)(Math.Floor(defense / (float)2));
        }

        public short CalculateMaxSpecialPower(short spc, short mspc)
        {
            // Gated on attack, not on specialPower, so a nonzero specialPower still yields 0 when
            // attack is 0.
            if (attack == 0)
            {
                return 0;
            }

            int specialPower = MaxSpecialPowerUnits();
            // Same rule as power: at least 1, minus the gap mspc - spc.
            return (short)(Math.Max(1, specialPower - (mspc - spc)));
        }

        public short MaxSpecialPowerUnits()
        {
            // specialPower divided by 4 and floored: 9 gives 2.
            return (short)(Math.Floor(specialPower / (float)4));
        }
    }
}
