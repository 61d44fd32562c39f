// Stand-in for Steamworks.NET, answering as a machine with no Steam client: Init fails, and every other call is
// refused as the real library refuses it before a successful Init.
using System;

namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init() => false;

		public static void Shutdown() { }

		internal static InvalidOperationException NotInitialized() => new InvalidOperationException("Steamworks is not initialized.");
	}

	public static class SteamApps
	{
		public static string GetCurrentGameLanguage() => throw SteamAPI.NotInitialized();
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() => throw SteamAPI.NotInitialized();
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() => throw SteamAPI.NotInitialized();
	}

	public static class SteamMatchmaking
	{
		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) => throw SteamAPI.NotInitialized();
	}

	public static class SteamUserStats
	{
		public static bool RequestCurrentStats() => throw SteamAPI.NotInitialized();
		public static bool StoreStats() => throw SteamAPI.NotInitialized();
		public static bool GetAchievement(string pchName, out bool pbAchieved) => throw SteamAPI.NotInitialized();
		public static bool SetAchievement(string pchName) => throw SteamAPI.NotInitialized();
		public static bool GetStat(string pchName, out int pData) => throw SteamAPI.NotInitialized();
		public static bool GetStat(string pchName, out float pData) => throw SteamAPI.NotInitialized();
		public static bool SetStat(string pchName, int nData) => throw SteamAPI.NotInitialized();
		public static bool SetStat(string pchName, float fData) => throw SteamAPI.NotInitialized();
	}
}
