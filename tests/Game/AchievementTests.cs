using System.IO;
using System.Linq;
using System.Threading;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Story;
using Pixel3D;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class AchievementTests
    {
        readonly GameFixture fixture;
        public AchievementTests(GameFixture fixture) { this.fixture = fixture; }

        static AchievementTracker LoadedTracker()
        {
            var tracker = new AchievementTracker(developerMode: false);
            Assert.True(SpinWait.SpinUntil(() => { tracker.storage.Update(); return tracker.storage.Ready; }, 10000));
            return tracker;
        }

        /// <summary>
        /// With no store client (the stand-ins answer as such) achievements are kept in stats.dat:
        /// money picked up in play takes the player past $500, the tracker unlocks MoneyBags in
        /// the store, and a store opened later finds it there.
        /// </summary>
        [Fact]
        public void PlayUnlocksAnAchievementIntoTheLocalStore()
        {
            Assert.False(SteamIntegration.Available);
            Assert.False(GalaxyIntegration.Ready);
            fixture.InNewDirectory(() =>
            {
                var tracker = LoadedTracker();
                Assert.False(tracker.storage.IsAchieved(Symbols.MoneyBags));
                var gsm = fixture.NewGameState(GameFixture.QuietLevel, tracker: tracker);
                var uc = gsm.updateContext;
                GameFixture.Run(gsm, 60);
                var player = uc.players[0];
                ((PlayerController)player.controller).SetMoney(49900);

                gsm.GameState.FillUpdateContextNoInput(uc, true);
                Money.SpawnMoney(uc, 500, player.position, WantedFor.NoCrime);
                gsm.GameState.actors.AddRange(uc.deferredSpawn);
                GameFixture.Run(gsm, 30);
                tracker.storage.Update();

                Assert.True(tracker.storage.IsAchieved(Symbols.MoneyBags));
                Assert.True(File.Exists("stats.dat"));
                Assert.True(LoadedTracker().storage.IsAchieved(Symbols.MoneyBags));
            });
        }

        /// <summary>
        /// A player who learns a move at the martial arts dojo while the character's last move
        /// there is still unlearned has not learned every dojo move; learning that last move
        /// too unlocks FullyLoaded.
        /// </summary>
        [Fact]
        public void TheDojosLastMoveCountsTowardsEveryMoveLearned()
        {
            fixture.InNewDirectory(() =>
            {
                var tracker = LoadedTracker();
                // Alex, a hero with moves at every dojo, joins once act 1 has begun.
                var gsm = fixture.NewGameState(null, tracker: tracker);
                gsm.updateContext.TryGetLocalSettings(out LocalSettings settings);
                gsm.GameState.storyProgress.SetAct1Conditions();
                gsm.LocalRemovePlayer(0);
                gsm.LocalAddPlayer(0, settings.currentSave.unlocks, CharacterType.Alex, 0);
                fixture.Enter(gsm, "levels\\martial-arts-dojo");
                var player = gsm.updateContext.players[0];
                var controller = (PlayerController)player.controller;
                var shop = (ShopBehaviour)gsm.GameState.currentLevelBehaviour;
                // Every Alex move of the four dojos is learned but the first and the last here.
                var moves = fixture.Definitions.dojoItemsBank[0].Where(m => m.characterType == CharacterType.Alex).ToArray();
                controller.UnlockFlags = 0;
                for (int dojo = 0; dojo < 4; dojo++)
                    foreach (var item in fixture.Definitions.dojoItemsBank[dojo])
                        if (item.characterType == CharacterType.Alex && item != moves[0] && item != moves[^1])
                            controller.UnlockMove(item.unlockIndex);
                controller.xp = RPG.GetXpForLevel(moves[^1].minLevel);
                controller.SetMoney(50000);
                // Led from the counter's region to the counter, then shopping.
                for (int i = 0; i < 900 && !(player.CurrentState is Character.ShoppingState && shop.playerWaitingForShoppingPath == null); i++)
                    GameFixture.Run(gsm, 1, shop.shopMenu.playerIndex == -1 ? InputState.Right : 0);
                Assert.IsAssignableFrom<Character.ShoppingState>(player.CurrentState);

                GameFixture.Press(gsm, InputState.Jump);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.True(player.IsMoveUnlocked(moves[0].unlockIndex));
                tracker.storage.Update();
                Assert.False(tracker.storage.IsAchieved(Symbols.FullyLoaded));

                while (shop.shopMenu.itemIndex < moves.Length - 1)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.True(player.IsMoveUnlocked(moves[^1].unlockIndex));
                tracker.storage.Update();
                Assert.True(tracker.storage.IsAchieved(Symbols.FullyLoaded));
            });
        }
    }
}
