using System;
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	/// <summary>
	/// Weapon shop whose stock comes from the story progress weapon flags, shown cheapest first.
	/// </summary>
	sealed class PawnShop : ShopBehaviour, IAmActTwoContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.OceanHeightsCentral; }
		}

		/// <summary>
		/// Fixed at five slots. BuildShopMenu fills them in enum order and then sorts the whole
		/// array by price.
		/// </summary>
		readonly InventoryItem[] todaysInventory = new InventoryItem[5];

		protected override void BuildShopMenu(UpdateContext updateContext)
		{
			// Each set bit is a weapon still to stock. Bits are cleared as slots fill, and the
			// loop stops once none remain.
			var weaponFlags = updateContext.GameState.storyProgress.pawnShopWeapons;

			var allWeaponTypes = (WeaponType[])Enum.GetValues(typeof(WeaponType));
			var todaysIndex = 0;

            foreach (var weaponType in allWeaponTypes)
            {
                if (weaponType == WeaponType.Count)
                    continue;

                if (!StoryProgress.IsWeaponAvailable(updateContext, weaponType))
                    continue;

                var weaponTypeByte = (byte)weaponType;
                var shopItem = updateContext.Definitions.shopItemsBank[Index][weaponTypeByte];
                todaysInventory[todaysIndex] = shopItem;
                weaponFlags = RemoveWeaponChoice(weaponType, weaponFlags);

                todaysIndex++;

                if (weaponFlags == 0)
                    break;
            }
            
            // Cheapest first. Ties fall back to index and then shop type, so equal prices always
            // sort the same way.
            Array.Sort(todaysInventory, InventoryPriceComparer.Instance);
            
            this.shopMenu = new DrawableGameMenu();
			this.shopMenu.host = new PawnShopMenu(shopMenu, this, this.Index, this.Symbol, new Position(33, 167, 0), 145, 113);
		}

        protected uint RemoveWeaponChoice(WeaponType weaponType, uint availableWeapons)
		{
			// Example: weaponType 3 clears bit 3, so 0b1111 becomes 0b0111.
			return availableWeapons & ~(1u << (byte)weaponType);
		}

		protected override string Symbol { get { return Symbols.PawnShop; } }

		protected override byte Index { get { return 10; } }

		sealed class PawnShopMenu : ShoppingMenu
		{
			readonly PawnShop shop;

			public PawnShopMenu(DrawableGameMenu parent, PawnShop shop, int index, string symbol, Position position, int width, int height)
				: base(parent, index, symbol, position, width, height)
			{
				this.shop = shop;
			}

			public override void Update(IReadOnlyContext context, Definitions definitions)
			{
				// The menu reads the shop's array on every update, so it shows whatever
				// BuildShopMenu last sorted into it.
				this.inventory = shop.todaysInventory;
			}
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			// Zero means no weapon bits are left, so stock is refilled before the base class
			// begins the level.
			if (updateContext.GameState.storyProgress.pawnShopWeapons == 0)
			{
				StoryProgress.RestockPawnShopInventory(updateContext);
			}

			base.BeginLevel(updateContext, previousLevel, targetSpawn);
		}
        
        public class InventoryPriceComparer : IComparer<InventoryItem>
        {
            static InventoryPriceComparer _instance = new InventoryPriceComparer();
            public static InventoryPriceComparer Instance
            {
                get { return _instance; }
            }
            
            public int Compare(InventoryItem x, InventoryItem y)
            {
                var result = x.Price.CompareTo(y.Price);
                if (result == 0)
                    result = x.index.CompareTo(y.index);
                if (result == 0)
                    result = ((byte)x.shopType).CompareTo((byte)y.shopType);
                return result;
            }
        }
    }
}
