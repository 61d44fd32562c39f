/*
 * Runs the Rollingwood East suit shop, whose items are suit pieces tracked as flags in the story
 * progress. A purchase attempt first checks the selected item. A piece whose flag is already set
 * is refused with an already-owned line. The hat is also refused until the CanBuyHat flag is set.
 * Anything else goes through the base shop purchase. When the base reports a non-consumable sale,
 * the matching flag is set, and the owned check reads that same flag on later attempts.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using Character = IXNOLIX.Engine.Actors.Character;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    sealed class SuitStore : ShopBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.RollingwoodEast; }
        }

        protected override string Symbol { get { return Symbols.SuitStore; } }

        protected override byte Index { get { return 12; } }
        
        /// <summary>
        /// Finds the highlighted item in the menu host's inventory at shopMenu.itemIndex. Both
        /// refusal paths reset the player's state, play the negative cue and set orderTransition
        /// back to Choose, so the player can pick again.
        /// </summary>
        protected override void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var menu = (ShoppingMenu)shopMenu.host;
			var inventory = menu.inventory;            
			var item = inventory[shopMenu.itemIndex];
			
			if
			(
			    (item.itemTag == Symbols.Tie && updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.Tie)) ||
			    (item.itemTag == Symbols.Jacket && updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.Jacket)) ||
			    (item.itemTag == Symbols.Pants && updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.Pants)) ||
			    (item.itemTag == Symbols.Shoes && updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.Shoes)) || 
			    (item.itemTag == Symbols.Hat && updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.Hat))
			)
			{
				player.SetState<Character.NoState>(updateContext, false);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				orderTransition = OrderTransition.Choose;

				Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(new[] { Symbols.ShopAlreadyOwned }), false, true, true, null, null, false);
			}
			else if (item.itemTag == Symbols.Hat && !updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.CanBuyHat))
			{
				player.SetState<Character.NoState>(updateContext, false);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound);
				var text = updateContext.Definitions.GetSingleString(new TagSet(new[] { Symbols.Hat, Symbols.No }), updateContext.GameState.language);
				Speaker.SayLine(updateContext, player, text, null, true, true, true, true, false, false, null, player.Name, false);
				orderTransition = OrderTransition.Choose;

				Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(new[] { Symbols.ShopStart }), false, false, false, null, null, false);
			}
			else
			{
				base.TryBuySomething(updateContext, player, shopkeeper);
			}
		}

		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
		{
			SayPurchasePhrase(updateContext, item, player);
			SayBlurbPhrase(updateContext, item, player);

			// Each of the five items maps to its own flag. OR-ing keeps the flags of pieces bought
			// earlier, and any other tag sets nothing.
			player.SetState<Character.TakeoutBoxState>(updateContext, false);
            
            if (item.itemTag == Symbols.Hat)
			{
				updateContext.GameState.storyProgress.suitParts |= SuitParts.Hat;
			}
			else if (item.itemTag == Symbols.Tie)
			{
				updateContext.GameState.storyProgress.suitParts |= SuitParts.Tie;
			}
			else if (item.itemTag == Symbols.Jacket)
			{
				updateContext.GameState.storyProgress.suitParts |= SuitParts.Jacket;
			}
			else if (item.itemTag == Symbols.Pants)
			{
				updateContext.GameState.storyProgress.suitParts |= SuitParts.Pants;
			}
            else if (item.itemTag == Symbols.Shoes)
            {
                updateContext.GameState.storyProgress.suitParts |= SuitParts.Shoes;
            }
		}
    }
}
