using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	/// <summary>
	/// Act one burger shop. A non-consumable purchase plays the shopkeeper's smile before the
	/// blurb.
	/// </summary>
	sealed class MervsBurger : ShopBehaviour, IAmActOneContent
	{
		public Character smilingAtPlayer;
		public override MapDistrict District { get { return MapDistrict.FlatironsEast; } }
		protected override string Symbol { get { return Symbols.MervsBurger; } }
		protected override byte Index { get { return 6; } }

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			// While the smile plays, the base update is skipped. Once the animation is done the
			// buyer says the blurb, the menu goes back to choosing and the field is cleared.
			if (smilingAtPlayer != null)
			{
				var shopKeeper = GetClosestShopKeeper(updateContext);
				if (shopKeeper != null && shopKeeper.currentAnimation.Done)
				{
					var blurbPhrase = updateContext.Definitions.GetSingleString(new Pixel3D.TagSet(Symbols.FreeSmile, Symbols.Blurb),
						updateContext.GameState.language);
					Speaker.SayLine(updateContext, smilingAtPlayer, blurbPhrase, null, true);
					orderTransition = OrderTransition.Choose;
					Speaker.SayRandomLine(updateContext, shopKeeper, new Pixel3D.TagSet(Symbols.ShopStart), false, false, false);
					smilingAtPlayer = null;
				}
			}
			else
				base.BeforeUpdate(updateContext);
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			// This is set here and read on a later tick by BeforeUpdate.
			var shopKeeper = GetClosestShopKeeper(updateContext);
			shopKeeper.SetAnimation(new Pixel3D.TagSet(Symbols.FreeSmile), updateContext);
			smilingAtPlayer = player;
		}

		protected override void PlayerDidBuyConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			// Food purchases are recorded as a visit to this food shop.
			updateContext.GameState.storyProgress.PlayerDidBuyFood(updateContext, player, FoodShopsPatronized.MervsBurger);
		}
	}
}
