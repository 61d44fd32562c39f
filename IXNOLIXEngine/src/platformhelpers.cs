/*
 * Returns the player name from SteamIntegration when available, else from GalaxyIntegration when
 * ready, else null. PlayerNameOrEmpty maps that null to an empty string.
 */
namespace IXNOLIX.Engine {
    public static class PlatformHelpers {
        public static string PlayerName {
            get {
                if (SteamIntegration.Available)
                    return SteamIntegration.PlayerName;
                if (GalaxyIntegration.Ready)
                    return GalaxyIntegration.PlayerName;
                return null;
            }
        }

        public static string PlayerNameOrEmpty {
            get {
                return PlayerName ?? string.Empty;
            }
        }
    }
}
