/*
 * Value type that identifies an inventory entry by its shop type and item index, with
 * field-by-field equality and a matching hash.
 */
using System;

namespace IXNOLIX.Engine.Story
{
    public struct InventorySlot : IEquatable<InventorySlot>
    {
        public ShopType shopType;
        public byte itemIndex;

        public InventorySlot(ShopType shopType, byte itemIndex)
        {
            this.shopType = shopType;
            this.itemIndex = itemIndex;
        }

        public bool Equals(InventorySlot other)
        {
            return this.shopType == other.shopType && this.itemIndex == other.itemIndex;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // The type check comes before the unboxing cast, so a boxed value of another type
            // returns false instead of throwing.
            return obj is InventorySlot && Equals((InventorySlot)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Equal slots always hash alike, since both fields feed the XOR, but unequal slots
                // can still collide.
                return this.shopType.GetHashCode() ^ this.itemIndex.GetHashCode();
            }
        }

        public static bool operator ==(InventorySlot left, InventorySlot right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(InventorySlot left, InventorySlot right)
        {
            return !left.Equals(right);
        }
    }
}
