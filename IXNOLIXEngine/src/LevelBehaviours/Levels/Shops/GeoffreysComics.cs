#define VERBOSE
#define VERBOSE_PLANS

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using System;
using Pixel3D;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	internal sealed class GeoffreysComics : ShopBehaviour, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.SticksvilleWest; } }
		protected override byte Index { get { return 14; } }
		protected override string Symbol { get { return Symbols.GeoffreysComics; } }

		protected override void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var shopMenu = (ShoppingMenu)this.shopMenu.host;
			InventoryItem[] inventory = shopMenu.inventory;
			InventoryItem currentInventoryItem = inventory[this.shopMenu.itemIndex];

			// If they already have the wondrous lady, handle it in specially here.
			if (currentInventoryItem.itemTag == Symbols.WondrousLady && updateContext.GameState.storyProgress.posterUnlocked)
			{
				player.SetState<Character.NoState>(updateContext, false);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				this.orderTransition = OrderTransition.Choose;

				Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(Symbols.ShopAlreadyOwned), false, true, true);
				return;
			}

			base.TryBuySomething(updateContext, player, shopkeeper);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player,
			InventoryItem item)
		{
			this.SayPurchasePhrase(updateContext, item, player);
			this.SayBlurbPhrase(updateContext, item, player);
			player.SetState<Character.TakeoutBoxState>(updateContext, false);

			if (item.itemTag == Symbols.WondrousLady)
			{
				updateContext.GameState.storyProgress.posterUnlocked = true;
			}

			TryUnlockBrunoEvade(updateContext, item);
		}

		/// <summary>
		/// Each comic sets its own flag with |=, so buying the same comic twice never counts twice.
		/// </summary>
		private static void TryUnlockBrunoEvade(UpdateContext updateContext, InventoryItem item)
		{
			if (item.itemTag == Symbols.ArachnidGuy) updateContext.GameState.storyProgress.geoffreysComicsBought |= GeoffreysComicsBought.ArachnidGuy;
			else if (item.itemTag == Symbols.MajorAmerica) updateContext.GameState.storyProgress.geoffreysComicsBought |= GeoffreysComicsBought.MajorAmerica;
			else if (item.itemTag == Symbols.SadBatShirt) updateContext.GameState.storyProgress.geoffreysComicsBought |= GeoffreysComicsBought.SadshirtDude;
			else if (item.itemTag == Symbols.CaptainGreedy) updateContext.GameState.storyProgress.geoffreysComicsBought |= GeoffreysComicsBought.CaptainGreedy;
			else if (item.itemTag == Symbols.WondrousLady) updateContext.GameState.storyProgress.geoffreysComicsBought |= GeoffreysComicsBought.WondrousLady;

			// Bruno's evade unlocks once all five flags are set. This check repeats on every later
			// non-consumable purchase.
			if (IntegerExtensions.CountBitsSet((byte)updateContext.GameState.storyProgress.geoffreysComicsBought) == 5)
			{
				foreach (var character in updateContext.players)
				{
					// Every player's controller is assumed to be a PlayerController. Players
					// without an unlock collection, or without Bruno unlocked, are skipped.
					var controller = (PlayerController)character.controller;
					var unlockCollection = controller.unlockCollection;
					if (unlockCollection != null)
					{
						var bruno = unlockCollection.GetHeroIfUnlockedAndHasData(CharacterType.Bruno);
						if (bruno != null)
							bruno.UnlockMove((byte)CharacterMove.BrunoEvade);
					}
				}
			}
		}
	}
}
