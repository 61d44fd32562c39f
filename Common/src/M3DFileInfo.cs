namespace Common
{
    /// <summary>
    /// What each vertex stream of an M3D file holds; it sets the size of each element.
    /// </summary>
    public enum StreamUsage
    {
        Position,
        Normal,
        Color,
        TexCoord0,
        TexCoord1,
        TexCoord2,
    }

    public struct M3DIndexInfo
    {
        public uint indexSize;
        public ushort[] indices;
    }

    public struct M3DVertexStreamInfo
    {
        public StreamUsage streamUsage;
        public uint elementSizeInBytes;

        /// <summary>
        /// An array whose element type is set by <see cref="streamUsage"/>.
        /// </summary>
        public object buffer;
    }

    /// <summary>
    /// The whole contents of an M3D file, as <see cref="M3DFileFormat.ReadFromFile"/> reads it.
    /// </summary>
    public struct M3DFileInfo
    {
        public M3DHeader header;
        public bool bFillInTangentStreams;
        public M3DIndexInfo indexInfo;
        public M3DVertexStreamInfo[] vertexStreams;
    }
}
