/*
 * Carries what one simulation update needs: the game state, inputs, the random generator, physics
 * and reusable per-tick lists for spawns, removals and attachments. It also serves game code as
 * localization provider and audio player, resolving strings and cues through the game state's
 * definitions and language and passing sounds to the rollback sound manager. Spawn and Destroy
 * only queue actors. Reset sets GameState to null, so it must be assigned again before anything
 * reads Definitions, Language or frameCounter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine
{
    public class UpdateContext : IReadOnlyContext, IAudioPlayer, ILocalizationProvider
    {
        private readonly IXNOLIX.Engine.LocalData.LocalSettings localSettings;
        private readonly SoundRollbackManager soundRollbackManager; 
        public AchievementTracker achievementTracker;

        /// <summary>
        /// The localization random variants and cue parameter lookups read this generator. Reset
        /// sets it to null, so those calls need it assigned again first.
        /// </summary>
        public XorShift random;
        public PlayerInput input;
        
        /// <summary>
        /// Limits GroundThumpScreenShake to one effect until Reset clears it.
        /// </summary>
        private bool didGroundThumpThisFrame;

        public Controllers.CombatController.TargetAssignmentWorkingData targetAssignmentWorkingData;

        private bool firstTimeSimulated;

        public EnumerablePlayers GetAllPlayers(bool includeInactive)
        {
            return GameState.GetAllPlayers(includeInactive);
        }

        /// <summary>
        /// Bit n set means player n's UI cues are audible locally. int.MaxValue sets bits 0 to 30,
        /// so every player is audible by default.
        /// </summary>
        public int localPlayerBits = int.MaxValue;

        public readonly List<OutgoingAttachmentAttempt> trackOA = new List<OutgoingAttachmentAttempt>();
        public readonly List<IncomingAttachmentAttempt> trackIA = new List<IncomingAttachmentAttempt>();

        public List<Character> players = new List<Character>();

        public int activeActorIndex = -1;

        public List<AnimationPlayer> initialAnimationStates = new List<AnimationPlayer>();
        public GamePhysics physics = new GamePhysics();

        /// <summary>
        /// Keyed by reference identity, so two actors stay separate keys even if Equals would call
        /// them equal.
        /// </summary>
        public Dictionary<Actor,DeferredAttachment> deferredAttachments = new Dictionary<Actor, DeferredAttachment>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Destroy and Spawn fill these queues; in this class only Reset clears them.
        /// </summary>
        public List<Actor> actorsToRemove = new List<Actor>();
        public List<Actor> deferredSpawn = new List<Actor>();
        public readonly List<Actor> moveVictimList = new List<Actor>();


        /// <summary>
        /// Fixed 250-entry arrays, allocated once per context.
        /// </summary>
        public Controllers.MoveOption[] moveOptions = new Controllers.MoveOption[250];
        public Aim[] moveAims = new Aim[250];
        
        /// <summary>
        /// AllPlayerInputs gets four slots and players gets a new empty list. The sound manager may
        /// be null, in which case cues are skipped. A null tracker makes TryGetAchievementTracker
        /// return false.
        /// </summary>
        public UpdateContext(Camera audioCamera, IXNOLIX.Engine.LocalData.LocalSettings localSettings,SoundRollbackManager soundRollbackManager, AchievementTracker achievementTracker)
        {
            AudioCamera = audioCamera;
            this.localSettings = localSettings;
            AllPlayerInputs = new PlayerInput[4];
            players = new List<Character>();
            this.soundRollbackManager = soundRollbackManager;
            this.achievementTracker = achievementTracker;
        }

        public bool TryGetAchievementTracker(out AchievementTracker achievementTracker)
        {
            achievementTracker = this.achievementTracker;
            return achievementTracker != null; 
        }

        /// <summary>
        /// Returns false when the context was built without local settings.
        /// </summary>
        public bool TryGetLocalSettings(out IXNOLIX.Engine.LocalData.LocalSettings localSettings)
        {
            localSettings = this.localSettings;
            return localSettings != null;
        }

        public bool DebugNetworkUnsafeHasLocalSettings => localSettings != null;


        /// <summary>
        /// Clears state from the previous game: GameState and random become null, inputs are zeroed
        /// and input is replaced. Fields not touched here keep their values, such as
        /// moveVictimList, moveOptions, targetAssignmentWorkingData and localPlayerBits.
        /// </summary>
        public void Reset()
        {
            this.GameState = null;
            this.players.Clear();
            Array.Clear(this.AllPlayerInputs, 0, this.AllPlayerInputs.Length);
            this.random = null;
            this.input = new PlayerInput();
            this.activeActorIndex = -1;
            this.initialAnimationStates.Clear();
            this.physics.Reset();
            this.deferredAttachments.Clear();
            this.actorsToRemove.Clear();
            this.deferredSpawn.Clear();
            this.didGroundThumpThisFrame = false;

            this.trackIA.Clear();
            this.trackOA.Clear();
        }

        /// <summary>
        /// Calls are kept only where DEVELOPER is defined at the call site, and the body is empty
        /// either way.
        /// </summary>
        [Conditional("DEVELOPER")]
        public void TrackCombatLine(Engine.AI.CombatLine combatLine, Position targetPosition, Position sourcePosition, bool dodge)
        {
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public List<MoveAttempt> TrackMoves
        {
            get
            {
                return null;
            }
        }

        [Conditional("DEVELOPER")]
        public void UpdateDeveloperTrackMoves()
        {

        }

        [Conditional("DEVELOPER")]
        public void ClearDeveloperTrackMoves()
        {

        }

        public IXNOLIXGameState GameState { get; set; }
        public PlayerInput[] AllPlayerInputs { get; set; }

        #region ILocalizationProvider

        /// <summary>
        /// Every localization method uses the current game state's language. The random variants
        /// each take one value from random, so adding or removing such a call shifts every later
        /// draw from it.
        /// </summary>
        public string GetSingleString(TagSet tagSet)
        {
            return this.Definitions.GetSingleString(tagSet, this.GameState.language);
        }

        public string GetSingleStringUppercase(TagSet tagSet)
        {
            return this.Definitions.GetSingleStringUppercase(tagSet, this.GameState.language);
        }

        public StringList GetStrings(TagSet tagSet)
        {
            return this.Definitions.GetStrings(tagSet, this.GameState.language);
        }

        public string GetRandomString(TagSet tagSet)
        {
            return this.Definitions.GetRandomString(tagSet, this.GameState.language, this.random.Next());
        }

        public string GetRandomStringUppercase(TagSet tagSet)
        {
            return this.Definitions.GetRandomStringUppercase(tagSet, this.GameState.language, this.random.Next());
        }

        public string GetSingleString(string tagSet)
        {
            return this.Definitions.GetSingleString(tagSet, this.GameState.language);
        }

        public string GetSingleStringUppercase(string tagSet)
        {
            return this.Definitions.GetSingleStringUppercase(tagSet, this.GameState.language);
        }

        public StringList GetStrings(string tagSet)
        {
            return this.Definitions.GetStrings(tagSet, this.GameState.language);
        }

        public string GetRandomString(string tagSet)
        {
            return this.Definitions.GetRandomString(tagSet, this.GameState.language, this.random.Next());
        }

        public string GetRandomStringUppercase(string tagSet)
        {
            return this.Definitions.GetRandomStringUppercase(tagSet, this.GameState.language, this.random.Next());
        }

        #endregion

        #region Helper Methods

        private Camera AudioCamera { get; set; }

        public void SetFirstTimeSimulated(bool firstTimeSimulated)
        {
            this.firstTimeSimulated = firstTimeSimulated;
        }

        /// <summary>
        /// The string overloads look the cue up in Definitions first. The UI and music paths pass
        /// their own method name in place of a source.
        /// </summary>
        public void PlayCueGlobal(string symbol, Actor source = null)
        {
            this.PlayCueGlobal(this.Definitions.GetCue(symbol, source), source);
        }

        public void PlayCueWorld(string symbol, Actor source)
        {
            this.PlayCueWorld(this.Definitions.GetCue(symbol, source), source);
        }

        public void PlayCueWorld(string symbol, Position source)
        {
            this.PlayCueWorld(this.Definitions.GetCue(symbol, source), source);
        }

        public void PlayCueUI(string symbol, int playerIndex, bool useHudStereo = true)
        {
            this.PlayCueUI(this.Definitions.GetCue(symbol, "PlayCueUI"), playerIndex, useHudStereo);
        }

        /// <summary>
        /// Parameters are computed before the null check, so GetParameters runs with random and
        /// cueStates even when no sound manager exists. Global cues have no position, use
        /// FadePitchPan(1f) and are always locally audible.
        /// </summary>
        public void PlayCueGlobal(Cue cue, Actor source = null)
        {
            PlayCueParameters parameters = PlayCueParameters.GetParameters(this.Definitions, cue, this.random, this.GameState.cueStates);

            if (this.soundRollbackManager != null)
            {
                FadePitchPan fpp = new FadePitchPan(1f);
                this.soundRollbackManager.PlayCue(this.Definitions, cue, null, fpp, parameters, true);
            }
        }

        /// <summary>
        /// World cues need both a sound manager and AudioCamera. The camera maps the actor's
        /// position into the FadePitchPan, and source.position is read only when both are present.
        /// </summary>
        public void PlayCueWorld(Cue cue, Actor source)
        {
            PlayCueParameters parameters = PlayCueParameters.GetParameters(this.Definitions, cue, this.random, this.GameState.cueStates);

            if (this.soundRollbackManager != null && this.AudioCamera != null)
            {
                FadePitchPan fpp = new FadePitchPan(this.AudioCamera.WorldToAudio(source.position));
                this.soundRollbackManager.PlayCue(this.Definitions, cue, source.position, fpp, parameters, true);
            }
        }

        public void PlayCueWorld(Cue cue, Position source)
        {
            PlayCueParameters parameters = PlayCueParameters.GetParameters(this.Definitions, cue, this.random, this.GameState.cueStates);

            if (this.soundRollbackManager != null && this.AudioCamera != null)
            {
                FadePitchPan fpp = new FadePitchPan(this.AudioCamera.WorldToAudio(source));
                this.soundRollbackManager.PlayCue(this.Definitions, cue, source, fpp, parameters, true);
            }
        }

        /// <summary>
        /// Gives each player a pan and a position. Player 0 gets pan -0.6 and x -6000, player 1
        /// gets -0.2 and -2000, player 2 gets 0.2 and 2000, and player 3 gets 0.6 and 6000, all at
        /// y -100000. localAudible tests bit playerIndex of localPlayerBits, for example mask 4 for
        /// player 2.
        /// </summary>
        public void PlayCueUI(Cue cue, int playerIndex, bool useHudStereo)
        {
            PlayCueParameters parameters = PlayCueParameters.GetParameters(this.Definitions, cue, this.random, this.GameState.cueStates);

            if (this.soundRollbackManager != null)
            {
                FadePitchPan fpp = new FadePitchPan(1f);
                if (useHudStereo)
                {
                    fpp.pan = -0.6f + 0.4f * playerIndex;
                }
                bool localAudible = (this.localPlayerBits & 1 << playerIndex) != 0;
                this.soundRollbackManager.PlayCue(this.Definitions, cue, new Position(-6000 + 4000 * playerIndex, -100000, 0), fpp, parameters, localAudible);
            }
        }

        /// <summary>
        /// Does nothing without a sound manager. Otherwise it looks up the cue's sound and hands it
        /// to the static MusicManager.
        /// </summary>
        public void PlayMenuMusic(string symbol, bool loop = true, bool synchronise = false)
        {
            if (this.soundRollbackManager == null)
            {
                return;
            }

            SafeSoundEffect s = this.Definitions.LocalGetSoundForMusicCue(this.Definitions.GetCue(symbol, "PlayMenuMusic"));
            MusicManager.SetMenuMusic(s,loop,synchronise);
        }

        #endregion

        #region IReadOnlyContext

        public Definitions Definitions => this.GameState.definitions;

        public Language Language => this.GameState.language;

        /// <summary>
        /// Searches players in order by controller index and returns null if none match. Every
        /// character in players needs a PlayerController, because the cast throws otherwise.
        /// </summary>
        public Character GetPlayerByIndex(int playerIndex)
        {
            foreach (Character candidate in this.players)
            {
                if (((Controllers.PlayerController)candidate.controller).playerIndex == playerIndex)
                {
                    return candidate;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Adds the actor to deferredSpawn instead of putting it into the game at once.
        /// </summary>
        public void Spawn(Actor actor)
        {
            this.deferredSpawn.Add(actor);
        }

        /// <summary>
        /// Spawns the given actor, then each actor reached through OutgoingConnection in order,
        /// stopping at the first null link.
        /// </summary>
        public void SpawnRecursive(Actor actor)
        {
            while (actor != null)
            {
                this.Spawn(actor);
                actor = actor.OutgoingConnection;
            }
        }

        /// <summary>
        /// Repeated requests are ignored, so an actor appears at most once in actorsToRemove.
        /// Contains makes each call a linear scan.
        /// </summary>
        public void Destroy(Actor actor)
        {
            if (!this.actorsToRemove.Contains(actor))
            {
                this.actorsToRemove.Add(actor);
            }
        }

        /// <summary>
        /// -1 means not started and never counts as elapsed. Otherwise a start at 100 with duration
        /// 30 becomes true from frame 130 on.
        /// </summary>
        public bool TimeElapsed(int startedAtTick, int durationTicks)
        {
            if (startedAtTick == -1)
            {
                return false;
            }
            return this.GameState.frameCounter >= startedAtTick + durationTicks;
        }

        /// <summary>
        /// true every such many ticks
        /// </summary>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public bool DutyCycle(int ticks)
        {
            // ticks 0 is always true. Otherwise it is true on nonzero multiples of ticks: ticks 4
            // gives frames 4, 8 and 12, but not 0.
            return ((ticks == 0) ||
                (this.GameState.frameCounter % ticks == 0 && this.GameState.frameCounter != 0));
        }


        /// <summary>
        /// Sets the rumble (60) and thump (10) countdowns and calls BumpOnGroundShake on every
        /// actor implementing IBumpOnGroundShake. Later calls do nothing until Reset clears the
        /// flag.
        /// </summary>
        public void GroundThumpScreenShake()
        {
            if (!this.didGroundThumpThisFrame)
            {
                this.didGroundThumpThisFrame = true;
                this.GameState.rumbleCountdownTime = 60;
                this.GameState.thumpCountdownTime = 10;

                foreach (Actor actor in this.GameState.actors)
                {
                    if (actor is IBumpOnGroundShake shake)
                    {
                        shake.BumpOnGroundShake(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the same countdowns without the guard flag or the actor notifications.
        /// </summary>
        public void ScreenShake()
        {
            this.GameState.rumbleCountdownTime = 60;
            this.GameState.thumpCountdownTime = 10;
        }

        /// <summary>
        /// Only player-controlled characters are unpaused; any other character is ignored.
        /// </summary>
        public void AlertUnpauseIfPlayer(Character character)
        {
            if (character.controller is Controllers.PlayerController playerController)
            {
                this.GameState.UnpausePlayer(this, playerController.playerIndex);
            }
        }

    }
}
