// Stand-in for the GOG Galaxy SDK (Galaxy.Api): ids, enums and the listener classes that the game derives from.
using System;

namespace Galaxy.Api
{
	public class GalaxyID
	{
		readonly ulong value;

		public GalaxyID(ulong value)
		{
			this.value = value;
		}

		public ulong ToUint64() => value;

		public override bool Equals(object obj) => obj is GalaxyID other && other.value == value;

		public override int GetHashCode() => value.GetHashCode();
	}

	public enum ListenerType
	{
		AUTH,
		LOBBY_LIST,
		LOBBY_DATA,
		USER_STATS_AND_ACHIEVEMENTS_RETRIEVE,
	}

	public enum LobbyType
	{
		LOBBY_TYPE_PRIVATE = 0,
		LOBBY_TYPE_FRIENDS_ONLY = 1,
		LOBBY_TYPE_PUBLIC = 2,
		LOBBY_TYPE_INVISIBLE_TO_FRIENDS = 3,
	}

	public enum LobbyComparisonType
	{
		LOBBY_COMPARISON_TYPE_EQUAL,
	}

	public abstract class IGalaxyListener : IDisposable
	{
		/// <summary>
		/// Disposing does nothing in this stub, unlike the SDK's listeners, which release their
		/// native counterpart when disposed.
		/// </summary>
		public virtual void Dispose() { }
	}

	public abstract class IAuthListener : IGalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED,
			FAILURE_REASON_GALAXY_SERVICE_NOT_AVAILABLE,
		}

		public abstract void OnAuthSuccess();
		public abstract void OnAuthFailure(FailureReason failureReason);
		public abstract void OnAuthLost();
	}

	public abstract class ILobbyListListener : IGalaxyListener
	{
		public abstract void OnLobbyList(uint lobbyCount, bool ioFailure);
	}

	public abstract class ILobbyDataListener : IGalaxyListener
	{
		public abstract void OnLobbyDataUpdated(GalaxyID lobbyID, GalaxyID memberID);
	}

	public abstract class IUserStatsAndAchievementsRetrieveListener : IGalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED,
		}

		public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
		public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
	}
}
