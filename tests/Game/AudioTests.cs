using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.OggVorbis;
using IXNOLIX.Engine.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class AudioTests
    {
        readonly GameFixture fixture;
        public AudioTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// An audio package in the format the game reads: its header lists the sounds, and each
        /// Ogg Vorbis file is decoded through libvorbisfile into a sound of the file's length
        /// (tone.ogg: 0.1 s of 440 Hz, mono, 8 kHz, made with oggenc).
        /// </summary>
        [Fact]
        public void OggSoundsInAnAudioPackageDecode()
        {
            fixture.InNewDirectory(() =>
            {
                byte[] ogg = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Game", "tone.ogg"));
                using (var bw = new BinaryWriter(File.Create("audio.ixnolix")))
                {
                    bw.Write(MagicNumbers.Audio);
                    bw.Write(2);
                    bw.Write("sfx\\tone");
                    bw.Write(ogg.Length);
                    bw.Write("sfx\\again");
                    bw.Write(ogg.Length);
                    bw.Write(ogg);
                    bw.Write(ogg);
                }

                var package = ReadAudioPackage.ReadHeader(Path.GetFullPath("audio.ixnolix"));
                Assert.Equal(new[] { "sfx\\tone", "sfx\\again" }, package.lookup.Keys);
                ReadAudioPackage.ReadSounds(package);
                var sound = package.lookup["sfx\\again"].soundEffect;
                Assert.Equal("sfx\\again", sound.Name);
                Assert.Equal(TimeSpan.FromSeconds(0.1), sound.Duration);

                File.WriteAllBytes("bad.ixnolix", new byte[] { 1, 2, 3, 4, 0, 0, 0, 0 });
                Assert.ThrowsAny<Exception>(() => ReadAudioPackage.ReadHeader(Path.GetFullPath("bad.ixnolix")));
            });
        }

        /// <summary>
        /// The shipped packages as the program loads them: every name of CueName is a cue whose
        /// sound decodes, and a cue written and read back keeps its sounds' flags. A move on the
        /// game setup menu plays its cue, which MonoGame starts on an OpenAL source of its own;
        /// with every source busy, a cue plays nothing, and the sources of the sounds that ended
        /// are taken back.
        /// </summary>
        [Fact]
        public void EveryCueNameHasASoundAndAMenuMoveStartsOne()
        {
            var definitions = fixture.Definitions;
            var sounds = typeof(CueName).GetFields().Select(f => definitions.GetSound(definitions.GetCue((string)f.GetValue(null), null))).ToList();
            Assert.DoesNotContain(null, sounds);
            Assert.True(SpinWait.SpinUntil(() => sounds.All(s => s.soundEffect != null), 10000));

            // A cue written and read back keeps its sound muted.
            var cue = new IXNOLIX.Engine.Audio.Cue { sounds = { new Sound { path = "muted", muted = true } } };
            var written = new MemoryStream();
            cue.Serialize(new CueSerializeContext(new BinaryWriter(written)));
            Assert.True(new IXNOLIX.Engine.Audio.Cue(new CueDeserializeContext(new BinaryReader(new MemoryStream(written.ToArray())))).sounds[0].muted);

            var controller = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController").GetProperty("Instance").GetValue(null);
            var sourcesInUse = (List<int>)controller.GetType().GetField("inUseSourcesCollection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            var gsm = fixture.NewGameState("uilevels\\game-setup");
            GameFixture.Run(gsm, 10);
            int before = sourcesInUse.Count;
            // The frame alone, without the framework's update that takes back the sounds that ended.
            gsm.Update(new MultiInputState { Player1 = InputState.Down }, true);
            Assert.Equal(before + 1, sourcesInUse.Count);

            // More sounds at once than OpenAL has sources: those over are left out.
            for (int i = 0; i < 300; i++)
                gsm.updateContext.PlayCueGlobal(CueName.NavSelectSound);
            // Once they end, the framework's update takes their sources back.
            Assert.True(SpinWait.SpinUntil(() => { FrameworkDispatcher.Update(); return sourcesInUse.Count <= before; }, 5000));
        }

        // SDL's event types, window event and key symbols.
        const uint WindowEvent = 0x200, KeyDown = 0x300, KeyUp = 0x301;
        const byte FocusGained = 12;
        const int Left = 0x40000050, Right = 0x4000004F, Down = 0x40000051, Up = 0x40000052, Space = 32;

        /// <summary>
        /// The program on its first menu, set to the story as it opens, with a pause an earlier
        /// test left open closed.
        /// </summary>
        IXNOLIXGameState FirstMenu()
        {
            var gsm = fixture.Game.gameStateManager;
            gsm.GameState.currentLevelBehaviour.arenaState = null;
            fixture.Enter(gsm, "uilevels\\game-setup");
            if (gsm.GameState.IsPlayerPaused(0))
                gsm.GameState.UnpausePlayer(gsm.updateContext, 0);
            fixture.Frame(WindowEvent, FocusGained);
            return gsm.GameState;
        }

        /// <summary>
        /// In the program, from the keyboard: the story's first level plays the music cue its set
        /// names, through the music manager, and the next level's cue takes over when the story
        /// moves on; there Ivan's appearance switches to his theme.
        /// </summary>
        [Fact]
        public void TheStoryPlaysEachLevelsMusicAndIvansTheme()
        {
            var field = typeof(MusicManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            SoundEffectInstance Music() => (SoundEffectInstance)field.GetValue(null);
            var state = FirstMenu();
            var start = fixture.Definitions.levels[SaveGame.DefaultSaveGameLevel];
            state.storyProgress.lastLevel = start;
            fixture.Key(Space);
            Assert.Same(start, state.currentLevel);
            Assert.Equal("music\\flashback-start", state.currentMusic.friendlyName);
            var music = Music();
            Assert.Equal(SoundState.Playing, music.State);

            for (int i = 0; i < 3600 && state.currentLevel == start; i++)
                fixture.Frame();
            Assert.Equal("music\\og-rchs-entrance", state.currentMusic.friendlyName);
            Assert.NotSame(music, Music());
            music = Music();
            Assert.Equal(SoundState.Playing, music.State);

            // Ivan appears once a player walks up to where he stands.
            int ivanX = state.currentLevel.positions[Symbols.Ivan][0].position.X;
            int key = fixture.Game.gameStateManager.updateContext.players[0].position.X < ivanX ? Right : Left;
            fixture.Frame(KeyDown, 1, key);
            for (int i = 0; i < 600 && state.currentMusic.friendlyName == "music\\og-rchs-entrance"; i++)
                fixture.Frame();
            fixture.Frame(KeyUp, 0, key);
            Assert.Equal("music\\og-ivan", state.currentMusic.friendlyName);
            Assert.NotSame(music, Music());
            Assert.Equal(SoundState.Playing, Music().State);

            state.storyProgress.lastLevel = start;
            FirstMenu();
        }

        /// <summary>
        /// In the program, from the keyboard: a versus round with a time limit plays the
        /// countdown's ambient sound, looped, in its last 600 frames, and stops it when the round
        /// ends.
        /// </summary>
        [Fact]
        public void AVersusRoundsCountdownSoundsInItsLast600Frames()
        {
            var playing = (Dictionary<AmbientSound, SoundEffectInstance>)typeof(AmbientSoundManager).GetField("playing", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var state = FirstMenu();
            var menu = Assert.IsType<GameSetupLevel>(state.currentLevelBehaviour);
            var setup = Assert.IsType<SimulationGameSetupMenu>(menu.gameMenu.host);
            // Versus (the top row), a CPU, a one minute time limit (row 4), then Ready (the bottom row).
            fixture.Key(Up, 5);
            fixture.Key(Space);
            ArenaState match = setup.ArenaState;
            fixture.Key(Down, 5);
            fixture.Key(Space);
            while (menu.gameMenu.itemIndex > 4)
                fixture.Key(Up);
            fixture.Key(Space);
            Assert.Equal(60 * 60, match.timeLimit);
            fixture.Key(Down, setup.ItemsPerPage);
            fixture.Key(Space);
            var arena = state.currentLevel;
            Assert.True(arena.IsDefinedAsAnArena);

            while (match.timeRemaining > 601)
                fixture.Frame();
            Assert.Empty(playing);
            fixture.Frame();
            AmbientSound countdown = ((IAmbientSoundSource)state.currentLevelBehaviour).AmbientSound;
            Assert.Equal(-1, countdown.radius);
            var sound = playing[countdown];
            Assert.True(sound.IsLooped);
            Assert.Equal(SoundState.Playing, sound.State);

            while (match.timeRemaining > 0)
                fixture.Frame();
            Assert.Same(arena, state.currentLevel);
            Assert.Empty(playing);
            Assert.Equal(SoundState.Stopped, sound.State);
            FirstMenu();
        }
    }
}
