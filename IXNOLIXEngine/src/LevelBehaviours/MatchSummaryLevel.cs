/*
 * Menu level for a finished arena match. SetArenaState stores the arena state, builds a fresh game
 * menu with a match summary that is updated once before it becomes the host, and starts the titles
 * music.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;

using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Gangs;

namespace IXNOLIX.Engine.LevelBehaviours
{
	public class MatchSummaryLevel : MenuLevel
	{
		public void SetArenaState(IReadOnlyContext updateContext, IAudioPlayer audioPlayer, ArenaState arenaState)
		{
			this.arenaState = arenaState;

			this.gameMenu = new DrawableGameMenu();

			MatchSummaryMenu m = new MatchSummaryMenu(this.gameMenu, updateContext);
			m.Update(updateContext, updateContext.Definitions);
			this.gameMenu.host = m;

			audioPlayer.PlayMenuMusic(CueName.TitlesMusic, true, false);
		}
	}
}
