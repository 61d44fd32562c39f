using System;
using IXNOLIX.Engine.Actors.NPCs.Animals;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	/// <summary>
	/// Act two cat shop. Cats not yet adopted wait in the shop, and each can be adopted only once.
	/// </summary>
	sealed class CatStore : ShopBehaviour, IAmActTwoContent
	{
		public override MapDistrict District { get { return MapDistrict.FlatironsWest; } }
		protected override string Symbol { get { return Symbols.CatStore; } }
		protected override byte Index { get { return 11; } }

		public override void BeginLevel(UpdateContext updateContext, IXNOLIX.Engine.Levels.Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);
			// Only cats whose adopted flag is unset are spawned here, in the Cats region.
			SpawnCats(updateContext, updateContext.GameState.storyProgress.adoptedCats, adopted: false, spawnRegion: Symbols.Cats);
		}

		protected override void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var shopMenu = (ShoppingMenu)this.shopMenu.host;
			var inventory = shopMenu.inventory;
			var targetItem = inventory[this.shopMenu.itemIndex];
			// && binds tighter than ||, so each line pairs one cat's item with that same cat's
			// flag.
			if (targetItem.itemTag == Symbols.Bigby && updateContext.GameState.storyProgress.adoptedCats.HasFlag(AdoptedCats.Bigby)
				|| targetItem.itemTag == Symbols.Caramel && updateContext.GameState.storyProgress.adoptedCats.HasFlag(AdoptedCats.Caramel)
				|| targetItem.itemTag == Symbols.Fizzy && updateContext.GameState.storyProgress.adoptedCats.HasFlag(AdoptedCats.Fizzy)
				|| targetItem.itemTag == Symbols.Skye && updateContext.GameState.storyProgress.adoptedCats.HasFlag(AdoptedCats.Skye)
				|| targetItem.itemTag == Symbols.Steve && updateContext.GameState.storyProgress.adoptedCats.HasFlag(AdoptedCats.Steve))
			{
				// Refusal: the player is idled, a negative cue plays, the menu goes back to
				// choosing and the shopkeeper says the already-owned-pet line.
				player.SetState<Character.NoState>(updateContext);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, new Pixel3D.TagSet(Symbols.ShopAlreadyOwnedPet), resetWhenSpoken: false);
				return;
			}
			base.TryBuySomething(updateContext, player, shopkeeper);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			// The phrases are spoken first. Then the flag is set, so the cat won't spawn here
			// again, and the shop's copy of it flashes out.
			SayAdoptedPhrase(updateContext, item, player);
			SayBlurbPhrase(updateContext, item, player);
			if (item.itemTag == Symbols.Bigby)
			{
				updateContext.GameState.storyProgress.adoptedCats |= AdoptedCats.Bigby;
				var cat = GetActor<Bigby>(updateContext, true);
				// No cat of that type is in the level, so there is nothing to remove; the flag is
				// still set.
				if (cat != null)
					cat.FlashOut(updateContext);
			}
			else if (item.itemTag == Symbols.Caramel)
			{
				updateContext.GameState.storyProgress.adoptedCats |= AdoptedCats.Caramel;
				var cat = GetActor<Caramel>(updateContext, true);
				if (cat != null)
					cat.FlashOut(updateContext);
			}
			else if (item.itemTag == Symbols.Fizzy)
			{
				updateContext.GameState.storyProgress.adoptedCats |= AdoptedCats.Fizzy;
				var cat = GetActor<Fizzy>(updateContext, true);
				if (cat != null)
					cat.FlashOut(updateContext);
			}
			else if (item.itemTag == Symbols.Skye)
			{
				updateContext.GameState.storyProgress.adoptedCats |= AdoptedCats.Skye;
				var cat = GetActor<Skye>(updateContext, true);
				if (cat != null)
					cat.FlashOut(updateContext);
			}
			else if (item.itemTag == Symbols.Steve)
			{
				updateContext.GameState.storyProgress.adoptedCats |= AdoptedCats.Steve;
				var cat = GetActor<Steve>(updateContext, true);
				if (cat != null)
					cat.FlashOut(updateContext);
			}
		}

		/// <summary>
		/// Spawns one actor for each cat whose adopted flag equals the adopted argument. Passing
		/// false gives the cats still for sale, true the adopted ones. A null spawnRegion is passed
		/// straight through to Initialize.
		/// </summary>
		public static void SpawnCats(UpdateContext updateContext, AdoptedCats cats, bool adopted, string spawnRegion = null)
		{
			if (cats.HasFlag(AdoptedCats.Bigby) == adopted)
			{
				var cat = new Bigby(updateContext.Definitions.catBigby);
				InitializeCat(updateContext, spawnRegion, cat, adopted);
			}
			if (cats.HasFlag(AdoptedCats.Caramel) == adopted)
			{
				var cat = new Caramel(updateContext.Definitions.catCaramel);
				InitializeCat(updateContext, spawnRegion, cat, adopted);
			}
			if (cats.HasFlag(AdoptedCats.Fizzy) == adopted)
			{
				var cat = new Fizzy(updateContext.Definitions.catFizzy);
				InitializeCat(updateContext, spawnRegion, cat, adopted);
			}
			if (cats.HasFlag(AdoptedCats.Skye) == adopted)
			{
				var cat = new Skye(updateContext.Definitions.catSkye);
				InitializeCat(updateContext, spawnRegion, cat, adopted);
			}
			if (cats.HasFlag(AdoptedCats.Steve) == adopted)
			{
				var cat = new Steve(updateContext.Definitions.catSteve);
				InitializeCat(updateContext, spawnRegion, cat, adopted);
			}
		}

		private static void InitializeCat(UpdateContext updateContext, string spawnRegion, Cat cat, bool adopted)
		{
			// The cat is added to the actor list before its own Initialize runs.
			updateContext.GameState.actors.Add(cat);
			cat.Initialize(updateContext, spawnRegion, adopted);
		}

		private static void SayAdoptedPhrase(UpdateContext updateContext, InventoryItem item, Character purchaser)
		{
			var name = updateContext.GetSingleString(new Pixel3D.TagSet(item.itemTag, Symbols.Name));
			var s = updateContext.GetRandomString(Symbols.ShopPurchaseAdopted);
			// The final argument is false when the localized name already ends with a period.
			Speaker.SayLine(updateContext, purchaser, s, name, false, true, true, true, !name.EndsWith("."));
		}
	}
}
