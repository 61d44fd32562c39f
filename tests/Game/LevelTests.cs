using System;
using System.IO;
using System.Linq;
using IXNOLIX.Engine;
using IXNOLIX.Engine.AssetManagement;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture fixture;
        public LevelTests(GameFixture fixture) { this.fixture = fixture; }

        static byte[] Write(Level level)
        {
            var stream = new MemoryStream();
            level.Serialize(new LevelSerializeContext(new BinaryWriter(stream)));
            return stream.ToArray();
        }

        /// <summary>
        /// Every shipped level written in the levels package's level format reads back (things by
        /// their animation set's name, through the asset manager) to the same bytes; a stream of
        /// a newer format version is refused.
        /// </summary>
        [Fact]
        public void LevelsReadBackInThePackageFormat()
        {
            var assets = new AssetManager(null, null);
            foreach (var thing in fixture.Definitions.levels.Values.SelectMany(l => l.things).DistinctBy(t => t.AnimationSet.friendlyName))
                assets.Insert(thing.AnimationSet.friendlyName, thing.AnimationSet);

            foreach (var entry in fixture.Definitions.levels)
            {
                byte[] written = Write(entry.Value);
                var read = new Level(new LevelDeserializeContext(new BinaryReader(new MemoryStream(written)), null, assets, null));
                Assert.True(written.SequenceEqual(Write(read)), entry.Key);
            }

            Level arcade = fixture.Definitions.levels["levels\\arcade-inside"];
            var back = new Level(new LevelDeserializeContext(new BinaryReader(new MemoryStream(Write(arcade))), null, assets, null));
            Assert.Equal(arcade.behaviourName, back.behaviourName);
            Assert.Equal(arcade.things.Select(t => (t.AnimationSet, t.Position, t.FacingLeft)), back.things.Select(t => (t.AnimationSet, t.Position, t.FacingLeft)));
            Assert.Equal(arcade.playerSpawns[Symbols.DefaultSpawn], back.playerSpawns[Symbols.DefaultSpawn]);
            Assert.NotNull(back.navigation);

            var newer = new MemoryStream();
            new BinaryWriter(newer).Write(LevelSerializeContext.formatVersion + 1);
            newer.Position = 0;
            Assert.ThrowsAny<Exception>(() => new LevelDeserializeContext(new BinaryReader(newer), null, assets, null));
        }

        /// <summary>
        /// The game state enters a menu level (players wait off it, its menu is up), a story level
        /// (players at its spawn, its script running) and a versus level (an arena match), and
        /// runs frames in each.
        /// </summary>
        [Fact]
        public void EnteringMenuStoryAndVersusLevels()
        {
            var gsm = fixture.NewGameState("uilevels\\game-setup");
            var state = gsm.GameState;
            var menu = Assert.IsType<GameSetupLevel>(state.currentLevelBehaviour);
            Assert.IsType<SimulationGameSetupMenu>(menu.gameMenu.host);
            Assert.Empty(state.actors);
            GameFixture.Run(gsm, 30);

            // The first floor's script pops up its tutorial once the players are in.
            fixture.Enter(gsm, "levels\\rchs-level-1");
            Assert.Equal("RiverCityHighFirstFloor", state.currentLevelBehaviour.GetType().Name);
            var player = gsm.updateContext.players[0];
            Assert.Contains(player, state.actors);
            Assert.Contains(player.position, state.currentLevel.playerSpawns[Symbols.DefaultSpawn]);
            GameFixture.Run(gsm, 120);
            Assert.NotNull(state.currentLevelBehaviour.popupMenu);

            // The training arena sets up a match and brings on its dummy.
            fixture.Enter(gsm, "levels\\versus\\trial");
            Assert.True(state.currentLevelBehaviour.IsArena);
            Assert.NotNull(state.currentLevelBehaviour.arenaState);
            GameFixture.Run(gsm, 300);
            Assert.Contains(state.actors, a => a.GetType().Name == "Dummy");
        }
    }
}
