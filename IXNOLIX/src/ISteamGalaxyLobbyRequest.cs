using System;
using Common;

namespace IXNOLIX
{
    /// <summary>
    /// A search for store lobbies: Start asks, Working stays true until every answer is in, and
    /// Results holds what was found.
    /// </summary>
    internal interface ISteamGalaxyLobbyRequest : IDisposable
    {
        void Start();
        bool Working { get; }
        ReadOnlyList<SteamGalaxyLobbyInfo> Results { get; }
    }
}
