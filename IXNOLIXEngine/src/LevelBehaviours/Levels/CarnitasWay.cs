/*
 * Food shop in SticksvilleWest. It takes index 0 and its symbol, and records each consumable
 * purchase as patronage of CarnitasWay in the story progress.
 */
using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    sealed class CarnitasWay : ShopBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.SticksvilleWest;
            }
        }

        protected override byte Index
        {
            get
            {
                return 0;
            }
        }

        protected override string Symbol
        {
            get
            {
                return Symbols.CarnitasWay;
            }
        }

        /// <summary>
        /// Only consumable purchases are sent to PlayerDidBuyFood.
        /// </summary>
        protected override void PlayerDidBuyConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
        {
            updateContext.GameState.storyProgress.PlayerDidBuyFood(updateContext, player, FoodShopsPatronized.CarnitasWay);
        }
    }
}
