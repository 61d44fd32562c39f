using Common;
using IXNOLIX.Engine;

namespace IXNOLIX.Configuration
{
    /// <summary>
    /// One game that the connection dialog can join.
    /// </summary>
    public class ServerEntry
    {
        public ServerEntry(Definitions definitions, Language language)
        {
        }
    }
}
