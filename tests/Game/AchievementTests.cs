using System.IO;
using System.Threading;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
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
    }
}
