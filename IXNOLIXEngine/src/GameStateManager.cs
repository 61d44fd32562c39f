/*
 * Runs a single live IXNOLIXGameState for a rollback driver: each frame, join, leave or load first
 * refills one shared UpdateContext, then calls into the state. Achievement tracking is bracketed
 * around the work only on first-time simulation, while the before/after update events fire on
 * every run. Serialize and Deserialize turn the whole state into bytes through the definition
 * table. Any replacement of the state clears smoothing and then raises OnGameStateChange. The
 * IGameState hooks pass frame boundaries on to the sound rollback manager and prediction
 * boundaries on to the smoothing manager.
 */
#region Using Statements
using System;
using System.Linq;
using System.IO;
using Common;
using IXNOLIX.Engine.LocalData;
using Serialization.Context;
using IXNOLIX.Engine.Audio;
using Pixel3D;
using fwd.rollback;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.Actors;
#endregion

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Owns the live IXNOLIXGameState and implements IGameState so the rollback driver can run frames,
	/// prediction hooks and sound rollback through it.
	/// </summary>
	public class GameStateManager : IGameState
	{
		public delegate void UpdateEventDelegate(GameStateManager sender, MultiInputState input, bool firstTimeSimulated);
		/// <summary>
		/// Raised by GameStateChanged after Deserialize, ReplaceGameState and LoadSaveGame, once
		/// smoothing has already been cleared.
		/// </summary>
		public event Action OnGameStateChange;
		public event UpdateEventDelegate OnBeforeUpdate;
		public event UpdateEventDelegate OnAfterUpdate;

		public SmoothingManager smoothingManager = new SmoothingManager();

		/// <summary>
		/// When false, UpdateSmoothing clears the smoothing manager on each call and both
		/// prediction hooks skip it.
		/// </summary>
		public bool smoothingEnabled = true;

		Definitions definitions;
		DefinitionObjectTable definitionTable;
		IXNOLIXGameState gameState;
		public IXNOLIXGameState GameState { get { return gameState; } }
		/// <summary>
		/// This same instance is handed to updateContext, so the game update and the rollback frame
		/// hooks share one sound manager.
		/// </summary>
		public readonly SoundRollbackManager soundRollbackManager;
		/// <summary>
		/// One instance is reused by every entry point, and each one refills it through
		/// FillUpdateContext or FillUpdateContextNoInput before touching the state.
		/// </summary>
		public readonly UpdateContext updateContext;

		LocalSettings localSettings;

		public GameStateManager(SaveGame saveGame, Definitions definitions, DefinitionObjectTable definitionTable, Camera camera, LocalSettings localSettings, AchievementTracker achievementTracker)
		{
			this.definitions = definitions;
			this.definitionTable = definitionTable;

			this.gameState = new IXNOLIXGameState(saveGame, definitions);
			// The language is copied from the save game after construction, so it overwrites
			// whatever the constructor set.
			this.gameState.language = saveGame.language;

			this.soundRollbackManager = new SoundRollbackManager();
			this.updateContext = new UpdateContext(camera, localSettings, soundRollbackManager, achievementTracker);
			this.localSettings = localSettings;
		}

		public static void SerializeDefinitionFields(SerializeContext serializeContext, BinaryWriter bw, Definitions definitions)
		{
			// Every StateProvider state instance is visited and left in the context before the
			// definitions field is written.
			foreach (var state in StateProvider.AllStateInstances)
			{
				serializeContext.VisitObject(state);
				serializeContext.LeaveObject();
			}
			Serialization.Field.Serialize(serializeContext, bw, ref definitions);
		}

		void GameStateChanged()
		{
			smoothingManager.Clear();
			if (OnGameStateChange != null) OnGameStateChange();
		}

		// Main update function - called externally
		public void Update(MultiInputState input, bool firstTimeSimulated)
		{
			// Always fire the event, even for firehose simulations
			if (OnBeforeUpdate != null)
				OnBeforeUpdate(this, input, firstTimeSimulated);

			// Tracking runs only on first-time simulation with a tracker present, and
			// AllowAchievements is read from the state before this frame updates it.
			if (firstTimeSimulated && updateContext.achievementTracker != null)
			{
				updateContext.achievementTracker.StartSimulation(gameState.AllowAchievements);
				updateContext.achievementTracker.BeforeUpdate();
			}

			// The context must be filled before Update, because the update reads its input and
			// first-time flag from it.
			gameState.FillUpdateContext(updateContext, input, firstTimeSimulated);
			gameState.Update(updateContext, input);

			if (firstTimeSimulated && updateContext.achievementTracker != null)
				updateContext.achievementTracker.EndSimulation();

			// Always fire the event, even for firehose simulations
			if (OnAfterUpdate != null)
				OnAfterUpdate(this, input, firstTimeSimulated);
		}

		public void PlayerJoin(int playerIndex, string playerName, byte[] playerData, bool firstTimeSimulated)
		{
			gameState.FillUpdateContextNoInput(updateContext, firstTimeSimulated);

			PlayerJoinData playerJoinData = new PlayerJoinData();
			// With null player data the defaults of a fresh PlayerJoinData are used for unlocks,
			// character and skin.
			if (playerData != null) playerJoinData.DeserializePJD(playerData);

			if (firstTimeSimulated && updateContext.achievementTracker != null)
				updateContext.achievementTracker.StartSimulation(gameState.AllowAchievements);

			// The mask has only the joining player's bit set, e.g. index 2 gives 1<<2 = 4 (binary
			// 100).
			uint localPlayerMask = 1U << playerIndex;
			gameState.PlayerJoin((byte)playerIndex, playerName, localPlayerMask, updateContext, playerJoinData.unlockCollection, playerJoinData.selectedCharacter.characterType, new UnsanitizedSkinIndex(playerJoinData.selectedCharacter.skinIndex));

			if (firstTimeSimulated && updateContext.achievementTracker != null)
				updateContext.achievementTracker.EndSimulation();
		}

		public void PlayerLeave(int playerIndex, bool firstTimeSimulated)
		{
			gameState.FillUpdateContextNoInput(updateContext, firstTimeSimulated);

			if (firstTimeSimulated && updateContext.achievementTracker != null)
				updateContext.achievementTracker.StartSimulation(gameState.AllowAchievements);

			// Uses the same first-time achievement bracketing as PlayerJoin, but fills the context
			// without input.
			gameState.PlayerLeave(playerIndex, updateContext);

			if (firstTimeSimulated && updateContext.achievementTracker != null)
				updateContext.achievementTracker.EndSimulation();
		}

		// BEGIN IGameState
		public void BeforeRollbackAwareFrame(int frame, bool startupPrediction)
		{
			this.soundRollbackManager.BeforeRollbackAwareFrame(frame, startupPrediction);
		}

		public void AfterRollbackAwareFrame()
		{
			this.soundRollbackManager.AfterRollbackAwareFrame(definitions);
		}

		public void RollbackDriverDetach()
		{
			this.soundRollbackManager.StopBeingRollbackAware();
		}
		// END IGameState

		public void UpdateSmoothing()
		{
			if (!smoothingEnabled)
			{
				smoothingManager.Clear();
			}
			else
			{
				smoothingManager.Update(updateContext);
			}
		}

		//called my network rollback manager
		void IGameState.BeforePrediction()
		{
			if (smoothingEnabled)
				smoothingManager.BeforePrediction(gameState.actors);
		}

		void IGameState.AfterPrediction()
		{
			if (smoothingEnabled)
				smoothingManager.AfterPrediction(gameState.actors);
		}

		public void LocalAddPlayer(int playerIndex, UnlockCollection unlockCollection, CharacterType characterType, int skinIndex)
		{
			gameState.FillUpdateContextNoInput(updateContext, /*firstTimeSimulated*/ true);
			// Unlike PlayerJoin, this passes group bits 0xF (the four low bits) and no name,
			// always treats the call as first-time, and does no achievement bracketing.
			gameState.PlayerJoin(playerIndex: playerIndex, playerName: null, playerGroupBits: 0xF, updateContext: updateContext, unlockCollection: unlockCollection, characterType: characterType, skinIndex: new UnsanitizedSkinIndex(skinIndex));
		}

		public void LocalRemovePlayer(int playerIndex)
		{
			gameState.FillUpdateContextNoInput(updateContext, /*firstTimeSimulated*/ true);
			gameState.PlayerLeave(playerIndex, updateContext);
		}

		public void LocalRemoveAllPlayers()
		{
			gameState.FillUpdateContextNoInput(updateContext, /*firstTimeSimulated*/ true);
			// Indices 0 to 3 are each removed in turn through PlayerLeave.
			for (int i = 0; i < 4; i++)
			{
				gameState.PlayerLeave(i, updateContext);
			}
		}

		public byte[] Serialize()
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			SerializeContext sc = new SerializeContext(bw, false, definitionTable);
			// The state is written through a context bound to definitionTable, so Deserialize
			// needs a matching table.
			Serialization.Field.Serialize(sc, bw, ref gameState);
			return ms.ToArray();
		}

		public void Deserialize(byte[] data)
		{
			var ms = new MemoryStream(data);
			var br = new BinaryReader(ms);
			DeserializeContext dc = new DeserializeContext(br, definitionTable);
			// The manager's own state is deserialized by ref, so smoothing and listeners are reset
			// afterwards.
			Serialization.Field.Deserialize(dc, br, ref gameState);
			GameStateChanged();
		}

		/// <summary>
		/// Starts from null and returns a new state without touching this manager's state,
		/// smoothing or events.
		/// </summary>
		public static IXNOLIXGameState SafeDeserialize(byte[] data, DefinitionObjectTable definitionTable)
		{
			var ms = new MemoryStream(data);
			var br = new BinaryReader(ms);
			DeserializeContext dc = new DeserializeContext(br, definitionTable);
			IXNOLIXGameState safeGameState = null;
			Serialization.Field.Deserialize(dc, br, ref safeGameState);
			return safeGameState;
		}

		public void ReplaceGameState(IXNOLIXGameState gameState)
		{
			this.gameState = gameState;
			this.GameStateChanged();
		}

		public void WriteDiscoveryData(BinaryWriter bw)
		{
			DiscoveryData.Write(bw, gameState);
		}

		public void LoadSaveGame(SaveGame save)
		{
			// The context is refilled first so LoadSaveGame can use it, and listeners are told
			// afterwards.
			gameState.FillUpdateContextNoInput(updateContext, /*firstTimeSimulated*/ true);
			gameState.LoadSaveGame(save, updateContext);
			this.GameStateChanged();
		}
	}
}
