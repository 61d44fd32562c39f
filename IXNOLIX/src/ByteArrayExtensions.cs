/*
 * Serializes a save state into one binary record: an ASCII header "loop <comment> " ended by a
 * zero byte, then the four parts of the definition hash, the state's length as a 32-bit int, then
 * the state bytes.
 */
using System.IO;
using Serialization;
using System.Text;

namespace IXNOLIX
{
    static class ByteArrayExtensions
    {
        public static void WriteLoopWithComment(this BinaryWriter loopWriter, byte[] saveState, Value128 definitionHash, string comment)
        {
            loopWriter.Write((byte)108); // l
            loopWriter.Write((byte)111); // o
            loopWriter.Write((byte)111); // o
            loopWriter.Write((byte)112); // p
            loopWriter.Write((byte)32); // space

            // Write the comment string
            loopWriter.Write(Encoding.ASCII.GetBytes(comment));

            loopWriter.Write((byte)32); // space
            loopWriter.Write((byte)0);
            loopWriter.Write(definitionHash.v1);
            loopWriter.Write(definitionHash.v2);
            loopWriter.Write(definitionHash.v3);
            loopWriter.Write(definitionHash.v4);
            // The length prefix tells a reader how many state bytes follow.
            loopWriter.Write(saveState.Length);
            
            // Write actual save state
            loopWriter.Write(saveState);

        }

    }
}
