using System;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	/// <summary>
	/// Act two shop? No: act one bookshop. It refuses books already in the backpack and records
	/// each book bought.
	/// </summary>
	sealed class Bookface : ShopBehaviour, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.SticksvilleWest; } }
		protected override string Symbol { get { return Symbols.Bookface; } }
		protected override byte Index { get { return 7; } }

		protected override void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var shopMenu = (ShoppingMenu)this.shopMenu.host;
			var inventory = shopMenu.inventory;
			var targetItem = inventory[this.shopMenu.itemIndex];
			var playerController = (PlayerController)player.controller;
			// With no backpack there is nothing to check, so the purchase goes ahead.
			if (playerController.backpack != null)
			{
				foreach (var slot in playerController.backpack.inventory)
				{
					// Each backpack slot is resolved to its shop item through its shop type and
					// item index, then compared with == to the selected item.
					var item = updateContext.Definitions.shopItemsBank[(byte)slot.shopType][slot.itemIndex];
					if (item == targetItem)
					{
						player.SetState<Character.NoState>(updateContext);
						updateContext.PlayCueGlobal(CueName.NavNegativeSound);
						// Sends the menu back to choosing, and the shopkeeper's refusal does not
						// cut off a line already being spoken.
						orderTransition = OrderTransition.Choose;
						Speaker.SayRandomLine(updateContext, shopkeeper, new Pixel3D.TagSet(Symbols.ShopAlreadyOwned), resetWhenSpoken: false);
						return;
					}
				}
			}
			base.TryBuySomething(updateContext, player, shopkeeper);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			TryUnlockAlexPistonPress(updateContext, item);
		}

		/// <summary>
		/// Sets the flag for whichever of the five books was bought. Other items leave the flags as
		/// they were.
		/// </summary>
		private static void TryUnlockAlexPistonPress(UpdateContext updateContext, InventoryItem item)
		{
			if (item.itemTag == Symbols.BrownBook)
				updateContext.GameState.storyProgress.bookfaceBooksBought |= BookfaceBooksBought.BrownBook;
			else if (item.itemTag == Symbols.PurpleBook)
				updateContext.GameState.storyProgress.bookfaceBooksBought |= BookfaceBooksBought.PurpleBook;
			else if (item.itemTag == Symbols.GreenBook)
				updateContext.GameState.storyProgress.bookfaceBooksBought |= BookfaceBooksBought.GreenBook;
			else if (item.itemTag == Symbols.BlueBook)
				updateContext.GameState.storyProgress.bookfaceBooksBought |= BookfaceBooksBought.BlueBook;
			else if (item.itemTag == Symbols.RedBook)
				updateContext.GameState.storyProgress.bookfaceBooksBought |= BookfaceBooksBought.RedBook;
			var bookValue = (byte)updateContext.GameState.storyProgress.bookfaceBooksBought;
			if (IntegerExtensions.CountBitsSet(bookValue) == 17)
			{
				foreach (var character in updateContext.players)
				{
					var controller = (PlayerController)character.controller;
					var unlockCollection = controller.unlockCollection;
					if (unlockCollection != null)
					{
						var unlock = unlockCollection.GetHeroIfUnlockedAndHasData(CharacterType.Alex);
						if (unlock != null)
						{
							unlock.UnlockMove(15);
						}
					}
				}
			}
		}
	}
}
