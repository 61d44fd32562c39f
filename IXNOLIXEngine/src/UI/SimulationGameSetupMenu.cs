/*
 * Drives the setup menu for simulation games by switching the game to the character-select or
 * arena-select UI level and handing the new level's behaviour the menu's shared ArenaState and
 * game type. CPU choices are kept in the cpuPlayers array and copied into the current level's
 * arena state when it has one. FilterNonStoryCharacters swaps each of the first four players whose
 * character is not a hero for a random available one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Unlocks;

namespace IXNOLIX.Engine.UI
{
    public class SimulationGameSetupMenu : GameSetupMenu
    {
        public SimulationGameSetupMenu(UpdateContext updateContext, GameMenu parentMenu)
            : base(updateContext, parentMenu)
        {

        }

        /// <summary>
        /// The dialogue manager comes from the game state, not from the menu itself.
        /// </summary>
        public override IXNOLIX.Engine.DialogueManager GetDialogueManager(IReadOnlyContext context)
        {
            return context.GameState.dialogue;
        }

        public override void SelectCharacters(IReadOnlyContext context, int initiatedByPlayerIndex)
        {
            // A direct cast, so a context that is not an UpdateContext throws here.
            // FilterNonStoryCharacters uses "as" instead and simply does nothing.
            UpdateContext updateContext = (UpdateContext)context;
            var level = updateContext.Definitions.levels["uilevels\\character-select"];
            // The cast on the next statement reads currentLevelBehaviour after this call, so the
            // loaded level must supply a CharacterSelectLevel behaviour or an InvalidCastException
            // is thrown.
            updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
            ((CharacterSelectLevel)updateContext.GameState.currentLevelBehaviour).
                SetCharacterState(updateContext, gameType, ArenaState, 4, initiatedByPlayerIndex, null);
        }

        public override void SelectCpuCharacter(IReadOnlyContext context, int initiatedByPlayerIndex, int capsuleIndex, Character cpuPlayer)
        {
            // The capsule index is mapped to a player index through ArenaState.playerIndices, and
            // an index outside that array throws.
            var playerIndex = ArenaState.playerIndices[capsuleIndex];
            var updateContext = ((UpdateContext)context);
            var level = updateContext.Definitions.levels["uilevels\\character-select"];
            // This follows the same load-then-cast order as SelectCharacters, then also sets the
            // CPU character in the Selecting slot state.
            updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
            ((CharacterSelectLevel)updateContext.GameState.currentLevelBehaviour).
                SetCharacterState(updateContext, gameType, ArenaState, 1, initiatedByPlayerIndex, playerIndex);
            ((CharacterSelectLevel)updateContext.GameState.currentLevelBehaviour).SetCpuCharacter(updateContext, CharacterSelectMenu.SlotState.Selecting, cpuPlayer, initiatedByPlayerIndex);
        }

        public override void SelectArena(IReadOnlyContext context, int initiatedByPlayerIndex)
        {
            UpdateContext updateContext = (UpdateContext)context;
            var level = updateContext.Definitions.levels["uilevels\\arena-select"];
            // The arena-select behaviour gets the definitions, the shared ArenaState and the last
            // arena level played.
            updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
            ((ArenaSelectLevel)updateContext.GameState.currentLevelBehaviour).
                SetArenaState(updateContext, updateContext.Definitions, updateContext, ArenaState, updateContext.GameState.lastArenaLevel, false);
        }

        public override void SetCpuPlayer(IReadOnlyContext context, byte i, CharacterType characterType, AnimationSet animationSet)
        {
            // The stored CPU character comes from PickUnlockedCpuPlayer, while the arena-state
            // copy below uses characterType and animationSet as passed.
            this.cpuPlayers[i] = Levels.LevelBehaviour.PickUnlockedCpuPlayer(context, animationSet, language);
            // When the current level has no arena state, only the menu's own array is updated.
            if (context.GameState.currentLevelBehaviour.arenaState != null)
            {
                context.GameState.currentLevelBehaviour.arenaState.arenaPlayers[i].characterType = characterType;
                context.GameState.currentLevelBehaviour.arenaState.arenaPlayers[i].animationSet = animationSet;
            }
            this.canSelectCpuPlayer = false;
            this.selectingTeam = false;
            // Because i is a byte, values above 127 wrap to negative here, for example 200 becomes
            // -56.
            this.capsuleIndex = (sbyte)i;
            // The item index and caret index are set to the same entry so the highlight and the
            // selection match.
            this.parentMenu.itemIndex = 9;
            this.parentMenu.caretIndex = 9;
        }

        /// <summary>
        /// This returns the menu's own array, not a copy.
        /// </summary>
        public Character[] GetCpuPlayers()
        {
            return cpuPlayers;
        }

        public void SetCpuPlayers(IReadOnlyContext context, Character[] cpuPlayers)
        {
            // The caller's array is kept by reference, so later changes made through either
            // reference are shared.
            this.cpuPlayers = cpuPlayers;
        }

        // This replaces non-hero characters with a random available character
        public override void FilterNonStoryCharacters(IReadOnlyContext context)
        {
            UpdateContext updateContext = context as UpdateContext;

            if (updateContext != null)
            {
                EnumerablePlayers players = updateContext.GetAllPlayers(true);

                // Only the first four player slots are checked, and empty slots are skipped.
                for (int i = 0; i < 4; i++)
                {
                    Character character = players[i];
                    if (character != null)
                    { 
                        // A direct cast, so any player whose controller is not a PlayerController
                        // throws.
                        PlayerController controller = (PlayerController)character.controller;
                        CharacterType currentCharacter = character.Type;
                        if (!currentCharacter.IsHero())
                        {
                            UnlockCollection collection = controller.unlockCollection;
                            // The mask depends on story state: whether the story is in act 0,
                            // whether it was won and reset, and the collection's exclusive flag.
                            ulong mask = UnlockCollection.GetMaskFor(false, updateContext.GameState.storyProgress.Act == 0, updateContext.GameState.storyProgress.wonAndResetStory, collection.HasExclusiveKunioAndRiki);
                            CharacterType newCharacter = collection.GetRandomAvailable(updateContext.random, mask);
                            // None means nothing is available under the mask, so the player keeps
                            // their current character.
                            if (newCharacter != CharacterType.None)
                            {
                                // The replacement always uses skin index 0.
                                updateContext.GameState.ChangePlayer(updateContext, i, updateContext.Definitions.GetAnimationSet(newCharacter, new UnsanitizedSkinIndex(0)));
                            }
                        }
                    }
                }
            }
        }
    }
}
