using System;
using System.Linq;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	/// <summary>
	/// Act two robot-parts shop. Each part can be bought once, and a recharge is sold only once the
	/// robot is complete.
	/// </summary>
	sealed class MechTech : ShopBehaviour, IAmActTwoContent
	{
		public override MapDistrict District { get { return MapDistrict.LittleTokyoWest; } }
		protected override string Symbol { get { return Symbols.MechTech; } }
		protected override byte Index { get { return 16; } }

		protected override void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var shopMenu = (ShoppingMenu)this.shopMenu.host;
			var inventory = shopMenu.inventory;
			var targetItem = inventory[this.shopMenu.itemIndex];
			// && binds tighter than ||, so each line pairs one part's item with that part's own
			// flag.
			if (targetItem.itemTag == Symbols.RoboHead && updateContext.GameState.storyProgress.roboParts.HasFlag(RoboParts.Head)
				|| targetItem.itemTag == Symbols.RoboArms && updateContext.GameState.storyProgress.roboParts.HasFlag(RoboParts.Arms)
				|| targetItem.itemTag == Symbols.RoboTorso && updateContext.GameState.storyProgress.roboParts.HasFlag(RoboParts.Torso)
				|| targetItem.itemTag == Symbols.RoboLegs && updateContext.GameState.storyProgress.roboParts.HasFlag(RoboParts.Legs))
			{
				player.SetState<Character.NoState>(updateContext);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, new Pixel3D.TagSet(Symbols.ShopAlreadyOwned), resetWhenSpoken: false);
				return;
			}
			// HasFlag(All) is true only when every bit in All is set. Until then the player speaks
			// a refusal and the shopkeeper restarts with the shop's opening line.
			if (targetItem.itemTag == Symbols.RoboRecharge && !updateContext.GameState.storyProgress.roboParts.HasFlag(RoboParts.All))
			{
				player.SetState<Character.NoState>(updateContext);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				var request = updateContext.Definitions.GetSingleString(new Pixel3D.TagSet(Symbols.RoboRecharge, Symbols.No), updateContext.GameState.language);
				Speaker.SayLine(updateContext, player, request, null, true, prefix: player.Name);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, new Pixel3D.TagSet(Symbols.ShopStart), false, false, false);
				return;
			}
			base.TryBuySomething(updateContext, player, shopkeeper);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			SayPurchasePhrase(updateContext, item, player);
			SayBlurbPhrase(updateContext, item, player);
			player.SetState<Character.TakeoutBoxState>(updateContext);
			// These are separate ifs, but an item has one tag, so at most one flag is set.
			if (item.itemTag == Symbols.RoboHead)
				updateContext.GameState.storyProgress.roboParts |= RoboParts.Head;
			if (item.itemTag == Symbols.RoboArms)
				updateContext.GameState.storyProgress.roboParts |= RoboParts.Arms;
			if (item.itemTag == Symbols.RoboTorso)
				updateContext.GameState.storyProgress.roboParts |= RoboParts.Torso;
			if (item.itemTag == Symbols.RoboLegs)
				updateContext.GameState.storyProgress.roboParts |= RoboParts.Legs;
			// This comes after the flags so the check sees the part just bought.
			StoryProgress.TryUnlockRudyGrappleTaunt(updateContext);
		}
	}
}
