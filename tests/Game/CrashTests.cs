/*
 * Checks that a crash dump of the running game is a tar archive holding the expected entries in
 * order, with the exception and its inner exception, the definition hash and a non-empty state.
 */
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using IXNOLIX;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class CrashTests
    {
        readonly GameFixture fixture;
        public CrashTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// A crash writes its support archive as Program.Main does: the exception, the logs and
        /// the running game's state, each section written even where one before it had nothing.
        /// </summary>
        [Fact]
        public void ACrashWritesTheDiagnosticsArchive()
        {
            var output = new MemoryStream();
            Exception crash;
            // The exception is thrown and caught so that it carries a stack trace and an inner
            // exception.
            try { throw new InvalidOperationException("boom", new ArgumentException("inner")); }
            catch (Exception e) { crash = e; }
            CrashHelper.DumpDiagnosticsToTarFile(output, fixture.Game, crash, null);

            // The dump has just been written into the stream, so it is rewound before TarReader
            // reads it.
            output.Position = 0;
            var files = new Dictionary<string, byte[]>();
            using (var reader = new TarReader(output))
                for (TarEntry entry; (entry = reader.GetNextEntry()) != null;)
                {
                    var data = new MemoryStream();
                    // DataStream is null for an entry with no data, which is then kept as an empty
                    // array.
                    entry.DataStream?.CopyTo(data);
                    // Add throws on a repeated name, so an archive with duplicate entries fails
                    // here.
                    files.Add(entry.Name, data.ToArray());
                }

            // The keys are compared as a sequence, so the order of the entries is checked as well
            // as their names.
            Assert.Equal(new[] { "id.txt", "lastException.txt", "feedback.txt", "commandline.txt", "definitionHash.txt", "gitHash.txt", "textures.txt", "wmi.txt", "log-fallback.txt", "log.txt", "state.bin" }, files.Keys);
            string exception = System.Text.Encoding.UTF8.GetString(files["lastException.txt"]);
            Assert.Contains("boom", exception);
            Assert.Contains("Inner Exception:", exception);
            Assert.Contains(fixture.Game.DefinitionHash.ToString(), System.Text.Encoding.UTF8.GetString(files["definitionHash.txt"]));
            Assert.NotEmpty(files["state.bin"]);
        }
    }
}
