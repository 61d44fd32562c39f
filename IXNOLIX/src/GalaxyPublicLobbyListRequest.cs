/*
 * Finds public Galaxy lobbies whose netver and defhash data equal the strings given at
 * construction, in two asynchronous stages. Start sets the filters and requests the lobby list.
 * The list callback then requests data for each returned lobby, and each data callback turns a
 * pending lobby into a result. Working stays true from Start until the list has arrived and every
 * requested lobby's data has come back; Results then holds the finished set. Dispose unregisters
 * both listeners.
 */
using Common;
using IXNOLIX.Engine;
using Galaxy.Api;
using Pixel3D;
using System.Collections.Generic;

namespace IXNOLIX
{
	internal sealed class GalaxyPublicLobbyListRequest : ISteamGalaxyLobbyRequest
	{
		GalaxyLobbyListCallback listCallback;  // Keep these in fields to prevent the garbage collector from eating them.
		GalaxyLobbyDataCallback dataCallback;

		/// <summary>
		/// Lobbies whose data was requested but not yet received; Working stays true while any
		/// remain.
		/// </summary>
		readonly HashSet<GalaxyID> pendingItems = new HashSet<GalaxyID>();
		readonly List<SteamGalaxyLobbyInfo> results = new List<SteamGalaxyLobbyInfo>();

		string definitionHash;
		string networkVersion;

		bool waitingForList;

		public GalaxyPublicLobbyListRequest( string lobbyVersionString, string definitionHashString )
		{
			this.listCallback = new GalaxyLobbyListCallback( ProcessResult );
			GalaxyInstance.ListenerRegistrar().Register( ListenerType.LOBBY_LIST, listCallback );

			this.dataCallback = new GalaxyLobbyDataCallback( ReceiveData );
			GalaxyInstance.ListenerRegistrar().Register( ListenerType.LOBBY_DATA, dataCallback );

			this.definitionHash = definitionHashString;
			this.networkVersion = lobbyVersionString;
		}

		public void Dispose()
		{
			GalaxyInstance.ListenerRegistrar().Unregister( ListenerType.LOBBY_LIST, this.listCallback );
			listCallback.Dispose();
			this.listCallback = null;

			GalaxyInstance.ListenerRegistrar().Unregister( ListenerType.LOBBY_DATA, this.dataCallback );
			dataCallback.Dispose();
			this.dataCallback = null;
		}

		public void Start()
		{
            if (!GalaxyIntegration.Online)
                return;

			// A Start during an outstanding list request is ignored, so the filters are not added
			// twice and the results are not cleared mid-request.
			if ( waitingForList )
				return;

			GalaxyInstance.Matchmaking().AddRequestLobbyListStringFilter( "netver", networkVersion, LobbyComparisonType.LOBBY_COMPARISON_TYPE_EQUAL );
			GalaxyInstance.Matchmaking().AddRequestLobbyListStringFilter( "defhash", definitionHash, LobbyComparisonType.LOBBY_COMPARISON_TYPE_EQUAL );

			waitingForList = true;
			// Clearing here means Results reflects only the latest search.
			pendingItems.Clear();
			results.Clear();
			GalaxyInstance.Matchmaking().RequestLobbyList(false);
		}

		public bool Working
		{
			get { return waitingForList || pendingItems.Count > 0; }
		}

		void ProcessResult( uint lobbyCount, bool ioFailure )
		{
			waitingForList = false;

			// For a lobbyCount of 3, indexes 0 to 2 are fetched and queued, and Working stays true
			// until all three data callbacks arrive.
			for ( int i = 0; i < (int)lobbyCount; i++ )
			{
				GalaxyID lobbyID = GalaxyInstance.Matchmaking().GetLobbyByIndex( (uint)i );
				pendingItems.Add( lobbyID );
				GalaxyInstance.Matchmaking().RequestLobbyData( lobbyID );
			}
		}

		void ReceiveData( GalaxyID lobbyID, GalaxyID memberID )
		{
			// Remove fails for a lobby that is not pending, such as another lobby's update or a
			// repeat callback, so each requested lobby adds at most one result.
			if ( pendingItems.Remove( lobbyID ) )
			{
				string friendNames = null;

				// No version check is made here; the list filters already required equal netver
				// and defhash.
				results.Add( new SteamGalaxyLobbyInfo( lobbyID, wrongVersion: false, friendNames: friendNames ) );
			}
		}

		public ReadOnlyList<SteamGalaxyLobbyInfo> Results
		{
			get { return new ReadOnlyList<SteamGalaxyLobbyInfo>( results ); }
		}

		#region

		class GalaxyLobbyListCallback : ILobbyListListener
		{
			public delegate void CallbackType(uint lobbyCount, bool ioFailure );
			CallbackType callback;

			public GalaxyLobbyListCallback( CallbackType callback )
			{
				this.callback = callback;
			}

			public override void OnLobbyList(uint lobbyCount, bool ioFailure )
			{
				callback.Invoke( lobbyCount, ioFailure );
			}
		}

		class GalaxyLobbyDataCallback : ILobbyDataListener
		{
			public delegate void CallbackType(GalaxyID lobbyID, GalaxyID memberID);
			CallbackType callback;

			public GalaxyLobbyDataCallback( CallbackType callback )
			{
				this.callback = callback;
			}

			public override void OnLobbyDataUpdated(GalaxyID lobbyID, GalaxyID memberID)
			{
				callback.Invoke( lobbyID, memberID );
			}
		}

		#endregion
	}
}
