using System.IO;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// What a hosted game advertises to players looking for one: its game type and the names in
    /// the four player slots (empty for a free slot).
    /// </summary>
    public class DiscoveryData
    {
        public readonly GameType gameType;
        public readonly string[] playerNames = new string[4];

        public DiscoveryData(byte[] data)
        {
            using (var br = new BinaryReader(new MemoryStream(data)))
            {
                gameType = (GameType)br.ReadByte();
                for (int i = 0; i < playerNames.Length; i++)
                    playerNames[i] = br.ReadString();
            }
        }

        public static void Write(BinaryWriter bw, IXNOLIXGameState gameState)
        {
            bw.Write((byte)gameState.gameType);
            foreach (string name in gameState.gamerNames)
                bw.Write(name ?? string.Empty);
        }
    }
}
