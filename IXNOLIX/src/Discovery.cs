using System;
using System.Collections.Generic;
using Common;
using IXNOLIX.Engine;
using Galaxy.Api;
using Microsoft.Xna.Framework;
using Pixel3D;
using Steamworks;

namespace IXNOLIX
{
	[System.Diagnostics.DebuggerDisplay("ulong={id}")]
	internal struct SteamGalaxyLobbyInfo
	{
		public readonly ulong id;
		public readonly string name;
        public readonly DiscoveryData discoveryData;
		public readonly bool wrongVersion;
        public readonly string friendNames;
        public readonly bool steam;

		/// <summary>
		/// The "data" lobby entry must be valid base64, or Convert.FromBase64String throws and the
		/// lobby cannot be listed.
		/// </summary>
		public SteamGalaxyLobbyInfo( CSteamID id, bool wrongVersion, string friendNames)
		{
			// Only the raw 64-bit id is kept; the steam flag records which store's matchmaking it
			// belongs to.
			this.id = id.m_SteamID;
			this.name = SteamMatchmaking.GetLobbyData(id, "name");
			this.discoveryData = new DiscoveryData(Convert.FromBase64String(SteamMatchmaking.GetLobbyData(id, "data")));
			this.wrongVersion = wrongVersion;
            this.friendNames = friendNames;
			this.steam = true;
		}
        public SteamGalaxyLobbyInfo(GalaxyID id, bool wrongVersion, string friendNames)
		{
			this.id = id.ToUint64();
            this.name = GalaxyInstance.Matchmaking().GetLobbyData(id, "name");
            this.discoveryData = new DiscoveryData(Convert.FromBase64String(GalaxyInstance.Matchmaking().GetLobbyData(id, "data")));
			this.wrongVersion = wrongVersion;
            this.friendNames = friendNames;
            this.steam = false;
		}
	}

	/// <summary>
	/// Sorts strings according to how they would be displayed in the Windows (R) file list.
	/// </summary>
	public sealed class NaturalStringComparer : IComparer<string>
	{
		/// <summary>
	    /// The StrCmpLogicalW function compares two Unicode strings. Digits in the strings are considered as numerical content rather than text. This test is not case-sensitive. 
	    /// Return &lt; 0	psz1 is less than psz2.
		/// Return == 0	psz1 is equal to psz2.
		/// Return &gt; 0	psz1 is greater than psz2.
		/// </summary>
		[System.Security.SuppressUnmanagedCodeSecurity]
		[System.Runtime.InteropServices.DllImport("shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		static extern int StrCmpLogicalW( string psz1, string psz2 );

		/// <summary>
		/// As string.CompareTo.
		/// </summary>
		public int Compare( string a, string b )
		{
			// Needs shlwapi.dll at run time, so this comparer works only on Windows.
			return StrCmpLogicalW( a, b );
		}
	}

	/// <summary>
	/// Steam/Galaxy extensions, for internal use.
	/// </summary>
	internal static class NetworkGameTypeExtensions
	{
		public static ELobbyType AsSteamLobbyType( this NetworkGameType networkGameType )
		{
			// NetworkGameType values sit 3 above the store lobby types, so a value of 3 maps to
			// lobby type 0. Reordering either enum breaks this mapping.
			return (ELobbyType)((int)networkGameType - 3);
		}

		/// <summary>
		/// Uses the same offset of 3 as the Steam mapping.
		/// </summary>
		public static Galaxy.Api.LobbyType AsGalaxyLobbyType( this NetworkGameType networkGameType )
		{
			return (Galaxy.Api.LobbyType)((int)networkGameType - 3);
		}
	}
}
