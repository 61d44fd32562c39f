using System;
using System.IO;
using IXNOLIX.Engine;
using IXNOLIX.Engine.OggVorbis;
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
    }
}
