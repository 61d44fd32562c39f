using Common;
using IXNOLIX.Engine;

namespace IXNOLIX.Configuration
{
    /// <summary>
    /// This is a special server entry that specifies a server entry that was discovered through Steam matchmaking
    /// or Galaxy matchmaking. The lobby information specifies the lobby that this server entry represents to the connection
    /// dialog code.
    /// </summary>
    public class SteamGalaxyServerEntry : ServerEntry
    {
        /// <summary>
        /// The constructor leaves this null, so the code that creates the entry must assign it
        /// before the connection dialog reads it.
        /// </summary>
        internal SteamGalaxyLobbyInfo lobbyInfo;
        public SteamGalaxyServerEntry(Definitions definitions, Language language):base(definitions, language)
        {
            
        }
        
    }
}
