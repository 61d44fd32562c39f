/*
 * Gives local, non-simulated code a view of the current game state, local settings, achievements,
 * network status and the four players' inputs. FillLocalUpdateContext must run before any member
 * that reads the game state, because Reset sets it to null and the helpers dereference it
 * directly. In a network game GameState and LocalSetAsCurrentLevel throw, while
 * GameStateIKnowWhatIAmDoing returns the stored state without that check.
 */
using System;
using Common;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using fwd.rollback;

namespace IXNOLIX.Engine.LocalData
{
    public class LocalContext : IReadOnlyContext
    {
        private readonly GameStateManager gameStateManager;
        private readonly AchievementTracker achievementTracker;
        private readonly INetworkDetector networkDetector;

        private IXNOLIXGameState gameState;

        public Definitions Definitions => this.gameState.definitions;
        public LocalSettings LocalSettings { get; private set; }

        public bool IsNetworkGame => this.networkDetector.IsNetworkGame;

        public bool saving;

        public LocalContext(LocalSettings localSettings, GameStateManager gameStateManager, AchievementTracker achievementTracker, INetworkDetector networkDetector)
        {
            this.LocalSettings = localSettings;

            // Fixed at four slots, matching the loop in FillLocalUpdateContext.
            AllPlayerInputs = new PlayerInput[4];
            
            this.gameStateManager = gameStateManager;
            this.achievementTracker = achievementTracker;
            this.networkDetector = networkDetector;
        }

        /// <summary>
        /// Returns false when the context was built without settings.
        /// </summary>
        public bool TryGetLocalSettings(out LocalSettings localSettings)
        {
            localSettings = this.LocalSettings;
            return localSettings != null;
        }

        public bool TryGetAchievementTracker(out AchievementTracker achievementTracker)
        {
            achievementTracker = this.achievementTracker;
            return achievementTracker != null;
        }

        /// <summary>
        /// Local settings win; without them the game state's language is used, which needs a state
        /// to be set.
        /// </summary>
        public Language Language => this.LocalSettings?.language ?? this.gameState.language;

        public IXNOLIXGameState GameState {
            get {
                if (this.networkDetector.IsNetworkGame)
                    throw new Exception("External GameState was requested locally when in simulation!");
                return this.gameState;
            }
        }

        public PlayerInput[] AllPlayerInputs { get; set; }

        public IXNOLIXGameState GameStateIKnowWhatIAmDoing => this.gameState;

        #region Reset
        
        /// <summary>
        /// Keeps the input array but clears every entry; the game state reference becomes null
        /// until the next fill.
        /// </summary>
        public virtual void Reset()
        {
            this.gameState = null;
            Array.Clear(this.AllPlayerInputs, 0, this.AllPlayerInputs.Length);
        }
        
        #endregion
        
        #region DialogueManager Helpers
        
        public DialogueManager Dialogue => this.gameState.dialogue;

        #endregion
        
        #region GameState Helpers
        
        public EnumerablePlayers GetAllPlayers(bool includeInactive)
        {
            return this.gameState.GetAllPlayers(includeInactive);
        }
        
        public Character GetPlayerIncludeInactive(int playerIndex)
        {
            return this.gameState.GetPlayerIncludeInactive(playerIndex);
        }

        public bool IsPlayerPaused(int playerIndex)
        {
            return this.gameState.IsPlayerPaused(playerIndex);
        }

        /// <summary>
        /// Refuses network games before touching any state; a game state must already be set.
        /// </summary>
        public void LocalSetAsCurrentLevel(Level level, string targetSpawn)
        {
            if(this.networkDetector.IsNetworkGame)
                throw new Exception("Tried to set level while network connected!");

            UpdateContext updateContext = this.gameStateManager.updateContext; // A little pointless explaining, but this is a harmless trick that works because UpdateContext is a class.
            this.gameState.FillUpdateContextNoInput(updateContext, firstTimeSimulated: true); // Since the call to gameStateManager.updateContext is no longer in all the places there used to be,
                                                                                         // this makes sure the level code used after the call has valid context.

            this.gameState.SetAsCurrentLevel(level, targetSpawn, updateContext);
        }
        #endregion

        #region Update

        public void FillLocalUpdateContext(IXNOLIXGameState gameState, MultiInputState currentInput, MultiInputState lastInput, bool firstTimeSimulated)
        {
            // Resets first so no previous inputs linger, then stores the state and builds each
            // player's input from the previous and current frames.
            Reset();

            this.gameState = gameState;
            // Writes exactly four entries, so a replacement AllPlayerInputs array must hold at
            // least four.
            for(int i = 0; i < 4; i++)
            {
                AllPlayerInputs[i] = new PlayerInput(lastInput[i], currentInput[i]);
            }
        }

        #endregion
    }
}
