using System;
using System.IO;

namespace IXNOLIX.Engine.LocalData
{
    /// <summary>
    /// A write-only stream that checks every byte written against the bytes it was made with, and
    /// throws at the first one that differs or runs past their end.
    /// </summary>
    public class MemoryCompareStream : Stream
    {
        readonly byte[] expected;
        long position;

        public MemoryCompareStream(byte[] expected)
        {
            this.expected = expected;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++, position++)
            {
                if (position >= expected.Length || expected[position] != buffer[offset + i])
                    throw new InvalidDataException("Written data differs from the expected data at byte " + position);
            }
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return expected.Length; } }

        public override long Position
        {
            get { return position; }
            set { throw new NotSupportedException(); }
        }

        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
