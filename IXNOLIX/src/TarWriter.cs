using System;
using System.Formats.Tar;
using System.IO;
using System.Text;

namespace IXNOLIX
{
    /// <summary>
    /// Writes files into a tar archive, using the runtime's tar writer.
    /// </summary>
    public sealed class TarWriter : IDisposable
    {
        readonly System.Formats.Tar.TarWriter writer;

        public TarWriter(Stream output, bool leaveOpen)
        {
            writer = new System.Formats.Tar.TarWriter(output, TarEntryFormat.Ustar, leaveOpen);
        }

        /// <summary>
        /// The text is written as UTF-8; null gives an empty file.
        /// </summary>
        public void AddFile(string name, string text)
        {
            AddFile(name, new MemoryStream(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }

        /// <summary>
        /// Writes the whole stream, from its start whatever its position.
        /// </summary>
        public void AddFile(string name, Stream data)
        {
            data.Position = 0;
            writer.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, name) { DataStream = data });
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
