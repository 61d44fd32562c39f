/*
 * Declares the act-one Sticksville West shop with index 8. On a consumable purchase, an item not
 * marked as a drink is reported to the story progress as food bought at WeeMart. Drinks record
 * nothing.
 */
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    sealed class WeeMart : ShopBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.SticksvilleWest; }
        }

        protected override string Symbol { get { return Symbols.WeeMart; } }

        protected override byte Index { get { return 8; } }
        
        protected override void PlayerDidBuyConsumableItem(UpdateContext updateContext, Actors.Character player, Story.InventoryItem item)
        {
            if (!item.drink)
            {
                updateContext.GameState.storyProgress.PlayerDidBuyFood(
                    updateContext,
                    player,
                    Story.FoodShopsPatronized.WeeMart);
            }
        }
    }
}
