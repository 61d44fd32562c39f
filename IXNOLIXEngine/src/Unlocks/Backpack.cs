/*
 * Holds an inventory and a money amount. IsInUse checks whether any player's controller refers to
 * this exact instance, and Clone builds a new backpack holding the same slots and money.
 */
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Unlocks
{
    public class Backpack
    {
        /// <summary>
        /// The bit widths cover their maxima: 2^20 = 1,048,576 exceeds 999999, and 2^4 = 16 exceeds
        /// 10.
        /// </summary>
        public const int MaxMoney = 999999;
        public const int MaxMoneyBits = 20;
        public const int MaxInventory = 10;
        public const int MaxInventoryBits = 4;

        public readonly UniqueList<InventorySlot> inventory = UniqueList<InventorySlot>.Create();
        public int money;

        public bool IsInUse(EnumerablePlayers allPlayers)
        {
            foreach (Actors.Character player in allPlayers)
            {
                PlayerController pc = ((PlayerController)player.controller);
                if (object.ReferenceEquals(pc.backpack, this))
                    return true;
            }
            return false;
        }

        public Backpack Clone()
        {
            var clone = new Backpack();
            clone.inventory.AddRange(this.inventory);
            clone.money = this.money;
            return clone;
        }
    }
}
