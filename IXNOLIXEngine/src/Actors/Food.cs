/*
 * A pickup that turns into a random shop item when it is built. The constructor picks a shop and
 * then an item index, chooses the item's small animation, and sends it flying. A player who
 * touches it gets the item only if their inventory has room. Otherwise the pickup stays in the
 * world.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
    public class Food : Pickup
    {
        private ShopType shop;
        /// <summary>
        /// Index into the chosen shop's item bank. It is set by ChooseItem and passed as is to
        /// AddInventory.
        /// </summary>
        private byte item;

        public Food(AnimationSet animationSet, UpdateContext updateContext) : base(animationSet)
        {
            SetValue(updateContext);
            // SetValue must run first, because the animation tag is looked up from the shop and
            // item it picks.
            TagSet set = new TagSet(updateContext.Definitions.shopItemsBank[(byte)shop][item].itemTag, Symbols.Small);
            currentAnimation = new AnimationPlayer(animationSet[set]);
            SendFlying(updateContext);
        }

        private void SetValue(UpdateContext updateContext)
        {
            ChooseShop(updateContext);
            ChooseItem(updateContext);
        }

        private void ChooseShop(UpdateContext updateContext)
        {
            // Next(0, 21) gives 0 to 20. Values are redrawn until one of the eight shops in
            // IsShopValid comes up, so every allowed shop is equally likely.
            shop = (ShopType) updateContext.random.Next(0, 21);
            while (!IsShopValid()) { shop = (ShopType)updateContext.random.Next(0, 21); }
        }

        private bool IsShopValid() 
        {
            return shop==ShopType.CarnitasWay||
                shop==ShopType.LeJambonCache||
                shop==ShopType.ChickenBurger||
                shop==ShopType.MaosSushi||
                shop==ShopType.MervsBurger||
                shop==ShopType.WeeMart||
                shop==ShopType.FamousCoffee||
                shop==ShopType.PopMachine;
        }

        private void ChooseItem(UpdateContext updateContext)
        {
            InventoryItem[] itemsBank = updateContext.GameState.definitions.shopItemsBank[(byte)shop];
            // Draws an index from 0 to Length - 1 and redraws the ones IsItemValid rules out. For
            // example, a WeeMart draw of 5 is thrown away and drawn again.
            do { item = (byte) updateContext.random.Next(0, itemsBank.Length); } while (!IsItemValid());
        }

        private bool IsItemValid()
        {
            switch (shop)
            {
                case ShopType.WeeMart: return item != 5;
                case ShopType.MervsBurger: return item != 4;
                default: return true;
            }
        }

        /// <summary>
        /// Overridden with an empty body, so landing runs none of the base pickup's ground
        /// behaviour.
        /// </summary>
        protected override void OnHitGround(UpdateContext updateContext) { }

        protected override void PlayerDidPickUp(UpdateContext updateContext, Character player)
        {
            // The cast assumes the player's controller is a PlayerController.
            PlayerController playerController = (PlayerController)player.controller;
            // When the inventory is full, nothing happens and the food stays where it is, so it
            // can be picked up later.
            if (playerController.CanAddInventory)
            {
                playerController.AddInventory(updateContext, shop, item);
                updateContext.Destroy(this);
                updateContext.PlayCueWorld(CueName.NavPositiveSound, this);
            }
        }

        public static void SpawnRandomFoodItem(UpdateContext updateContext, Position position)
        {
            var food = new Food(updateContext.Definitions.food,updateContext) { position = position };
            updateContext.Spawn(food);
        }
    }
}
