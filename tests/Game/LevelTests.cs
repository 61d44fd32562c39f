using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXNOLIX.Engine;
using fwd.rollback;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.AssetManagement;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LevelBehaviours.Levels.Subways;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Unlocks;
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
        /// The game state enters a story level (players at its spawn, its script running, its
        /// tutorial pop-up closed by OK) and a menu level (players wait off it, its menu is up),
        /// and from the game setup menu, with a CPU added and a time limit, a versus match in an
        /// arena level: at the time out sudden death drops every fighter, the player and the CPU
        /// alike, to 1 stamina, and the next knock-out decides the round before the match summary.
        /// </summary>
        [Fact]
        public void EnteringStoryMenuAndVersusLevels()
        {
            // The first floor's script pops up its tutorial once the players are in.
            var gsm = fixture.NewGameState("levels\\rchs-level-1");
            var state = gsm.GameState;
            Assert.Equal("RiverCityHighFirstFloor", state.currentLevelBehaviour.GetType().Name);
            var player = gsm.updateContext.players[0];
            Assert.Contains(player, state.actors);
            Assert.Contains(player.position, state.currentLevel.playerSpawns[Symbols.DefaultSpawn]);
            GameFixture.Run(gsm, 120);
            Assert.NotNull(state.currentLevelBehaviour.popupMenu);
            // Its OK (Punch) closes it once its cooldown is over, and the players move again.
            GameFixture.Run(gsm, 120);
            GameFixture.Press(gsm, InputState.Punch);
            GameFixture.Run(gsm, 30);
            Assert.Null(state.currentLevelBehaviour.popupMenu);
            int x = player.position.X;
            GameFixture.Run(gsm, 20, InputState.Right);
            Assert.True(player.position.X > x + 10, "from " + x + " to " + player.position.X);

            fixture.Enter(gsm, "uilevels\\game-setup");
            var menu = Assert.IsType<GameSetupLevel>(state.currentLevelBehaviour);
            var setup = Assert.IsType<SimulationGameSetupMenu>(menu.gameMenu.host);
            Assert.Empty(state.actors);
            GameFixture.Run(gsm, 10);

            // Game type (the top row) to versus, add a CPU, a one minute time limit (row 4), then
            // Ready (the bottom row).
            for (int i = 0; i < 5; i++)
                GameFixture.Press(gsm, InputState.Up);
            GameFixture.Press(gsm, InputState.Jump);
            ArenaState match = setup.ArenaState;
            Assert.NotNull(match);
            for (int i = 0; i < 5; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.Equal(2, setup.TotalPlayersCount);
            while (menu.gameMenu.itemIndex > 4)
                GameFixture.Press(gsm, InputState.Up);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.Equal(60 * 60, match.timeLimit);
            for (int i = 0; i < setup.ItemsPerPage; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);

            Level arena = state.currentLevel;
            Assert.True(arena.IsDefinedAsAnArena);
            Assert.Same(match, state.currentLevelBehaviour.arenaState);
            var cpu = Assert.Single(state.actors.OfType<Character>(), c => !c.IsPlayer);
            Assert.True(player.team.IsArena() && cpu.team.IsArena() && player.team != cpu.team, player.team + " against " + cpu.team);
            GameFixture.Run(gsm, 300);
            Assert.Contains(cpu, state.actors);
            Assert.IsType<CombatController>(cpu.controller);

            // The last second of the round runs out.
            match.timeRemaining = 60;
            GameFixture.Run(gsm, 60);
            Assert.Equal(0, match.timeRemaining);
            Assert.Equal(1, player.stamina);
            Assert.Equal(1, cpu.stamina);
            Assert.Equal(0, match.teamWins.Sum(w => w));
            for (int i = 0; i < 6000 && state.currentLevel == arena; i++)
                GameFixture.Run(gsm, 1);
            Assert.Equal(1, match.teamWins.Sum(w => w));
            Assert.IsType<MatchSummaryLevel>(state.currentLevelBehaviour);
        }

        /// <summary>
        /// Player 1 walks right for the tens of frames given, or until the level changes, closing
        /// pop-ups with OK.
        /// </summary>
        static void WalkRight(GameStateManager gsm, int tens)
        {
            Level level = gsm.GameState.currentLevel;
            for (int i = 0; i < tens && gsm.GameState.currentLevel == level; i++)
            {
                if (gsm.GameState.currentLevelBehaviour.popupMenu != null)
                {
                    GameFixture.Run(gsm, 120);
                    GameFixture.Press(gsm, InputState.Punch);
                }
                GameFixture.Run(gsm, 10, InputState.Right);
            }
        }

        /// <summary>
        /// A tag set the strings package does not hold answers null, and its caller shows its
        /// missing text: entering a hideout titles it with its name, and under it the missing gang
        /// text stands for the hideout subtitle the package has no string for.
        /// </summary>
        [Fact]
        public void AMissingStringShowsItsCallersMissingText()
        {
            var gsm = fixture.NewGameState("levels\\hideout-garage");
            GameFixture.Run(gsm, 30);
            var title = gsm.GameState.dialogue.CurrentLine;
            Assert.Equal("Hideout Garage", title.line);
            Assert.Equal(fixture.Definitions.MissingGangName, title.sub.line);
        }

        /// <summary>
        /// Players leave a level on foot through the doors its behaviour names, when it lets them:
        /// in the school entrance the gate keeps them from the gym door while Ivan stands, and once
        /// he is beaten the door takes them into the gym. Boarding the train at the health club rides
        /// to the station the health club names, the freeway tunnel.
        /// </summary>
        [Fact]
        public void DoorsAndTrainsTakePlayersWhereTheLevelsName()
        {
            var gsm = fixture.NewGameState("levels\\og-rchs-entrance");
            var state = gsm.GameState;
            var player = gsm.updateContext.players[0];
            Level entrance = state.currentLevel;
            // Ivan steps out and fights; the gate keeps the player from the door.
            WalkRight(gsm, 40);
            Assert.Same(entrance, state.currentLevel);
            var ivan = state.actors.OfType<Ivan>().Single();
            ivan.stamina = 1;
            for (int i = 0; i < 60 && !state.storyProgress.ivanDefeated; i++)
            {
                if (!(ivan.CurrentState is Character.IAmBeingKnockedDown || ivan.CurrentState is Character.IAmDowned))
                {
                    GameFixture.Press(gsm, player.position.X > ivan.position.X ? InputState.Left : InputState.Right);
                    GameFixture.Press(gsm, InputState.Punch);
                }
                GameFixture.Run(gsm, 10);
            }
            Assert.True(state.storyProgress.ivanDefeated);
            WalkRight(gsm, 40);
            Assert.Same(fixture.Definitions.levels["levels\\og-rchs-gym"], state.currentLevel);

            gsm = fixture.NewGameState("levels\\subway-health-club");
            state = gsm.GameState;
            // The train at the platform takes the player, rides, and stops at the next station.
            WalkRight(gsm, 40);
            Assert.IsType<SubwayInsideTrain>(state.currentLevelBehaviour);
            for (int i = 0; i < 2000 && state.currentLevelBehaviour is SubwayInsideTrain; i++)
                GameFixture.Run(gsm, 1);
            Assert.Same(fixture.Definitions.levels["levels\\subway-freeway-tunnel"], state.currentLevel);
        }

        /// <summary>The game setup's game type (its top row) switched to versus.</summary>
        static void SwitchToVersus(GameStateManager gsm, GameSetupLevel menu)
        {
            GameFixture.Run(gsm, 10);
            while (menu.gameMenu.itemIndex > 0)
                GameFixture.Press(gsm, InputState.Up);
            GameFixture.Press(gsm, InputState.Jump);
        }

        /// <summary>
        /// A second player who drops in on the versus game setup, where a lone player was set to
        /// train, gets a team of their own, and Ready takes the two to an arena to fight.
        /// </summary>
        [Fact]
        public void APlayerDroppingInOnVersusSetupFightsInAnArena()
        {
            var gsm = fixture.NewGameState("uilevels\\game-setup");
            var state = gsm.GameState;
            var menu = Assert.IsType<GameSetupLevel>(state.currentLevelBehaviour);
            var setup = Assert.IsType<SimulationGameSetupMenu>(menu.gameMenu.host);
            SwitchToVersus(gsm, menu);
            Assert.Same(fixture.Definitions.levels["levels\\versus\\trial"], state.lastArenaLevel);

            gsm.LocalAddPlayer(1, new UnlockCollection(), CharacterType.Riki, 0);
            GameFixture.Run(gsm, 2);
            Assert.Equal(2, setup.TotalPlayersCount);
            while (menu.gameMenu.itemIndex < setup.ItemsPerPage - 1)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);

            Assert.True(state.currentLevel.IsDefinedAsAnArena, state.currentLevel.friendlyName);
            var players = state.GetAllPlayers(true);
            Assert.True(players[0].team.IsArena() && players[1].team.IsArena() && players[0].team != players[1].team, players[0].team + " and " + players[1].team);
        }

        /// <summary>
        /// When a player leaves the versus setup, the teams left are numbered afresh, so a CPU
        /// added next gets a team of its own rather than joining another fighter's.
        /// </summary>
        [Fact]
        public void ACpuAddedAfterAPlayerLeavesTheVersusSetupHasATeamOfItsOwn()
        {
            var gsm = fixture.NewGameState("uilevels\\game-setup");
            gsm.LocalAddPlayer(1, new UnlockCollection(), CharacterType.Riki, 0);
            var menu = Assert.IsType<GameSetupLevel>(gsm.GameState.currentLevelBehaviour);
            var setup = Assert.IsType<SimulationGameSetupMenu>(menu.gameMenu.host);
            SwitchToVersus(gsm, menu);
            ArenaState match = setup.ArenaState;
            // Add a CPU (row 9): three fighters, each on a team of their own.
            while (menu.gameMenu.itemIndex < 9)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.Equal(3, match.GetTeamCount());

            gsm.LocalRemovePlayer(1);
            GameFixture.Run(gsm, 2);
            Assert.Equal(2, setup.TotalPlayersCount);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.Equal(3, setup.TotalPlayersCount);
            Assert.Equal(3, match.GetTeamCount());
        }

        /// <summary>
        /// The versus game setup with two CPUs added (row 5, then row 9), its caret on the team
        /// capsule (row 10).
        /// </summary>
        ArenaState VersusWithTwoCpus(out GameStateManager gsm)
        {
            gsm = fixture.NewGameState("uilevels\\game-setup");
            var menu = Assert.IsType<GameSetupLevel>(gsm.GameState.currentLevelBehaviour);
            SwitchToVersus(gsm, menu);
            while (menu.gameMenu.itemIndex < 5)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Down);
            return Assert.IsType<SimulationGameSetupMenu>(menu.gameMenu.host).ArenaState;
        }

        /// <summary>
        /// In the versus setup's team capsule, a fighter who shares the first fighter's team and
        /// slides right splits off into a team of its own, not into the team on its right.
        /// </summary>
        [Fact]
        public void SlidingRightOffTheFirstTeamMakesANewTeam()
        {
            ArenaState match = VersusWithTwoCpus(out var gsm);
            // The second CPU slides left four times, [P1][CPU1, CPU2], [P1][CPU2, CPU1],
            // [P1][CPU2][CPU1], to [P1, CPU2][CPU1].
            GameFixture.Press(gsm, InputState.Right);
            GameFixture.Press(gsm, InputState.Right);
            GameFixture.Press(gsm, InputState.Jump);
            for (int i = 0; i < 4; i++)
                GameFixture.Press(gsm, InputState.Left);
            Assert.Equal(new byte[] { 0, 2, 1 }, match.playerIndices[..3]);
            Assert.Equal(match.teamIndices[0], match.teamIndices[2]);
            Assert.Equal(2, match.GetTeamCount());

            GameFixture.Press(gsm, InputState.Right);
            Assert.Equal(new byte[] { 0, 2, 1 }, match.playerIndices[..3]);
            Assert.Equal(3, match.GetTeamCount());
            Assert.Equal(3, match.teamIndices[..3].Distinct().Count());
        }

        /// <summary>
        /// In the versus setup's team capsule, a CPU chosen after the fighters were reordered
        /// opens the character select for that CPU, and the character picked goes to it.
        /// </summary>
        [Fact]
        public void PickingACpusCharacterAfterReorderingTheCapsuleChangesThatCpu()
        {
            ArenaState match = VersusWithTwoCpus(out var gsm);
            var state = gsm.GameState;
            // The first CPU slides right twice: onto the second CPU's team, then past it.
            GameFixture.Press(gsm, InputState.Right);
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Right);
            GameFixture.Press(gsm, InputState.Right);
            GameFixture.Press(gsm, InputState.Kick);
            Assert.Equal(new byte[] { 0, 2, 1, 3 }, match.playerIndices);
            CharacterType first = match.arenaPlayers[1].characterType, second = match.arenaPlayers[2].characterType;

            // The first CPU, now third in the capsule, is chosen twice to pick its character.
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Jump);
            var select = Assert.IsType<CharacterSelectLevel>(state.currentLevelBehaviour);
            var characters = Assert.IsType<CharacterSelectMenu>(select.gameMenu.host);
            Assert.Equal(1, characters.GetPlayerIndexForSlot(0));
            GameFixture.Run(gsm, 30);
            GameFixture.Press(gsm, InputState.Right);
            CharacterType picked = characters.selectedCharacters[0].characterType;
            Assert.NotEqual(first, picked);
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Jump);

            Assert.IsType<GameSetupLevel>(state.currentLevelBehaviour);
            Assert.Equal(picked, match.arenaPlayers[1].characterType);
            Assert.Equal(second, match.arenaPlayers[2].characterType);
        }

        /// <summary>
        /// Once Simon is beaten on the flashback's rooftop, the flashback's end and outro
        /// cutscenes lead to the character select, where the hero player 1 picks enters act one's
        /// first floor, and the save written there resumes at it.
        /// </summary>
        [Fact]
        public void TheFlashbacksEndLeadsThroughTheCharacterSelectToActOne()
        {
            fixture.InNewDirectory(() =>
            {
                var definitions = fixture.Definitions;
                var gsm = fixture.NewGameState("levels\\flashback-school-rooftop");
                var state = gsm.GameState;
                state.storyProgress.simonDefeated = true;
                // The cutscenes play out, each leading to the next.
                var visited = new List<string> { state.currentLevel.friendlyName };
                for (int i = 0; i < 3000 && !(state.currentLevelBehaviour is CharacterSelectLevel); i++)
                {
                    GameFixture.Run(gsm, 1);
                    if (state.currentLevel.friendlyName != visited[^1])
                        visited.Add(state.currentLevel.friendlyName);
                }
                Assert.Equal(new[] { "levels\\flashback-school-rooftop", "cutscenes\\flashback-end", "levels\\flashback-outro-cutscene", "uilevels\\character-select" }, visited);
                var select = Assert.IsType<CharacterSelectLevel>(state.currentLevelBehaviour);
                var characters = Assert.IsType<CharacterSelectMenu>(select.gameMenu.host);

                // Player 1 steps to the next hero, then picks it (Jump) and OK (Jump).
                GameFixture.Run(gsm, 30);
                var player = state.GetAllPlayers(true)[0];
                GameFixture.Press(gsm, InputState.Right);
                CharacterType picked = characters.selectedCharacters[0].characterType;
                Assert.NotEqual(player.Type, picked);
                Assert.Empty(SaveGame.LoadSaveGamePreviews(definitions));
                GameFixture.Press(gsm, InputState.Jump);
                GameFixture.Press(gsm, InputState.Jump);

                Assert.Same(definitions.levels["levels\\rchs-level-1"], state.currentLevel);
                Assert.Equal(picked, state.GetAllPlayers(true)[0].Type);
                Assert.Equal(1, state.storyProgress.Act);
                var back = Assert.Single(SaveGame.LoadSaveGamePreviews(definitions));
                Assert.Same(definitions.levels["levels\\rchs-level-1"], back.storyProgress.lastLevel);
                Assert.Equal(picked, back.selectedCharacters[0].characterType);
            });
        }
    }
}
