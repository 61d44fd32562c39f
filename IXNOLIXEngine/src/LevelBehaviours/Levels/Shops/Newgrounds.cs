using System;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	/// <summary>
	/// Act two shop where PBot can be bought only once.
	/// </summary>
	sealed class Newgrounds : ShopBehaviour, IAmActTwoContent
	{
		public override MapDistrict District { get { return MapDistrict.OceanHeightsWest; } }
		protected override string Symbol { get { return Symbols.Newgrounds; } }
		protected override byte Index { get { return 13; } }

		protected override void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var shopMenu = (ShoppingMenu)this.shopMenu.host;
			var inventory = shopMenu.inventory;
			var targetItem = inventory[this.shopMenu.itemIndex];
			// Once pBotUnlocked is set, buying PBot is refused with the already-owned line and the
			// menu goes back to choosing.
			if (targetItem.itemTag == Symbols.PBot && updateContext.GameState.storyProgress.pBotUnlocked)
			{
				player.SetState<Character.NoState>(updateContext);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, new Pixel3D.TagSet(Symbols.ShopAlreadyOwned), resetWhenSpoken: false);
				return;
			}
			base.TryBuySomething(updateContext, player, shopkeeper);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			SayPurchasePhrase(updateContext, item, player);
			SayBlurbPhrase(updateContext, item, player);
			player.SetState<Character.TakeoutBoxState>(updateContext);
			// Setting this flag is what makes later PBot purchases get refused.
			if (item.itemTag == Symbols.PBot)
				updateContext.GameState.storyProgress.pBotUnlocked = true;
		}
	}
}
