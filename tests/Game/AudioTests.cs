using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.OggVorbis;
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
        /// sound decodes, and a move on the game setup menu plays its cue, which MonoGame starts
        /// on an OpenAL source of its own; with every source busy, a cue plays nothing, and the
        /// sources of the sounds that ended are taken back.
        /// </summary>
        [Fact]
        public void EveryCueNameHasASoundAndAMenuMoveStartsOne()
        {
            var definitions = fixture.Definitions;
            var sounds = typeof(CueName).GetFields().Select(f => definitions.GetSound(definitions.GetCue((string)f.GetValue(null), null))).ToList();
            Assert.DoesNotContain(null, sounds);
            Assert.True(SpinWait.SpinUntil(() => sounds.All(s => s.soundEffect != null), 10000));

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
    }
}
