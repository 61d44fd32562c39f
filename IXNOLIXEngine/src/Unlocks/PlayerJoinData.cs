using System.IO;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.Unlocks
{
    /// <summary>
    /// What a joining player brings: the character they picked and their unlocks.
    /// </summary>
    public class PlayerJoinData
    {
        public SelectedCharacter selectedCharacter;
        public UnlockCollection unlockCollection;

        /// <summary>
        /// The data is laid out as a save game writes it: the format version, the character type
        /// and skin bytes, then the unlock collection.
        /// </summary>
        public void DeserializePJD(byte[] playerData)
        {
            using (var br = new BinaryReader(new MemoryStream(playerData)))
            {
                var context = new SaveGameDeserializeContext(br, null);
                this.selectedCharacter.characterType = (CharacterType)br.ReadByte();
                this.selectedCharacter.skinIndex = br.ReadByte();
                this.unlockCollection = new UnlockCollection(context);
            }
        }
    }
}
