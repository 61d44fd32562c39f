/*
 * Menu level that hosts the character select screen and lets players drop in and out. When the
 * previous level names a next level, BeginLevel builds a four-slot select menu and stores the next
 * level and spawn on it. Every current player is put in the Selecting state, and later joins
 * repeat that with the remembered initiating player index.
 */
using Common;
using fwd.rollback;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours
{
    public class CharacterSelectLevel : MenuLevel
    {
        private CharacterSelectMenu playerSelectMenu;
        /// <summary>
        /// Kept so that a player joining later fills slots as if the screen had been started by the
        /// same player.
        /// </summary>
        private int lastInitiatingPlayer;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            updateContext.PlayMenuMusic(CueName.CharacterSelectMusic, true, false);
            string nextLevel = previousLevel.properties.GetString(Symbols.CharacterSelectNextLevel);
            if (!string.IsNullOrWhiteSpace(nextLevel))
            {
                // Four slots, no arena state, no initiating player (-1) and no fixed slot for a
                // player index. The second call builds a fresh select menu and game menu,
                // replacing the ones from the first.
                this.SetCharacterState(updateContext, default(GameType), null, (byte)4, -1, null);
                this.playerSelectMenu.Reset();
                this.SetCharacterState(updateContext, default(GameType), null, (byte)4, -1, null);
                // A missing spawn name falls back to the default spawn.
                string nextLevelSpawn = previousLevel.properties.GetString(Symbols.CharacterSelectNextLevelSpawn) ?? Symbols.DefaultSpawn;
                this.playerSelectMenu.nextLevel = nextLevel;
                this.playerSelectMenu.nextLevelSpawn = nextLevelSpawn;
            }
        }

        public override bool SupportsDropIns => true;

        public override void PlayerDidLeave(UpdateContext updateContext, int playerIndex)
        {
            base.PlayerDidLeave(updateContext, playerIndex);

            if (this.playerSelectMenu != null)
            {
                // The player index is mapped to a slot first, and that slot is emptied with a
                // default selection.
                int slot = this.playerSelectMenu.ResolveSlotIndex(playerIndex);
                this.playerSelectMenu.selectedCharacters[slot] = new SelectedCharacter();
            }
        }

        public override void PlayerDidJoin(UpdateContext updateContext, int playerIndex)
        {
            this.SetCharacterSlots(updateContext, this.lastInitiatingPlayer);
        }

        public void SetCharacterState(UpdateContext updateContext, GameType type, ArenaState arenaState, byte slots, int initiatedByPlayerIndex, byte? playerIndexForSlot)
        {
            updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
            // The game menu and the select menu reference each other: the select menu is built
            // with the game menu, which then takes it as host.
            this.gameMenu = new DrawableGameMenu
            {
                drawAllCarets = true
            };
            this.playerSelectMenu = new CharacterSelectMenu(updateContext, updateContext.GameState, slots, playerIndexForSlot, type, this.gameMenu, true, null, null);
            this.gameMenu.host = this.playerSelectMenu;
            this.SetCharacterSlots(updateContext, initiatedByPlayerIndex);
        }

        public void SetCpuCharacter(UpdateContext updateContext, CharacterSelectMenu.SlotState slotState, Character cpuPlayer, int initiatedByPlayerIndex)
        {
            if (this.playerSelectMenu != null)
                this.playerSelectMenu.SetCpuCharacter(updateContext, slotState, cpuPlayer, initiatedByPlayerIndex);
        }

        void SetCharacterSlots(UpdateContext updateContext, int initiatedByPlayerIndex)
        {
            this.lastInitiatingPlayer = initiatedByPlayerIndex;

            var players = updateContext.GameState.GetAllPlayers(true);
            foreach (Character c in players)
            {
                IController controller = c.controller;
                // The cast requires every returned player to be driven by a PlayerController; any
                // other controller throws InvalidCastException.
                PlayerController playerController = (PlayerController)controller;
                const CharacterSelectMenu.SlotState slotState = CharacterSelectMenu.SlotState.Selecting;
                this.playerSelectMenu.SetCharacter(playerController.playerIndex, updateContext, slotState);
            }
        }
    }
}
