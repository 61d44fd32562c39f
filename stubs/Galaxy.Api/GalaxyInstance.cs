// Stand-in for the GOG Galaxy SDK (Galaxy.Api), answering as a machine with no Galaxy client: Init fails, and the
// services are refused as before a successful Init. Listeners can be registered, but no event ever arrives.
using System;

namespace Galaxy.Api
{
	public static class GalaxyInstance
	{
		/// <summary>
		/// Found by name through reflection by the game, which runs its class constructor before Init.
		/// </summary>
		class CustomExceptionHelper
		{
		}

		static readonly IListenerRegistrar listenerRegistrar = new IListenerRegistrar();

		public static void Init(string clientID, string clientSecret) => throw new InvalidOperationException("No Galaxy client is running.");

		public static void Shutdown() { }

		public static void ProcessData() { }

		public static IListenerRegistrar ListenerRegistrar() => listenerRegistrar;

		public static IUser User() => throw NotInitialized();
		public static IFriends Friends() => throw NotInitialized();
		public static IStats Stats() => throw NotInitialized();
		public static IMatchmaking Matchmaking() => throw NotInitialized();

		static InvalidOperationException NotInitialized() => new InvalidOperationException("Galaxy is not initialized.");
	}

	public interface IUser
	{
		bool SignedIn();
		bool IsLoggedOn();
		void SignIn();
	}

	public interface IFriends
	{
		string GetPersonaName();
	}

	public interface IStats
	{
		void RequestUserStatsAndAchievements();
		void StoreStatsAndAchievements();
		void GetAchievement(string name, ref bool unlocked, ref uint unlockTime);
		void SetAchievement(string name);
		int GetStatInt(string name);
		float GetStatFloat(string name);
		void SetStatInt(string name, int value);
		void SetStatFloat(string name, float value);
	}

	public interface IMatchmaking
	{
		void AddRequestLobbyListStringFilter(string keyToMatch, string valueToMatch, LobbyComparisonType comparisonType);
		void RequestLobbyList(bool allowFullLobbies);
		GalaxyID GetLobbyByIndex(uint index);
		void RequestLobbyData(GalaxyID lobbyID);
		string GetLobbyData(GalaxyID lobbyID, string key);
	}

	public class IListenerRegistrar
	{
		public void Register(ListenerType listenerType, IGalaxyListener listener) { }

		public void Unregister(ListenerType listenerType, IGalaxyListener listener) { }
	}
}
