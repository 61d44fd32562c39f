using System.Linq;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Story;
using Pixel3D;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class PlayerTests
    {
        readonly GameFixture fixture;
        public PlayerTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// Player 1's buttons reach the character through its PlayerController: it walks and turns
        /// with the stick, jumps and comes down, and Punch starts an attack.
        /// </summary>
        [Fact]
        public void InputWalksJumpsAndAttacks()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var player = gsm.updateContext.players[0];
            Assert.IsType<PlayerController>(player.controller);
            GameFixture.Run(gsm, 60);
            Position start = player.position;

            GameFixture.Run(gsm, 20, InputState.Right);
            Assert.IsType<Ambulator.WalkingState>(player.CurrentState);
            Assert.True(player.position.X > start.X + 10);
            Assert.False(player.facingLeft);

            Position walked = player.position;
            GameFixture.Run(gsm, 10, InputState.Left);
            Assert.True(player.facingLeft);
            Assert.True(player.position.X < walked.X);

            GameFixture.Run(gsm, 10, InputState.Down);
            Assert.True(player.position.Z < walked.Z);

            GameFixture.Run(gsm, 5);
            GameFixture.Run(gsm, 1, InputState.Jump);
            GameFixture.Run(gsm, 6);
            Assert.True(player.position.Y > start.Y);
            GameFixture.Run(gsm, 60);
            Assert.Equal(start.Y, player.position.Y);
            Assert.IsType<Ambulator.IdleState>(player.CurrentState);

            GameFixture.Run(gsm, 1, InputState.Punch);
            Assert.IsAssignableFrom<Character.IAmAttacking>(player.CurrentState);
        }

        /// <summary>
        /// A coin counts for a player only once it has flown for 20 ticks, within 8 of the
        /// player's body; one out of reach stays until it expires after 512 ticks.
        /// </summary>
        [Fact]
        public void PickingUpMoneyAddsToThePlayersMoney()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            var player = uc.players[0];
            var controller = (PlayerController)player.controller;
            GameFixture.Run(gsm, 60);
            int before = controller.Money;

            gsm.GameState.FillUpdateContextNoInput(uc, true);
            Money near = Money.SpawnMoney(uc, 500, player.position + new Position(4, 0, 0), WantedFor.NoCrime);
            Money far = Money.SpawnMoney(uc, 50, player.position + new Position(120, 0, 0), WantedFor.NoCrime);
            // As the frame does with what was spawned in it.
            gsm.GameState.actors.AddRange(uc.deferredSpawn);

            GameFixture.Run(gsm, 20);
            Assert.Equal(before, controller.Money);
            GameFixture.Run(gsm, 2);
            Assert.Equal(before + 500, controller.Money);
            Assert.DoesNotContain(near, gsm.GameState.actors);

            Assert.Contains(far, gsm.GameState.actors);
            GameFixture.Run(gsm, 500);
            Assert.DoesNotContain(far, gsm.GameState.actors);
            Assert.Equal(before + 500, controller.Money);

            // An explosion splits the sum largest piece first, or into coins only.
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            Money.SpawnMoneyExplosion(1350, uc, player.position, WantedFor.NoCrime);
            Assert.Equal(3, uc.deferredSpawn.Count);
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            Money.SpawnMoneyExplosion(1350, uc, player.position, WantedFor.NoCrime, coinsOnly: true);
            Assert.Equal(8, uc.deferredSpawn.Count);
            Assert.Same(fixture.Definitions.coin, uc.deferredSpawn.Last().animationSet);
        }

        /// <summary>
        /// Food that restores special power, eaten from the backpack, restores it up to the
        /// player's maximum: a churro pie gives 4.
        /// </summary>
        [Fact]
        public void EatingFoodRestoresSpecialPower()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            var player = uc.players[0];
            var controller = (PlayerController)player.controller;
            GameFixture.Run(gsm, 60);
            controller.specialPower = 0;

            gsm.GameState.FillUpdateContextNoInput(uc, true);
            controller.itemIndex = (byte)controller.AddInventory(uc, ShopType.CarnitasWay, 4);
            // As the eat animation's trigger does.
            Assert.True(controller.ConsumeCurrentInventoryItem(uc, player));
            Assert.Equal(4, controller.specialPower);
        }

        /// <summary>
        /// A player who walks up to the suit store's counter buys from its menu (Jump picks, Jump
        /// says yes): the hat is refused, the money kept, while a part of the suit is missing;
        /// once the other four parts are owned it sells for its price and completes the suit.
        /// </summary>
        [Fact]
        public void TheSuitStoreSellsTheHatOnceTheRestOfTheSuitIsOwned()
        {
            var gsm = fixture.NewGameState("levels\\suit-store");
            var uc = gsm.updateContext;
            var player = uc.players[0];
            var controller = (PlayerController)player.controller;
            var story = gsm.GameState.storyProgress;
            // The shipped level holds no shop keeper: one stands in as the level's own would.
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            gsm.GameState.actors.Add(new ShopKeeper(fixture.Definitions.levels["levels\\merlins"].things.Single(), uc));
            var shop = (ShopBehaviour)gsm.GameState.currentLevelBehaviour;
            // Led from the counter's region to the counter, then shopping.
            for (int i = 0; i < 900 && !(player.CurrentState is Character.ShoppingState && shop.playerWaitingForShoppingPath == null); i++)
                GameFixture.Run(gsm, 1, shop.shopMenu.playerIndex == -1 ? InputState.Right : 0);
            Assert.IsAssignableFrom<Character.ShoppingState>(player.CurrentState);

            controller.SetMoney(5000);
            story.suitParts = SuitParts.Shoes | SuitParts.Pants | SuitParts.Tie;
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.Equal(5000, controller.Money);

            story.suitParts |= SuitParts.Jacket;
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.Equal(2000, controller.Money);
            Assert.Equal(SuitParts.All, story.suitParts);
        }
    }
}
