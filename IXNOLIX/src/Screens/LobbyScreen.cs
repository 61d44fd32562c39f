using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Configuration;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Screens
{
	/// <summary>
	/// Searches the store for public games of this network version and these definitions; once the
	/// search is done, servers holds an entry for each lobby found.
	/// </summary>
	public class LobbyScreen : GameScreen
	{
		/// <summary>
		/// Lobbies of another network version are not listed.
		/// </summary>
		const string networkVersion = "72";

		ISteamGalaxyLobbyRequest lobbyRequest;
		public readonly List<SteamGalaxyServerEntry> servers = new List<SteamGalaxyServerEntry>();

		public override void LoadContent()
		{
			lobbyRequest = new GalaxyPublicLobbyListRequest(networkVersion, ScreenManager.game.DefinitionHash.ToString());
			lobbyRequest.Start();
		}

		public override void UnloadContent()
		{
			lobbyRequest.Dispose();
		}

		public override void Update(GameMenu gameMenu, GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameMenu, gameTime, otherScreenHasFocus, coveredByOtherScreen);
			if (lobbyRequest.Working || servers.Count == lobbyRequest.Results.Count)
				return;
			servers.Clear();
			foreach (SteamGalaxyLobbyInfo lobby in lobbyRequest.Results)
				servers.Add(new SteamGalaxyServerEntry(ScreenManager.game.definitions, ScreenManager.drawContext.localSettings.language) { lobbyInfo = lobby });
		}
	}
}
