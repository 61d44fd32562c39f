/*
 * Wraps Steam startup and shutdown and caches the player's name and the game language. Language is
 * set to EnUs before Steam starts, so it stays EnUs when Steam is unavailable, and both name
 * properties are then left unset. PlayerName is the filtered form of the persona name.
 */
using Steamworks;
using NetworkXNA;
using Common;

namespace IXNOLIX.Engine
{
	public static class SteamIntegration
	{
		public static bool Available { get; private set; }
		public static string PlayerName { get; private set; }
		public static string UnfilteredPlayerName { get; private set; }
		public static Common.Language Language { get; private set; }

		public static void Init()
		{
			Language = Common.Language.EnUs;

			Available = SteamAPI.Init();
			
			if(!Available)
				return;

			UnfilteredPlayerName = SteamFriends.GetPersonaName();
			PlayerName = FilterName.Filter(UnfilteredPlayerName);

			var steamLanguage = SteamApps.GetCurrentGameLanguage();
			Language = LanguageExtensions.ToGameLanguage(steamLanguage);
		}

		public static void Shutdown()
		{
			SteamAPI.Shutdown();
		}
	}
}
