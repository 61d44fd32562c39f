/*
 * Arena selection runs as a menu level: SetArenaState builds a fresh DrawableGameMenu hosting an
 * ArenaSelectMenu and starts looping title music, after which MenuLevel's BeforeUpdate and
 * DrawTvMenu drive that menu.
 */
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours
{
    public class ArenaSelectLevel : MenuLevel
    {
        public void SetArenaState(IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ArenaState arenaState, Engine.Levels.Level selectedLevel, bool isMidMatch)
        {
            this.arenaState = arenaState;

            // Each call replaces any earlier gameMenu.
            gameMenu = new DrawableGameMenu();
            var arenaSelectMenu = new ArenaSelectMenu(definitions, gameMenu, arenaState, selectedLevel, isMidMatch);
            gameMenu.host = arenaSelectMenu;
            arenaSelectMenu.Update(context, context.Definitions);

            audioPlayer.PlayMenuMusic(CueName.TitlesMusic, loop: true, synchronise: false);
        }
    }
}
