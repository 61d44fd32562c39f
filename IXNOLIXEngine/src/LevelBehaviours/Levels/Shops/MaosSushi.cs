using System;

using IXNOLIX.Engine.Story;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    /// <summary>
    /// Food shop. Buying a consumable records a purchase against this shop in story progress.
    /// </summary>
    internal sealed class MaosSushi : ShopBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.SticksvilleCentral; } }

        protected override byte Index { get { return 3; } }
        protected override string Symbol { get { return Symbols.MaosSushi; } }

        protected override void PlayerDidBuyConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
        {
            // The shop passed here must be this shop's own flag, or the purchase is credited to
            // another shop.
            updateContext.GameState.storyProgress.PlayerDidBuyFood(updateContext, player, FoodShopsPatronized.MaosSushi);
        }

    }
}
