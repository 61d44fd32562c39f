using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using System;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	internal sealed class ChickenBurger : ShopBehaviour, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.OakHillCentral; } }
		protected override byte Index { get { return 2; } }
		protected override string Symbol { get { return Symbols.ChickenBurger; } }

		/// <summary>
		/// Every consumable bought here is recorded as food patronage for ChickenBurger, whatever
		/// the item.
		/// </summary>
		protected override void PlayerDidBuyConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			updateContext.GameState.storyProgress.PlayerDidBuyFood(updateContext, player, FoodShopsPatronized.ChickenBurger);
		}
	}
}
