using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours.Cutscenes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Unlocks;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	// ReSharper disable once InconsistentNaming
	internal abstract class SaunaShopBehaviour : ShopBehaviour, IAmActOneContent
	{
		/// <summary>
		/// Set when the single sauna is bought. It decides who enters in LevelWillChange.
		/// </summary>
		bool saunaForOne;
		InventoryItem[] saunaInventory;

		public override void PlayerDidLeave(UpdateContext updateContext, int playerIndex)
		{
			base.PlayerDidLeave(updateContext, playerIndex);

			// The group price depends on the player count, so the menu is rebuilt whenever the
			// count changes.
			BuildShopMenu(updateContext);
		}

		public override void PlayerDidJoin(UpdateContext updateContext, int playerIndex)
		{
			base.PlayerDidJoin(updateContext, playerIndex);

			BuildShopMenu(updateContext);
		}

		protected override void BuildShopMenu(UpdateContext updateContext)
		{
			// One player gets only the single sauna. With more, a group entry is added at single
			// price times players, e.g. 50 × 3 = 150. With no players saunaInventory keeps its
			// previous value.
			if (updateContext.players.Count == 1)
			{
				saunaInventory = new InventoryItem[1];
				saunaInventory[0] = updateContext.Definitions.shopItemsBank[Index][0];
			}
			else if (updateContext.players.Count > 1)
			{
				saunaInventory = new InventoryItem[2];
				saunaInventory[0] = updateContext.Definitions.shopItemsBank[Index][0];
				saunaInventory[1] = new InventoryItem
				{
					Price = saunaInventory[0].Price * updateContext.players.Count,
					itemTag = saunaInventory[0].itemTag + Symbols.Group,
					index = 1
				};
			}

			shopMenu = new DrawableGameMenu();
			shopMenu.host = new SaunaMenu(shopMenu, this, Index, Symbol, new Pixel3D.Position(33, 167, 0), 145, 113);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			TryUnlockRyanMongolianChop(updateContext);

			// Index 0 is the single sauna. The group entry has index 1.
			if (item.index == 0)
			{
				saunaForOne = true;
				PlayerController.ConsumeInventoryItem(updateContext, player, item, false);
			}
			else
			{
				if (updateContext.achievementTracker != null)
				{
					updateContext.achievementTracker.RegisterGroupSauna(player.GetPlayerIndex());
				}

				var frist = true;
				foreach (var pl in updateContext.players)
				{
					// Effect de groupe = first costs money, rest do NOT cost money
					if (frist)
					{
						PlayerController.ConsumeInventoryItem(updateContext, pl, saunaInventory[0], false);
						frist = false;
					}
					else
						PlayerController.ConsumeInventoryItem(updateContext, pl, saunaInventory[0], true);
				}
			}

			WarpToNextLevel(updateContext);
		}

		static void TryUnlockRyanMongolianChop(UpdateContext updateContext)
		{
			// Check if we should unlock this move!
			if (updateContext.GameState.storyProgress.saunasPurchased < 10)
			{
				updateContext.GameState.storyProgress.saunasPurchased++;
			}
			else
			{
				foreach (var pl in updateContext.players)
				{
					var controller = (PlayerController)pl.controller;
					var unlockCollection = controller.unlockCollection;
					if (unlockCollection != null)
					{
						var unlock = unlockCollection.GetHeroIfUnlockedAndHasData(CharacterType.Ryan);
						if (unlock != null)
							unlock.UnlockMove(19); // 'Ryan - Mongolian Chop'
					}
				}
			}
		}

		public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
		{
			base.LevelWillChange(updateContext, nextLevelBehaviour);

			if (nextLevelBehaviour is Sauna sauna)
			{
				// Single: only the first player enters. Group: a copy of the full player list.
				sauna.playersInSauna = saunaForOne ? new System.Collections.Generic.List<Character> { GetFirstPlayer(updateContext) } : new System.Collections.Generic.List<Character>(updateContext.players);
			}
		}

		class SaunaMenu : ShoppingMenu
		{
			readonly SaunaShopBehaviour shop;

			public SaunaMenu(DrawableGameMenu parent, SaunaShopBehaviour shop, int index, string symbol, Pixel3D.Position position, int width, int height)
				: base(parent, index, symbol, position, width, height)
			{
				this.shop = shop;
			}

			public override void Update(IReadOnlyContext context, Definitions definitions)
			{
				// The inventory is re-read every update, so the menu always shows the current
				// saunaInventory.
				this.inventory = this.shop.saunaInventory;
			}
		}
	}
}
