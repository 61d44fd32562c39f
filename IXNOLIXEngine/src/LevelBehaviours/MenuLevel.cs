using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours
{
    /// <summary>
    /// Base for full-screen menu screens. Each update runs the menu first, then feeds every
    /// player's input to it, then records drop-in presses.
    /// </summary>
    public abstract class MenuLevel : LevelBehaviour, IAmFullScreen, IDoNotAutoSpawnEnemies, IAmUniversalContent, IAmActZeroContent, IAmActOneContent, IAmActTwoContent, IAmActThreeContent
    {
        /// <summary>
        /// This class never sets it. Until a subclass does, update, input and draw all skip the
        /// menu.
        /// </summary>
        public DrawableGameMenu gameMenu;

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.Unknown;
            }
        }

        public override bool NoPlayers
        {
            get
            {
                return true;
            }
        }

        public virtual bool SupportsDropIns
        {
            get { return false; }
        }

        // We have to put the drop in button states somewhere, because
        // we need to double buffer these if we're going to make
        // HandleSessionChange multi-threadable. Store them somewhere
        // thread-safe, we store them on level behaviour objects:
        public byte[] dropInStates = new byte[4];

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            if (gameMenu != null)
            {
                gameMenu.Update(updateContext, updateContext.Definitions);
            }

            ExitToTitleTick(updateContext);

            // Setup for drop in:
            PlayerInput[] inputs = updateContext.AllPlayerInputs;
            // Each entry is rewritten every update from edge presses, so a join request lasts one
            // tick unless pressed again.
            for (int i = 0; i < inputs.Length; i++)
            {
                dropInStates[i] = (byte)GetDropInState(inputs[i]);
            }
        }

        private static int GetDropInState(PlayerInput input)
        {
            // Oh hey, wanna play?
            // Press A or Z to join as player 1 (don't need to join as player 0)
            // Press B or X to join on the last player number that you played as (fallback to 1P)
            if (input.WentDown(PlayerButton.Grab) || input.WentDown(PlayerButton.Kick))
            {
                // 1P
                return (byte)RefreshPlayerDropInState.JoinAs1P;
            }

            // Checked after Grab/Kick, so pressing buttons from both pairs in the same tick joins
            // as 1P.
            if (input.WentDown(PlayerButton.Jump) || input.WentDown(PlayerButton.Punch))
            {
                // Remembered
                return (byte)RefreshPlayerDropInState.JoinAsRememberedPlayer;
            }

            return (byte)RefreshPlayerDropInState.NoJoin;
        }

        public override bool IsTvMenu
        {
            get { return true; }
        }

        public override void DrawTvMenu(CustomDrawContext drawContext)
        {
            if (gameMenu != null)
            {
                gameMenu.Draw(drawContext, true, true, true);
            }
        }

        private void ExitToTitleTick(UpdateContext updateContext)
        {
            var players = updateContext.GameState.GetAllPlayers(true);
            foreach (var player in players)
            {
                // Throws if the controller is not a PlayerController. Its playerIndex picks the
                // input slot and tells the menu who pressed.
                PlayerController playerController = (PlayerController)player.controller;
                PlayerInput playerInput = updateContext.AllPlayerInputs[playerController.playerIndex];

                if (gameMenu != null)
                {
                    gameMenu.InputForOne(updateContext, updateContext.Definitions, updateContext, updateContext, playerInput, playerController.playerIndex);
                }
            }
        }

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);

            // Moving between menu screens keeps the current music playing.
            if (!(nextLevelBehaviour is MenuLevel))
            {
                updateContext.PlayMenuMusic(null, loop: true, synchronise: false);
            }
        }
    }
}
