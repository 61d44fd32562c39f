/*
 * Sets up the mini-golf shop level. BeginLevel spawns actors with the third SpawningAndTriggers
 * argument fixed to true and sets the weather. It then takes the first ShopKeeper found, names it
 * from localized text, and builds the shop and yes/no menus at positions derived from the keeper's
 * position, running spawn cleanup last. A non-consumable purchase is consumed as soon as it is
 * bought. IsPlayerStandingOnBridge reports whether a character is among the actors stacked on the
 * MiniGolfBridge.
 */
using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Story;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ArcadeMiniGolf : ShopBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.FlatironsCentral; } }

        protected override byte Index { get { return 18; } }

        protected override string Symbol { get { return Symbols.MiniGolf; } }

        public override bool IsOutdoors { get { return true; } }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            SpawningAndTriggers(updateContext, targetSpawn, true);
            SetWeather(updateContext);

            // If no ShopKeeper is found, both menus are placed relative to Position.Zero.
            Pixel3D.Position shopPosition = Pixel3D.Position.Zero;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                ShopKeeper shopKeeper = actor as ShopKeeper;
                if (shopKeeper != null)
                {
                    // The keeper's Z becomes the menu's Y. For example, a keeper at X 200, Z 40
                    // gives a shop position of (122, 127, 0).
                    shopPosition = new Pixel3D.Position(shopKeeper.position.X - 78, shopKeeper.position.Z + 87, 0);
                    shopKeeper.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbol, Symbols.ShopKeeper, Symbols.Name));
                    break;
                }
            }

            shopMenu = new DrawableGameMenu();
            shopMenu.host = new ShoppingMenu(shopMenu, Index, Symbol, shopPosition, 150, 65);
            yesNoMenu = new DrawableGameMenu();

            // The yes/no menu sits 45 less in Y than the shop position, so (122, 127, 0) gives
            // (122, 82, 0).
            yesNoMenu.host = new YesNoMenu(new Pixel3D.Position(shopPosition.X, shopPosition.Y - 45, 0));

            BeginLevelSpawnCleanup(updateContext);
        }

        protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item)
        {
            // A bought non-consumable item goes straight through
            // PlayerController.ConsumeInventoryItem.
            Controllers.PlayerController.ConsumeInventoryItem(updateContext, player, item, false);
        }

        public bool IsPlayerStandingOnBridge(Character character, UpdateContext updateContext)
        {
            LevelBehaviours.SetPieces.Act1.MiniGolfBridge bridge = GetActor<LevelBehaviours.SetPieces.Act1.MiniGolfBridge>(updateContext, true);
            // Returns true only if the character is one of the actors the physics reports as
            // stacked on the bridge.
            foreach (Actor actor in updateContext.physics.GetStackChildren(bridge))
                if (character == actor) { return true; }
            return false;
        }
    }
}
