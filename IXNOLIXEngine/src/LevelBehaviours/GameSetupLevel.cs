namespace IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Audio;

public class GameSetupLevel : MenuLevel {
    SimulationGameSetupMenu host;
    public bool ignoreExitModalForOneTick;

    public override bool SupportsDropIns => true;

    /// <summary>
    /// While a player owns the warning modal (index above -1), only the modal updates and the menu
    /// below gets no input.
    /// </summary>
    public override void BeforeUpdate(UpdateContext updateContext) {
        if (this.host.warningModal != null && this.host.warningModal.playerIndex > -1) {
            this.host.warningModal.Update(updateContext, updateContext.Definitions);
        }
        else {
            base.BeforeUpdate(updateContext);
        }
        // Cleared after every update, so a value set elsewhere lasts at most one tick.
        ignoreExitModalForOneTick = false;
    }
    public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
        base.BeginLevel(updateContext, previousLevel, targetSpawn);
        this.gameMenu = new DrawableGameMenu();
        // The menu and host refer to each other, so host is built right after gameMenu and linked
        // back to it.
        host = new SimulationGameSetupMenu(updateContext, this.gameMenu);
        gameMenu.host = this.host;

        updateContext.PlayMenuMusic(CueName.TitlesMusic, true, false);
    }

    /// <summary>
    /// A player dropping in is handed to the menu, which gives them a slot and a team of their own
    /// and, now that two can fight, an arena in place of the training level.
    /// </summary>
    public override void PlayerDidJoin(UpdateContext updateContext, int playerIndex) {
        host.EnsureLevelIsCorrect(updateContext, true);
    }

    public void SetCpuPlayer(IReadOnlyContext context, byte i, CharacterType characterType, Pixel3D.Animations.AnimationSet animationSet) {
        host.SetCpuPlayer(context, i, characterType, animationSet);
    }
    public void RetainCpuPlayers(UpdateContext updateContext) {
        host.RetainCpuPlayers(updateContext);
    }

}
