// Stand-in for the GOG Galaxy SDK (Galaxy.Api), answering as a machine with no Galaxy client: Init works, but signing
// in fails, as there is no client to sign in through (the auth listeners hear it at the next ProcessData), and the
// services are refused as before a sign-in. Other listeners can be registered, but no other event ever arrives.
using System;
using System.Collections.Generic;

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
		static readonly NoClientUser user = new NoClientUser();

		public static void Init(string clientID, string clientSecret) { }

		public static void Shutdown() { }

		public static void ProcessData()
		{
			if (user.signInFailed)
			{
				user.signInFailed = false;
				foreach (IAuthListener listener in listenerRegistrar.ListenersOf(ListenerType.AUTH))
					listener.OnAuthFailure(IAuthListener.FailureReason.FAILURE_REASON_GALAXY_SERVICE_NOT_AVAILABLE);
			}
		}

		public static IListenerRegistrar ListenerRegistrar() => listenerRegistrar;

		public static IUser User() => user;
		public static IFriends Friends() => throw NotInitialized();
		public static IStats Stats() => throw NotInitialized();
		public static IMatchmaking Matchmaking() => throw NotInitialized();

		static InvalidOperationException NotInitialized() => new InvalidOperationException("Not signed in to Galaxy.");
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
		readonly List<KeyValuePair<ListenerType, IGalaxyListener>> listeners = new List<KeyValuePair<ListenerType, IGalaxyListener>>();

		public void Register(ListenerType listenerType, IGalaxyListener listener) => listeners.Add(new KeyValuePair<ListenerType, IGalaxyListener>(listenerType, listener));

		public void Unregister(ListenerType listenerType, IGalaxyListener listener) => listeners.Remove(new KeyValuePair<ListenerType, IGalaxyListener>(listenerType, listener));

		internal List<IGalaxyListener> ListenersOf(ListenerType listenerType) => listeners.FindAll(l => l.Key == listenerType).ConvertAll(l => l.Value);
	}

	/// <summary>
	/// Never signed in: a sign-in request fails.
	/// </summary>
	class NoClientUser : IUser
	{
		internal bool signInFailed;

		public bool SignedIn() => false;
		public bool IsLoggedOn() => false;
		public void SignIn() => signInFailed = true;
	}
}
