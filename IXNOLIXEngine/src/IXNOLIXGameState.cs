using System;
using System.Collections.Generic;
using Common.GlobalInput;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels.Versus;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Unlocks;
using Serialization;

namespace IXNOLIX.Engine
{
[SerializationRoot]
public class IXNOLIXGameState
{
#region Constants
public const int maxPlayers = 4;
public const int teleportTimeOut = 16;
public const int fadeOutTime = 16;
public const int fadeInTime = 36;
public const int fadeInBlackTime = 22;
#endregion

public bool AllowAchievements => currentLevelBehaviour is { IsArena: false };

public void RegisterStartSubwayRide(UpdateContext updateContext)
{
    storyProgress.subwayTripStartedAt = updateContext.GameState.frameCounter;
    this.noPlayerHasTakenDamageOnThisSubwayRide = true;
}

public void RegisterEndSubwayRide(UpdateContext updateContext)
{
    updateContext.GameState.storyProgress.subwayTripStartedAt = -1;

    if (updateContext.achievementTracker != null && this.noPlayerHasTakenDamageOnThisSubwayRide)
    {
        updateContext.achievementTracker.storage.AddToStat(Symbols.DontGetInvolved, 1);
    }

    this.noPlayerHasTakenDamageOnThisSubwayRide = false;
}

public void RegisterEndBossFight(Character boss, UpdateContext updateContext)
{
    if (boss is Proto)
    {
        RegisterEndProtoBossFight(updateContext);
    }

    if (boss.asABossIHaveNotDamagedAnyPlayers && updateContext.achievementTracker != null)
    {
        AchievementStore storage = updateContext.achievementTracker.storage;

        AchievementTracker.InternalFlags.FlashbackEnemies flashbackEnemies = (AchievementTracker.InternalFlags.FlashbackEnemies)storage.ReadStatInt32(
            Symbols.BigBoss + "_Flashback");

        AchievementTracker.InternalFlags.Act1Enemies act1Enemies =
            (AchievementTracker.InternalFlags.Act1Enemies)storage.ReadStatInt32(Symbols.BigBoss + "_Act1");

        AchievementTracker.InternalFlags.Act2Enemies act2Enemies =
            (AchievementTracker.InternalFlags.Act2Enemies)storage.ReadStatInt32(Symbols.BigBoss + "_Act2");

        AchievementTracker.InternalFlags.Act3Enemies act3Enemies =
            (AchievementTracker.InternalFlags.Act3Enemies)storage.ReadStatInt32(Symbols.BigBoss + "_Act3");

        switch (boss.Type)
        {
            case CharacterType.Ivan:
                flashbackEnemies |= AchievementTracker.InternalFlags.FlashbackEnemies.Ivan;
                break;
            case CharacterType.Otis:
                flashbackEnemies |= AchievementTracker.InternalFlags.FlashbackEnemies.Otis;
                break;
            case CharacterType.Tex:
                flashbackEnemies |= AchievementTracker.InternalFlags.FlashbackEnemies.Tex;
                break;
            case CharacterType.Andy:
                flashbackEnemies |= AchievementTracker.InternalFlags.FlashbackEnemies.Andy;
                break;
            case CharacterType.Randy:
                flashbackEnemies |= AchievementTracker.InternalFlags.FlashbackEnemies.Randy;
                break;
            case CharacterType.Simon:
                flashbackEnemies |= AchievementTracker.InternalFlags.FlashbackEnemies.Simon;
                break;
            case CharacterType.Abobo:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.Abobo;
                break;
            case CharacterType.PinkBee:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.PinkBee;
                break;
            case CharacterType.PurpleBee:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.PurpleBee;
                break;
            case CharacterType.Calvin:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.Calvin;
                break;
            case CharacterType.Coach:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.Coach;
                break;
            case CharacterType.Ether:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.Ether;
                break;
            case CharacterType.Slick:
                act1Enemies |= AchievementTracker.InternalFlags.Act1Enemies.Slick;
                break;
            case CharacterType.Alexis:
                act2Enemies |= AchievementTracker.InternalFlags.Act2Enemies.Alexis;
                break;
            case CharacterType.Derrick:
                act2Enemies |= AchievementTracker.InternalFlags.Act2Enemies.Derrick;
                break;
            case CharacterType.Adam:
                act2Enemies |= AchievementTracker.InternalFlags.Act2Enemies.Adam;
                break;
            case CharacterType.Wes:
                act2Enemies |= AchievementTracker.InternalFlags.Act2Enemies.Wes;
                break;
            case CharacterType.DoctorD:
                act3Enemies |= AchievementTracker.InternalFlags.Act3Enemies.DoctorD;
                break;
            case CharacterType.Me:
                act3Enemies |= AchievementTracker.InternalFlags.Act3Enemies.Me;
                break;
            case CharacterType.Proto:
                act3Enemies |= AchievementTracker.InternalFlags.Act3Enemies.Proto;
                break;
        }

        storage.SetStat(Symbols.BigBoss + "_Flashback", (int)flashbackEnemies);
        storage.SetStat(Symbols.BigBoss + "_Act1", (int)act1Enemies);
        storage.SetStat(Symbols.BigBoss + "_Act2", (int)act2Enemies);
        storage.SetStat(Symbols.BigBoss + "_Act3", (int)act3Enemies);

        int hasInformant = 0;
        hasInformant += System.IntegerExtensions.CountBitsSet((int)flashbackEnemies);
        hasInformant += System.IntegerExtensions.CountBitsSet((int)act1Enemies);
        hasInformant += System.IntegerExtensions.CountBitsSet((int)act2Enemies);
        hasInformant += System.IntegerExtensions.CountBitsSet((int)act3Enemies);
        storage.SetStat(Symbols.BigBoss, hasInformant);
    }

    boss.asABossIHaveNotDamagedAnyPlayers = false;
}

public void RegisterStartFlashback(UpdateContext updateContext)
{
    if (updateContext.GameState.storyProgress.firstTimeLevelUp)
    {
        return;
    }

    this.noPlayerHasTakenDamageInThisFlashback = true;
}

public void RegisterEndFlashback(UpdateContext updateContext)
{
    if (updateContext.achievementTracker != null)
    {
        if (this.noPlayerHasTakenDamageInThisFlashback)
        {
            updateContext.achievementTracker.storage.Achieve(Symbols.KunioKun);
        }

        foreach (Character player in updateContext.players)
        {
            if (player is Riki)
            {
                updateContext.achievementTracker.RegisterFinishedFlashbackAsRiki(player.GetPlayerIndex());
            }

            if (player is Kunio)
            {
                updateContext.achievementTracker.RegisterFinishedFlashbackAsKunio(player.GetPlayerIndex());
            }
        }
    }

    this.noPlayerHasTakenDamageInThisFlashback = false;
}

private bool noPlayerHasTakenFriendlyFireDamageOnThisLevel = true;

public void RegisterStartLevel(UpdateContext updateContext)
{
    if (updateContext.GameState.currentLevelBehaviour.IsArena)
    {
        return;
    }

    this.noPlayerHasTakenFriendlyFireDamageOnThisLevel = true;
}

public void RegisterFriendlyFireHit()
{
    this.noPlayerHasTakenFriendlyFireDamageOnThisLevel = false;
}

public void RegisterEndLevel(UpdateContext updateContext)
{
    var allPlayers = updateContext.GameState.GetAllPlayers(true);

    var isNormalLevelBehaviour = !(updateContext.GameState.currentLevelBehaviour is IAmFullScreen
                                   || updateContext.GameState.currentLevelBehaviour is IDoNotAutoSpawnEnemies
                                   || updateContext.GameState.currentLevelBehaviour is KrugerMainOffice
                                   || updateContext.GameState.currentLevelBehaviour is HideoutBehaviour);
    
    if (updateContext.achievementTracker != null && allPlayers.Count > 1)
    {
        if (isNormalLevelBehaviour && noPlayerHasTakenFriendlyFireDamageOnThisLevel)
        {
            updateContext.achievementTracker.storage.Achieve(Symbols.Wingman);
        }
    }

    this.noPlayerHasTakenFriendlyFireDamageOnThisLevel = false;
}

private bool noPlayerHasHitProtoWithNonProtoMove = true;

public void RegisterStartProtoBossFight()
{
    this.noPlayerHasHitProtoWithNonProtoMove = true;
}

public void RegisterHitProtoWithNonProtoMove()
{
    this.noPlayerHasHitProtoWithNonProtoMove = false;
}

public void RegisterEndProtoBossFight(UpdateContext updateContext)
{
    if (updateContext.achievementTracker != null && this.noPlayerHasHitProtoWithNonProtoMove)
    {
        updateContext.achievementTracker.storage.Achieve(Symbols.Protogoneist);
    }

    this.noPlayerHasHitProtoWithNonProtoMove = false;
}

public void RegisterTakeDamage()
{
    this.noPlayerHasTakenDamageInThisFlashback = false;
    this.noPlayerHasTakenDamageOnThisSubwayRide = false;
}
private bool noPlayerHasTakenDamageOnThisSubwayRide = true;
private bool noPlayerHasTakenDamageInThisFlashback;
public bool forceDoorsOpen; //One way of pushing data to the door, funnily enough
public bool friendlyFire = true;
public bool zeroDamage;
public bool peaceful;
public WeaponType debugWeaponType = WeaponType.Hands;
public bool storyOnRails;
public bool alwaysWeather;
public bool fixedLevel = false;
public bool disableGlobalAi = false;
public Common.Language language;
public bool networkedGame = false;
public bool beta = false;
public bool exclusiveWeapons;
public bool exclusiveKunioRiki;
public bool exclusiveOst;
public GameType gameType = GameType.Arena;
public Difficulty fixedDifficulty = Difficulty.Count;
public byte typeSpeed = 4; // frames per character
public StoryProgress storyProgress;
public readonly Definitions definitions; // not actually savegame data, but there is no singleton
public readonly DialogueManager dialogue = new DialogueManager();
public readonly ushort[] cueStates; // stores the tick at which we last played each cue, or 0
public Level lastArenaLevel;
public Level currentLevel;
public LevelBehaviour currentLevelBehaviour;
public Cue currentMusic;

private readonly System.Collections.Generic.List<TeleportedActorInfo> teleportingActors = new System.Collections.Generic.List<TeleportedActorInfo>();
public readonly System.Collections.Generic.List<TeleportedPlayerInfo> teleportingPlayers = new System.Collections.Generic.List<TeleportedPlayerInfo>(); // ordered by priority - index zero is the first teleporter and player
public int firstPlayerTeleportTime = -1;

public int teleportTimer; //A negative number if on the level, a positive one if teleporting
private Teleporter pendingLevelTeleport;

public int lastKingpinEscapeTime;

private readonly byte[] teleporterExitButtons = new byte[4];

public readonly string[] gamerNames = new string[4];
public readonly System.Collections.Generic.List<Actor> actors = new System.Collections.Generic.List<Actor>();
public readonly System.Collections.Generic.List<Character> purgatory = new System.Collections.Generic.List<Character>();
public readonly System.Collections.Generic.List<DamageEvent> damageEvents = new System.Collections.Generic.List<DamageEvent>();
public readonly bool[] playerDowned = new bool[4];
public readonly XorShift random = new XorShift();
public System.Collections.Generic.List<PauseMenu> pauseMenus = new System.Collections.Generic.List<PauseMenu>(4);
public readonly System.Collections.Generic.List<int> shimAnimationFrames = new System.Collections.Generic.List<int>();
public readonly System.Collections.Generic.List<int> shimAnimationTicks = new System.Collections.Generic.List<int>();

public AllPersonalities allPersonalities;
private AnimationPlayer backgroundPlayer;
public bool devKeyShowDamage;

public IXNOLIXGameState(SaveGame saveGame, Definitions definitions)
{
    this.definitions = definitions;
    this.allPersonalities = definitions.originalPersonalities;
    this.cueStates = new ushort[definitions.cuesWithIds];
    this.live = new AnimationPlayer(definitions.hud[Symbols.Live]);
    this.breakingNews = new AnimationPlayer(definitions.hud[Symbols.BreakingNews]);
    this.CopyDataFromSaveGame(saveGame);
}

public bool HardMode
{
    get { return this.storyProgress.hardMode; }
    set { this.storyProgress.hardMode = value; }
}

public bool NoProgressionMode
{
    get { return this.storyProgress.noProgressionMode; }
    set { this.storyProgress.noProgressionMode = value; }
}

public void LoadSaveGame(SaveGame saveGame, UpdateContext updateContext)
{
    this.CopyDataFromSaveGame(saveGame);
    this.SetAsCurrentLevel(this.storyProgress.lastLevel, this.storyProgress.lastLevelTargetSpawn, updateContext);
}

private void CopyDataFromSaveGame(SaveGame saveGame)
{
    this.storyProgress = saveGame.storyProgress;
    this.customNames = saveGame.customNames;
}

#region Music
public void SetMusicToCue(UpdateContext updateContext, string cueName, object debugContext)
{
    this.currentMusic = updateContext.Definitions.GetCue(cueName, debugContext);
}

public void SetMusicToCharacterTheme(UpdateContext updateContext, AnimationSet character, bool isBoss, object debugContext)
{
    if (!String.IsNullOrWhiteSpace(character.cue))
    {
        this.currentMusic = updateContext.Definitions.GetCue(character.cue, debugContext);
    }

    if (isBoss
        && updateContext.GameState.storyProgress != null
        && !updateContext.GameState.storyProgress.firstTimeBoss
        && !ReferenceEquals(character, updateContext.Definitions.ivan))
    {
        updateContext.GameState.currentLevelBehaviour.BossPopUp(updateContext);
    }
}

public void SetMusicToCharacterTheme(UpdateContext updateContext, Character character, object debugContext)
{
    this.SetMusicToCharacterTheme(updateContext, character.animationSet, character.IsBoss, debugContext);
}

public void SetMusicToLevelTheme(UpdateContext updateContext)
{
    AnimationSet levelAnimation = updateContext.GameState.currentLevel.levelAnimation;
    string cueName = levelAnimation.cue;
    this.currentMusic = updateContext.Definitions.GetCue(cueName, levelAnimation);
}

public void SetMusicToOff()
{
    this.currentMusic = null;
}
#endregion

#region Level changes
private Position GetPlayerSpawnPosition(int playerIndex, string targetSpawn)
{
    System.Collections.Generic.List<Position> spawns = this.currentLevel.GetPlayerSpawns(targetSpawn);
    if (spawns == null)
    {
        spawns = new System.Collections.Generic.List<Position> { Position.Zero };
    }

    return spawns[playerIndex % spawns.Count];
}

public void SetAsCurrentLevel(Level level, string targetSpawn, UpdateContext updateContext)
{
    this.dialogPause = false;

    LevelBehaviour levelBehaviour;
    if (level.behaviourName == null)
    {
        levelBehaviour = new LevelBehaviour();
    }
    else
    {
        levelBehaviour = CreateLevelBehaviourCache.CreateLevelBehaviour(level.behaviourName, level, updateContext);
    }

    if (this.beta
        && !(levelBehaviour is IAmUniversalContent)
        && !(levelBehaviour is IAmActOneContent)
        && levelBehaviour.GetType() != typeof(LevelBehaviour)
        && levelBehaviour.GetType() != updateContext.Definitions.VeryBoringLevel.GetType())
    {
        // content outside the beta sends the players back
        this.SetAsCurrentLevel(this.currentLevel ?? updateContext.Definitions.VeryBoringLevel, Symbols.DefaultSpawn, updateContext);
        return;
    }

    if (this.currentLevelBehaviour != null)
    {
        this.currentLevelBehaviour.LevelWillChange(updateContext, levelBehaviour);
    }

    this.SetInputLatchOff(updateContext);

    updateContext.actorsToRemove.Clear();
    updateContext.deferredSpawn.Clear();

    foreach (Character player in updateContext.players)
    {
        player.ExternalBreakIncomingConnection(updateContext);
    }

    foreach (Character player in updateContext.players)
    {
        this.AddPlayerToTeleporter(updateContext, player, null, true);
    }

    foreach (Character player in this.purgatory)
    {
        player.Respawn(updateContext);
        this.teleportingPlayers.Add(new TeleportedPlayerInfo
        {
            ownerPlayerIndex = ((PlayerController)player.controller).playerIndex,
            player = player,
            teleporter = null,
        });
    }

    this.actors.Clear();
    this.purgatory.Clear();
    updateContext.players.Clear();

    if (!(levelBehaviour is IRetainDialogue))
    {
        this.dialogue.Clear();
    }

    this.pendingLevelTeleport = null;
    this.teleportTimer = 0;
    updateContext.physics.Reset();

    Level previousLevel = this.currentLevel;
    this.currentLevel = level;
    this.currentLevelBehaviour = levelBehaviour;

    this.backgroundPlayer = new AnimationPlayer(level.levelAnimation.DefaultAnimation);

    this.shimAnimationFrames.Clear();
    this.shimAnimationTicks.Clear();
    for (int i = 0; i < level.animatedShimCount; i++)
    {
        this.shimAnimationFrames.Add(0);
        this.shimAnimationTicks.Add(0);
    }

    this.SetupStaticPhysicsForLevel(updateContext);

    if (this.currentLevel.IsDefinedAsAnArena && !this.currentLevelBehaviour.IsArena)
    {
        this.currentLevelBehaviour.arenaState = ArenaState.NewMatch();
    }

    if (this.currentLevelBehaviour.NoPlayers)
    {
        // players wait in the teleporter without a target
        for (int i = 0; i < this.teleportingPlayers.Count; i++)
        {
            TeleportedPlayerInfo info = this.teleportingPlayers[i];
            info.teleporter = null;
            this.teleportingPlayers[i] = info;
        }
    }
    else
    {
        while (this.teleportingPlayers.Count > 0)
        {
            foreach (TeleportedPlayerInfo info in this.teleportingPlayers)
            {
                int playerIndex = info.player.GetPlayerIndex();
                if (info.ownerPlayerIndex == playerIndex)
                {
                    this.MovePlayerToWorldFromTeleporter(updateContext, playerIndex, this.GetPlayerSpawnPosition(playerIndex, targetSpawn));
                    break;
                }
            }
        }
    }

    this.SetMusicToLevelTheme(updateContext);

    this.currentLevelBehaviour.BeforeBeginLevel(updateContext);
    this.currentLevelBehaviour.BeginLevel(updateContext, previousLevel, targetSpawn);
    LevelBehaviour.BeginLevelSpawnCleanup(updateContext);

    foreach (Actor actor in this.actors)
    {
        actor.RegisterPhysics(updateContext);
    }

    foreach (Actor actor in this.actors)
    {
        if (actor is Ambulator ambulator)
        {
            FacingHelper.FaceBestCombatTarget(ambulator, updateContext);
        }
    }

    this.LevelWillStart(updateContext);

    this.firstPlayerTeleportTime = -1;
}

public void ResetPlayerChangesAfterArena()
{
    EnumerablePlayers players = this.GetAllPlayers(true);

    foreach (Character player in players)
    {
        PlayerController controller = (PlayerController)player.controller;
        controller.CopyDataFromUnlock(player, players);
    }
}

public void SavePlayerChanges()
{
    EnumerablePlayers players = this.GetAllPlayers(true);

    foreach (Character player in players)
    {
        PlayerController controller = (PlayerController)player.controller;
        controller.CopyDataToUnlock(player);
    }
}

private void LevelWillStart(UpdateContext updateContext)
{
    EnumerablePlayers players = this.GetAllPlayers(true);

    foreach (Character player in players)
    {
        if (player.CurrentState is Character.SaunaState)
        {
            continue;
        }

        if (player.CurrentState is Ambulator.IdleState)
        {
            player.SetAnimation(new TagSet(new[] { Symbols.Idle }), updateContext);
        }

        if (player.CurrentState is Character.INeedToResetAfterRespawning)
        {
            player.GoToGeneralState(updateContext);
        }

        if (player.CurrentState is Character.IAmAttacking)
        {
            player.GoToGeneralState(updateContext);
        }

        if (player.IncomingConnection == null)
        {
            player.RecalculateOnGround(updateContext);
            if (player.OnGround)
            {
                player.UpdateOnGround(updateContext);
                player.GoToGeneralState(updateContext);
                player.velocityY.Reset();
                player.velocityX.Reset();
            }
        }

        Snowball snowball = player.HeldActor as Snowball;
        if (snowball != null)
        {
            snowball.HitsBeforeBreaking = 0;
        }
    }
}

public void CleanupSuspendedByStory()
{
    foreach (Actor actor in this.actors)
    {
        Ambulator ambulator = actor as Ambulator;
        if (ambulator != null)
        {
            ambulator.suspendByStory = false;
        }
    }

    foreach (TeleportedPlayerInfo info in this.teleportingPlayers)
    {
        info.player.suspendByStory = false;
    }

    foreach (TeleportedActorInfo info in this.teleportingActors)
    {
        Ambulator ambulator = info.actor as Ambulator;
        if (ambulator != null)
        {
            ambulator.suspendByStory = false;
        }
    }
}
#endregion

#region Teleporters
public bool IsPlayerTeleporting(Character player)
{
    foreach (TeleportedPlayerInfo info in this.teleportingPlayers)
    {
        if (ReferenceEquals(info.player, player))
        {
            return true;
        }
    }

    return false;
}

public void DisconnectAllTeleportingAndDeleteNonPlayerActors(UpdateContext updateContext)
{
    for (int i = 0; i < this.teleportingPlayers.Count; i++)
    {
        TeleportedPlayerInfo info = this.teleportingPlayers[i];
        info.ownerPlayerIndex = ((PlayerController)info.player.controller).playerIndex;
        info.player.ExternalBreakIncomingConnection(updateContext);
        info.player.ExternalBreakOutgoingConnection(updateContext);
        this.teleportingPlayers[i] = info;
    }

    this.teleportingActors.Clear();
}

private void AddPlayerToTeleporter(UpdateContext updateContext, Character player, Teleporter teleporter, bool skipStackedPlayers = false)
{
    int playerIndex = ((PlayerController)player.controller).playerIndex;
    player.ExternalBreakIncomingConnection(updateContext);
    this._AddPlayerToTeleporterRecursiveHelper(updateContext, player, teleporter, playerIndex, skipStackedPlayers);
}

private void _AddPlayerToTeleporterRecursiveHelper(UpdateContext updateContext, Actor actor, Teleporter teleporter, int playerIndex, bool skipStackedPlayers)
{
    Character player = actor.AsPlayer;
    if (player != null)
    {
        this.teleportingPlayers.Add(new TeleportedPlayerInfo
        {
            player = player,
            ownerPlayerIndex = (byte)playerIndex,
            teleporter = teleporter,
        });

        // whatever this player holds belongs to them
        Actor outgoing = actor.OutgoingConnection;
        if (outgoing != null)
        {
            this._AddPlayerToTeleporterRecursiveHelper(updateContext, outgoing, teleporter, ((PlayerController)player.controller).playerIndex, skipStackedPlayers);
        }
    }
    else
    {
        this.teleportingActors.Add(new TeleportedActorInfo
        {
            actor = actor,
            ownerPlayerIndex = (sbyte)playerIndex,
        });

        Actor outgoing = actor.OutgoingConnection;
        if (outgoing != null)
        {
            this._AddPlayerToTeleporterRecursiveHelper(updateContext, outgoing, teleporter, playerIndex, skipStackedPlayers);
        }

        foreach (Actor child in updateContext.physics.GetStackChildren(actor))
        {
            if ((!skipStackedPlayers || !child.IsPlayer) && child.IncomingConnection == null)
            {
                this._AddPlayerToTeleporterRecursiveHelper(updateContext, child, teleporter, playerIndex, skipStackedPlayers);
            }
        }
    }
}

private void MovePlayerToWorldFromTeleporter(UpdateContext updateContext, int playerIndex, Position spawnPosition)
{
    int index = 0;
    for (; index < this.teleportingPlayers.Count; index++)
    {
        if (this.teleportingPlayers[index].player.GetPlayerIndex() == playerIndex)
        {
            if (this.teleportingPlayers[index].ownerPlayerIndex != playerIndex)
            {
                // the player leaves the stack they were carried in
                TeleportedPlayerInfo info = this.teleportingPlayers[index];
                info.ownerPlayerIndex = (byte)playerIndex;
                this.teleportingPlayers[index] = info;
                this.teleportingPlayers[index].player.ExternalBreakIncomingConnection(updateContext);
            }

            break;
        }
    }

    Position positionDelta = spawnPosition - this.teleportingPlayers[index].player.position;
    this._MovePlayerToWorldFromTeleporterRecursiveHelper(updateContext, positionDelta, playerIndex);
}

private void _MovePlayerToWorldFromTeleporterRecursiveHelper(UpdateContext updateContext, Position positionDelta, int currentPlayerIndex)
{
    // first move any players carried by this player
    bool movedCarriedPlayer;
    do
    {
        movedCarriedPlayer = false;
        for (int i = 0; i < this.teleportingPlayers.Count; i++)
        {
            if (this.teleportingPlayers[i].ownerPlayerIndex == currentPlayerIndex)
            {
                int carriedPlayerIndex = this.teleportingPlayers[i].player.GetPlayerIndex();
                if (currentPlayerIndex != carriedPlayerIndex)
                {
                    this._MovePlayerToWorldFromTeleporterRecursiveHelper(updateContext, positionDelta, carriedPlayerIndex);
                    movedCarriedPlayer = true;
                    break;
                }
            }
        }
    } while (movedCarriedPlayer);

    for (int i = 0; i < this.teleportingPlayers.Count; i++)
    {
        if (this.teleportingPlayers[i].player.GetPlayerIndex() == currentPlayerIndex)
        {
            Character player = this.teleportingPlayers[i].player;
            player.position += positionDelta;
            ((ICanRespawn)player.controller).LastSafeRespawnPosition = player.position;
            this.actors.Add(player);
            updateContext.players.Add(player);
            this.teleportingPlayers.RemoveAt(i);
            break;
        }
    }

    for (int i = 0; i < this.teleportingActors.Count; )
    {
        if (this.teleportingActors[i].ownerPlayerIndex == currentPlayerIndex)
        {
            this.teleportingActors[i].actor.position += positionDelta;
            this.actors.Add(this.teleportingActors[i].actor);
            this.teleportingActors.RemoveAtUnordered(i);
        }
        else
        {
            i++;
        }
    }
}

private void UpdateNPCTeleportOut(UpdateContext updateContext)
{
    foreach (Actor actor in this.actors)
    {
        MortalHost mortal = actor as MortalHost;
        if (mortal != null && !mortal.IsPlayer)
        {
            Teleporter teleporter = this.TryGetEligibleTeleportForAmbulator(mortal, updateContext);
            if (teleporter != null)
            {
                if (mortal.teleportTimer > teleportTimeOut)
                {
                    if (mortal is Kingpin)
                    {
                        this.lastKingpinEscapeTime = this.frameCounter;
                    }

                    if (mortal.OutgoingConnection is Weapon)
                    {
                        updateContext.Destroy(mortal.OutgoingConnection);
                    }

                    updateContext.Destroy(actor);
                }
                else
                {
                    mortal.teleportTimer++;
                }
            }
            else if (mortal.teleportTimer > 0)
            {
                mortal.teleportTimer--;
            }
        }
    }
}

private void UpdateTeleportationTimerOnly(UpdateContext updateContext)
{
    if (this.pendingLevelTeleport != null)
    {
        this.teleportTimer++;
        return;
    }

    this.teleportTimer--;
}

private void UpdateTeleportation(UpdateContext updateContext)
{
    if (this.pendingLevelTeleport != null)
    {
        this.teleportTimer++;
        if (this.teleportTimer >= teleportTimeOut)
        {
            Teleporter teleporter = this.pendingLevelTeleport;
            Level targetLevel;
            if (teleporter.TargetLevel == null || !this.definitions.levels.TryGetValue(teleporter.TargetLevel, out targetLevel))
            {
                targetLevel = this.currentLevel;
            }

            this.SetAsCurrentLevel(targetLevel, teleporter.targetSpawn, updateContext);

            foreach (Character player in updateContext.players)
            {
                ((PlayerController)player.controller).teleportLock = true;
            }
        }
    }
    else
    {
        this.teleportTimer--;

        if (!this.currentLevelBehaviour.NoPlayers)
        {
            // players waiting in a teleporter come out when they press a direction
            for (int i = this.teleportingPlayers.Count - 1; i >= 0; i--)
            {
                Character player = this.teleportingPlayers[i].player;
                int playerIndex = player.GetPlayerIndex();
                byte pressedButtons = ToTeleporterButtons(updateContext.AllPlayerInputs[playerIndex].current);

                if ((this.teleporterExitButtons[playerIndex] & pressedButtons) == 0)
                {
                    if (this.teleporterExitButtons[playerIndex] != 0 || pressedButtons == 0)
                    {
                        continue;
                    }

                    this.teleporterExitButtons[playerIndex] = pressedButtons;
                }

                this.MovePlayerToWorldFromTeleporter(updateContext, playerIndex, player.position);
                player.teleportTimer = teleportTimeOut;
            }
        }

        if (this.teleportingPlayers.Count == 0)
        {
            this.firstPlayerTeleportTime = -1;
        }

        int firstNewTeleportingPlayer = this.teleportingPlayers.Count;
        int firstNewTeleportingActor = this.teleportingActors.Count;

        foreach (Character player in updateContext.players)
        {
            int playerIndex = player.GetPlayerIndex();
            Teleporter teleporter = this.TryGetEligibleTeleportForPlayer(player, updateContext);
            if (teleporter != null)
            {
                if (player.teleportTimer > teleportTimeOut)
                {
                    this.AddPlayerToTeleporter(updateContext, player, teleporter);
                    if (this.firstPlayerTeleportTime == -1)
                    {
                        this.firstPlayerTeleportTime = this.frameCounter;
                    }
                }
                else if (this.teleporterExitButtons[playerIndex] == 0)
                {
                    // remember the direction that walks back out of the teleporter
                    this.teleporterExitButtons[playerIndex] = ToTeleporterButtonsInverse(updateContext.AllPlayerInputs[playerIndex].current);
                    player.teleportTimer++;
                }
                else if ((this.teleporterExitButtons[playerIndex] & ToTeleporterButtons(updateContext.AllPlayerInputs[playerIndex].current)) != 0)
                {
                    if (player.teleportTimer > 0)
                    {
                        player.teleportTimer--;
                    }
                }
                else
                {
                    player.teleportTimer++;
                }
            }
            else
            {
                this.teleporterExitButtons[playerIndex] = 0;
                if (player.teleportTimer > 0)
                {
                    player.teleportTimer--;
                }
            }
        }

        for (int i = firstNewTeleportingPlayer; i < this.teleportingPlayers.Count; i++)
        {
            this.actors.Remove(this.teleportingPlayers[i].player);
            updateContext.players.RemoveUnorderedWithReferenceEquality(this.teleportingPlayers[i].player);
        }

        for (int i = firstNewTeleportingActor; i < this.teleportingActors.Count; i++)
        {
            this.actors.Remove(this.teleportingActors[i].actor);
        }

        if (updateContext.players.Count == 0
            && !this.currentLevelBehaviour.NoPlayers
            && (!this.currentLevelBehaviour.IsArena || this.currentLevelBehaviour is Trial)
            && !(this.currentLevelBehaviour is EmptyRoom)
            && !this.fixedLevel)
        {
            string lastLevelName = null;
            foreach (KeyValuePair<string, Level> entry in updateContext.Definitions.levels)
            {
                if (ReferenceEquals(this.storyProgress.lastLevel, entry.Value))
                {
                    lastLevelName = entry.Key;
                    break;
                }
            }

            this.pendingLevelTeleport = new Teleporter { TargetLevel = lastLevelName, targetSpawn = this.storyProgress.lastLevelTargetSpawn };
            this.teleportTimer = 0;

            // go where most of the players went
            int bestCount = 0;
            for (int i = 0; i < this.teleportingPlayers.Count; i++)
            {
                Teleporter teleporter = this.teleportingPlayers[i].teleporter;
                if (teleporter != null)
                {
                    int count = 1;
                    for (int j = i + 1; j < this.teleportingPlayers.Count; j++)
                    {
                        if (ReferenceEquals(teleporter, this.teleportingPlayers[j].teleporter))
                        {
                            count++;
                        }
                    }

                    if (count > bestCount)
                    {
                        this.pendingLevelTeleport = teleporter;
                        this.teleportTimer = 0;
                        bestCount = count;
                    }
                }
            }
        }
    }
}

private static byte ToTeleporterButtons(InputState inputState)
{
    return (byte)((uint)inputState & 15);
}

private static byte ToTeleporterButtonsInverse(InputState inputState)
{
    uint bits = ToTeleporterButtons(inputState);
    return (byte)(((bits & 5u) << 1) | ((bits & 10u) >> 1));
}

public Teleporter TryGetEligibleTeleportForAmbulator(Ambulator ambulator, UpdateContext updateContext)
{
    if (ambulator.IncomingConnection != null)
    {
        return null;
    }

    if (updateContext.physics.GetStackParent(ambulator) != null)
    {
        return null;
    }

    CombatController combatController = ambulator.controller as CombatController;
    if (combatController != null && !this.currentLevelBehaviour.HasStoryController(ambulator) && !combatController.AllowTeleport)
    {
        return null;
    }

    bool insideTeleporter = false;
    foreach (Teleporter teleporter in this.currentLevel.teleporters)
    {
        if (teleporter.Contains(ambulator))
        {
            insideTeleporter = true;
            if (this.currentLevelBehaviour.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext))
            {
                return teleporter;
            }
        }
    }

    if (!insideTeleporter)
    {
        ambulator.neverLeftTeleport = false;
    }

    return null;
}

public Teleporter TryGetEligibleTeleportForPlayer(Character player, UpdateContext updateContext)
{
    Teleporter result = null;

    if (player.IncomingConnection == null
        && updateContext.physics.GetStackParent(player) == null
        && !((PlayerController)player.controller).teleportLock)
    {
        foreach (Teleporter teleporter in this.currentLevel.teleporters)
        {
            if (teleporter.Contains(player) && this.currentLevelBehaviour.PlayerWantsToTeleport(player, teleporter, updateContext))
            {
                result = teleporter;
                break;
            }
        }
    }

    return result;
}

[System.Diagnostics.Conditional("DEBUG")]
private void DebugValidatePlayers()
{
}
#endregion

//
// Player groups
//

private byte playerJoinLeaveBits; // each player joins and leaves multiple times, so this isn't part of command state

// if bits 0,1,2,3 are set then player 2 can play with 1 and 3 but not 4 -- each player gets a bit set for every player grouped with it
// the bit for player 2 is set in bits 0,1,2,3
// the bits for player 1 and 3 are set in player 2's group
private ushort allPlayerGroupBits;

private const uint _playerBitsMask = 15u;

public uint GetGroupedPlayers(int playerIndex)
{
    return (uint)allPlayerGroupBits >> playerIndex * 4 & _playerBitsMask;
}

public int GetNextGroupedPlayer(int playerIndex)
{
    uint groupBits = GetGroupedPlayers(playerIndex);

    for (int i = 1; i < 4; ++i)
    {
        int index = (playerIndex + i) % 4;

        if (0 != ((int)groupBits & (1 << index)))
        {
            return index;
        }
    }

    return playerIndex;
}

public int GetPreviousGroupedPlayer(int playerIndex)
{
    uint groupBits = GetGroupedPlayers(playerIndex);

    for (int i = 1; i < 4; ++i)
    {
        int index = (playerIndex + 4 - i) % 4;

        if (0 != ((int)groupBits & (1 << index)))
        {
            return index;
        }
    }

    return playerIndex;
}

private void JoinPlayerGroup(int playerIndex, uint groupBits)
{
    // only join other players who are in this session
    groupBits &= this.playerJoinLeaveBits;

    uint bits = this.allPlayerGroupBits;

    // add my bit in each of my member's groups
    for (int i = 0; i < 4; ++i)
    {
        if (0 != ((int)groupBits & (1 << i)))
        {
            bits |= (uint)(1 << i * 4 + playerIndex);
        }
    }

    // set my group bits
    bits |= groupBits << playerIndex * 4;

    this.allPlayerGroupBits = (ushort)bits;
}

private void LeavePlayerGroup(int playerIndex)
{
    uint playerBits = (uint)(1 << playerIndex); // 1,2,4,...
    playerBits |= playerBits << 4; // 0x11u, 0x22u, ...
    playerBits |= playerBits << 8; // now 0x1111u, 0x2222u, 0x4444u, ...

    uint bits = this.allPlayerGroupBits;

    // clear my bit in anyone else's group
    bits &= ~playerBits;

    // clear my group bits
    bits &= ~(_playerBitsMask << (playerIndex * 4));

    this.allPlayerGroupBits = (ushort)bits;
}

public bool IsPlayerPaused(int playerIndex)
{
    return 0 != (this.playerPauseBits & (1 << playerIndex));
}

public void PlayerJoin(int playerIndex, string playerName, uint playerGroupBits, UpdateContext updateContext, UnlockCollection unlockCollection, CharacterType characterType, UnsanitizedSkinIndex skinIndex)
{
    this.gamerNames[playerIndex] = playerName;

    this.playerJoinLeaveBits |= (byte)(1 << playerIndex);
    this.JoinPlayerGroup(playerIndex, playerGroupBits);

    // if the player joins a group that is paused, the whole group stays paused
    uint joiningPlayerGroupBits = this.GetGroupedPlayers(playerIndex);
    if ((joiningPlayerGroupBits & this.playerPauseBits) != 0)
    {
        this.playerPauseBits |= (byte)joiningPlayerGroupBits;
    }

    // copy unlock collection from previous players in the group
    if (joiningPlayerGroupBits != (1 << playerIndex))
    {
        var otherPlayerIndex = this.GetPreviousGroupedPlayer(playerIndex);
        PlayerController otherPlayerController = this.GetPlayerController(otherPlayerIndex);
        unlockCollection = otherPlayerController.unlockCollection;
    }

    if (unlockCollection == null)
    {
        unlockCollection = new UnlockCollection();
    }

    unlockCollection.UnlockDefaultHeros();

    ulong unlockAvailabilityMask = UnlockCollection.GetMaskFor((currentLevelBehaviour != null && currentLevelBehaviour.IsArena), storyProgress.Act == 0, storyProgress.wonAndResetStory, unlockCollection.HasExclusiveKunioAndRiki);
    if (!unlockCollection.IsAvailable(characterType, unlockAvailabilityMask))
    {
        characterType = unlockCollection.GetRandomAvailable(updateContext.random, unlockAvailabilityMask);
    }

    Character player = CreateCharacterCache.CreateCharacter(this.definitions.GetAnimationSet(characterType, skinIndex));
    player.SetState<Ambulator.IdleState>(updateContext);

    this.ApplyPlayerName(player, playerIndex);

    PlayerController controller = new PlayerController((byte)playerIndex, unlockCollection);
    player.controller = controller;
    player.team = Team.Good;

    if (this.currentLevel == null || this.currentLevelBehaviour.NoPlayers)
    {
        this.purgatory.Add(player);
    }
    else
    {
        player.position = GetPlayerSpawnPosition(playerIndex, null);
        player.PositionWasSetExternally(updateContext, true);
        controller.LastSafeRespawnPosition = player.position;

        this.actors.Add(player);
        updateContext.players.Add(player);
    }

    controller.CopyDataFromUnlock(player, this.GetAllPlayers(true));

    if(currentLevelBehaviour != null) currentLevelBehaviour.PlayerDidJoin(updateContext, playerIndex);
}

public void PlayerLeave(int playerIndex, UpdateContext updateContext)
{
    if ((this.playerJoinLeaveBits & (1 << playerIndex)) == 0)
    {
        // player already not in game
        return;
    }

    this.gamerNames[playerIndex] = null;

    if(currentLevelBehaviour != null) currentLevelBehaviour.PlayerDidLeave(updateContext, playerIndex);

    {
        for (int j = this.pauseMenus.Count - 1; j >= 0; --j)
        {
            if (this.pauseMenus[j].playerInControl.playerIndex == playerIndex)
            {
                uint groupBits = this.GetGroupedPlayers(playerIndex);
                this.playerPauseBits &= (byte)~groupBits;
                this.pauseMenus.RemoveAt(j);
            }
            else if (this.pauseMenus[j].playerInFocus.playerIndex == playerIndex)
            {
                // someone else still focused and being controlled
                this.pauseMenus[j].playerInFocus = this.pauseMenus[j].playerInControl;
            }
        }

        this.playerJoinLeaveBits &= (byte)~(1 << playerIndex);
        this.playerPauseBits &= this.playerJoinLeaveBits; // in case anyone was paused in a group with the leaving player
        this.LeavePlayerGroup(playerIndex);
    }

    for (int i = 0; i < actors.Count; i++)
    {
        if (actors[i].GetPlayerIndex() == playerIndex)
        {
            actors[i].ExternalBreakIncomingConnection(updateContext);
            actors[i].ExternalBreakOutgoingConnection(updateContext);
            updateContext.players.Remove((Character)actors[i]);
            this.actors.RemoveAt(i);
            return;
        }
    }

    for (int i = 0; i < purgatory.Count; i++)
    {
        if (purgatory[i].GetPlayerIndex() == playerIndex)
        {
            purgatory.RemoveAt(i);
            return;
        }
    }

    for (int i = 0; i < teleportingPlayers.Count; i++)
    {
        if (this.teleportingPlayers[i].ownerPlayerIndex == playerIndex)
        {
            byte newOwnerPlayerIndex = ((PlayerController)this.teleportingPlayers[i].player.controller).playerIndex;
            if (newOwnerPlayerIndex != playerIndex)
            {
                var teleportingInfo = this.teleportingPlayers[i];
                teleportingInfo.ownerPlayerIndex = newOwnerPlayerIndex;
                this.teleportingPlayers[i] = teleportingInfo;
                this.teleportingPlayers[i].player.ExternalBreakIncomingConnection(updateContext);
            }
        }
    }

    for (int i = 0; i < teleportingActors.Count; )
    {
        if (teleportingActors[i].ownerPlayerIndex == playerIndex)
        {
            teleportingActors.RemoveAtUnordered(i);
        }
        else
        {
            i++;
        }
    }

    for (int i = 0; i < teleportingPlayers.Count; i++)
    {
        if (this.teleportingPlayers[i].player.GetPlayerIndex() == playerIndex)
        {
            this.teleportingPlayers[i].player.ExternalBreakIncomingConnection(updateContext);
            this.teleportingPlayers.RemoveAt(i);
            return;
        }
    }
}

/// <summary>
/// Used to restore players from the save game.
/// </summary>
public void SetPlayerPosition(UpdateContext updateContext, int i, Position position)
{
    Character player = updateContext.GetPlayerByIndex(i);
    if (player != null)
    {
        player.position = position;
        player.PositionWasSetExternally(updateContext, true);
    }
}

public void ApplyPlayerName(Character character, int playerIndex)
{
    if (this.networkedGame && this.gamerNames[playerIndex] != null)
    {
        character.Name = this.gamerNames[playerIndex];
    }
    else
    {
        character.Name = this.GetCustomName(character.Type);
    }
}

/// <summary>
/// Called when a player changes the character they are playing.
/// </summary>
public void ChangePlayer(UpdateContext updateContext, int playerIndex, AnimationSet newAnimationSet)
{
    Character oldPlayer = this.GetPlayerIncludeInactive(playerIndex);
    if (oldPlayer == null)
    {
        return;
    }

    oldPlayer.ExternalBreakIncomingConnection(updateContext);
    oldPlayer.ExternalBreakOutgoingConnection(updateContext);

    PlayerController oldController = (PlayerController)oldPlayer.controller;
    oldController.CopyDataToUnlock(oldPlayer);

    Character player = CreateCharacterCache.CreateCharacter(newAnimationSet);
    player.SetState<Ambulator.IdleState>(updateContext);
    player.team = oldPlayer.team;
    player.position = oldPlayer.position;
    player.facingLeft = oldPlayer.facingLeft;
    player.PositionWasSetExternally(updateContext, true);

    player.controller = oldController;
    this.ApplyPlayerName(player, playerIndex);

    this.ReplacePlayer(updateContext, oldPlayer, player);

    EnumerablePlayers players = this.GetAllPlayers(true);

    oldController.CopyDataFromUnlock(player, players);

    oldController.unlockCollection.MergeBackpacksFor(oldPlayer.Type, players);

    // a Calvin starts mounted in a mighty lifter if there isn't one in the level
    if (player is Calvin)
    {
        bool foundMightyLifter = false;
        foreach (Actor actor in this.actors)
        {
            if (actor is MightyLifter)
            {
                foundMightyLifter = true;
                break;
            }
        }

        if (!foundMightyLifter)
        {
            ((Calvin)player).inLifter = true;
            ((Calvin)player).SetState<Calvin.MountState>(updateContext);
            ((Calvin)player).lifterStamina = ((Calvin)player).GetMightyLifterMaxStamina(updateContext);
        }
    }
}

public void UnlockForEveryone(CharacterType type)
{
    EnumerablePlayers players = this.GetAllPlayers(true);

    foreach (Character player in players)
    {
        PlayerController controller = (PlayerController)player.controller;
        controller.unlockCollection.Unlock(type);
    }
}

public void UnlockForEveryoneWithStatsBoost(CharacterType type)
{
    if (!type.IsHero())
    {
        UnlockForEveryone(type);
        return;
    }

    EnumerablePlayers players = this.GetAllPlayers(true);

    foreach (Character player in players)
    {
        PlayerController controller = (PlayerController)player.controller;
        controller.CopyDataToUnlock(player);
    }

    foreach (Character player in players)
    {
        PlayerController controller = (PlayerController)player.controller;
        controller.unlockCollection.UnlockWithStatsBoost(type);
    }
}

public ulong GetUnlockedForAnyoneBits()
{
    EnumerablePlayers players = this.GetAllPlayers(true);

    ulong result = 0UL;

    foreach (Character player in players)
    {
        PlayerController controller = (PlayerController)player.controller;
        result |= controller.unlockCollection.GetUnlockBits();
    }

    if ((result & 0x8000000000000000UL) == 0)
    {
        result &= ~0x110UL;
    }

    return result;
}

/// <summary>
/// Gets all players in the level, and with includeInactive also killed players and players in teleporters.
/// </summary>
public EnumerablePlayers GetAllPlayers(bool includeInactive = false)
{
    EnumerablePlayers result = default(EnumerablePlayers);

    foreach (Actor a in this.actors)
    {
        int index = a.GetPlayerIndex();
        if (index != -1)
        {
            result[index] = (Character)a;
        }
    }

    if (includeInactive)
    {
        foreach (Character p in this.purgatory)
        {
            int index = p.GetPlayerIndex();
            result[index] = p;
        }
        foreach (TeleportedPlayerInfo p in this.teleportingPlayers)
        {
            int index = p.player.GetPlayerIndex();
            result[index] = p.player;
        }
    }

    return result;
}

private void ReplacePlayer(UpdateContext updateContext, Character oldPlayer, Character newPlayer)
{
    if (oldPlayer == newPlayer)
    {
        return;
    }

    int index = this.actors.IndexOf(oldPlayer);
    if (index != -1)
    {
        this.actors[index] = newPlayer;

        int i = updateContext.players.IndexOf(oldPlayer);
        if (i != -1)
        {
            updateContext.players[i] = newPlayer;
        }

        return;
    }

    index = this.purgatory.IndexOf(oldPlayer);
    if (index != -1)
    {
        this.purgatory[index] = newPlayer;

        int i = updateContext.players.IndexOf(oldPlayer);
        if (i != -1)
        {
            updateContext.players[i] = newPlayer;
        }

        return;
    }

    for (int i = 0; i < this.teleportingPlayers.Count; i++)
    {
        TeleportedPlayerInfo info = this.teleportingPlayers[i];
        if (info.player == oldPlayer)
        {
            info.player = newPlayer;
        }

        this.teleportingPlayers[i] = info;
    }
}

public Character GetPlayer(int playerIndex)
{
    for (int i = 0; i < actors.Count; i++)
    {
        if (actors[i] is Character)
        {
            Character p = (Character)actors[i];
            if (p.controller is PlayerController)
            {
                PlayerController controller = (PlayerController)p.controller;
                if (controller.playerIndex == playerIndex)
                {
                    return p;
                }
            }
        }
    }

    return null;
}

public Character GetPlayerIncludeInactive(int playerIndex)
{
    for (int i = 0; i < actors.Count; i++)
    {
        if (actors[i] is Character)
        {
            Character p = (Character)actors[i];
            if (p.controller is PlayerController)
            {
                PlayerController controller = (PlayerController)p.controller;
                if (controller.playerIndex == playerIndex)
                {
                    return p;
                }
            }
        }
    }

    for (int i = 0; i < purgatory.Count; i++)
    {
        PlayerController controller = (PlayerController)purgatory[i].controller;
        if (controller.playerIndex == playerIndex)
        {
            return purgatory[i];
        }
    }

    for (int i = 0; i < teleportingPlayers.Count; i++)
    {
        PlayerController controller = (PlayerController)this.teleportingPlayers[i].player.controller;
        if (controller.playerIndex == playerIndex)
        {
            return this.teleportingPlayers[i].player;
        }
    }

    return null;
}

public PlayerController GetPlayerController(int playerIndex)
{
    for (int i = 0; i < actors.Count; i++)
    {
        PlayerController controller = actors[i].GetPlayerController();
        if (controller != null && controller.playerIndex == playerIndex)
        {
            return controller;
        }
    }

    for (int i = 0; i < purgatory.Count; i++)
    {
        PlayerController controller = purgatory[i].GetPlayerController();
        if (controller != null && controller.playerIndex == playerIndex)
        {
            return controller;
        }
    }

    for (int i = 0; i < teleportingPlayers.Count; i++)
    {
        PlayerController controller = this.teleportingPlayers[i].player.GetPlayerController();
        if (controller != null && controller.playerIndex == playerIndex)
        {
            return controller;
        }
    }

    return null;
}

private void HelperFillUpdateContext(UpdateContext updateContext, MultiInputState lastInput, MultiInputState currentInput, bool firstTimeSimulated)
{
    updateContext.Reset();

    updateContext.SetFirstTimeSimulated(firstTimeSimulated);

    updateContext.GameState = this;
    updateContext.random = this.random;

    for (int i = 0; i < 4; ++i)
    {
        updateContext.AllPlayerInputs[i] = new PlayerInput(
            lastInput[i] & ~this.inputLatchOff[i],
            currentInput[i] & ~this.inputLatchOff[i]);
    }

    SetupStaticPhysicsForLevel(updateContext);

    foreach (Actor actor in actors)
    {
        actor.RegisterPhysics(updateContext);
    }

    EnumerablePlayers allPlayers = this.GetAllPlayers();
    foreach (Character character in allPlayers)
    {
        updateContext.players.Add(character);
    }

#if DEBUG
    this.DebugValidatePlayers();
#endif
}

private void SetupStaticPhysicsForLevel(UpdateContext updateContext)
{
    if (this.currentLevel != null)
    {
        updateContext.physics.SetLevel(this.currentLevel.levelAnimation);

        int startIndex = this.currentLevel.backgroundShimsEndIndex > -1 ? this.currentLevel.backgroundShimsEndIndex : 0;
        int endIndex = this.currentLevel.foregroundShimsStartIndex > -1 ? this.currentLevel.foregroundShimsStartIndex : this.currentLevel.shims.Count;
        for (int i = startIndex; i < endIndex; i++)
        {
            Shim shim = this.currentLevel.shims[i];
            if (shim.AnimationSet.Heightmap != null)
            {
                updateContext.physics.AddStatic(
                    shim,
                    new HeightmapView(
                        shim.AnimationSet.Heightmap,
                        shim.Position,
                        shim.FacingLeft));
            }
        }
    }

}

public void FillUpdateContext(UpdateContext updateContext, MultiInputState currentInput, bool firstTimeSimulated)
{
    this.HelperFillUpdateContext(updateContext, this.lastRawInput, currentInput, firstTimeSimulated);
}

public void FillUpdateContextNoInput(UpdateContext updateContext, bool firstTimeSimulated)
{
    this.HelperFillUpdateContext(updateContext, this.lastRawInput, this.lastRawInput, firstTimeSimulated);
}
public int frameCounter;
public MultiInputState lastRawInput;
private MultiInputState inputLatchOff;
public static readonly InputState inputsThatLatchOff =
            ~(PlayerButton.Left.AsInput()
                | PlayerButton.Right.AsInput()
                | PlayerButton.Up.AsInput()
                | PlayerButton.Down.AsInput()
                | PlayerButton.InLocalUI.AsInput()
                | PlayerButton.LostFocus.AsInput());

public bool SimulationPausedByPlayers { get; private set; }

public void UnpausePlayer(UpdateContext updateContext, int playerIndex)
{
    uint groupBits = this.GetGroupedPlayers(playerIndex);
    this.playerPauseBits &= (byte)~groupBits;

    this.ClearPauseMenuForGroup(updateContext, groupBits);
}

private void ClearPauseMenuForGroup(UpdateContext updateContext, uint groupBits)
{
    bool foundMenu = false;
    for (int i = updateContext.GameState.pauseMenus.Count - 1; i >= 0; --i)
    {
        PauseMenu pauseMenu = updateContext.GameState.pauseMenus[i];
        PlayerController playerBeingControlled = pauseMenu.playerInControl;

        if (0 != ((int)groupBits & (1 << playerBeingControlled.playerIndex)) && pauseMenu.gameMenu != null)
        {
            foundMenu = true;
            updateContext.GameState.pauseMenus.RemoveAt(i);
        }
    }

    if (foundMenu)
    {
        this.SetInputLatchOff(updateContext, groupBits);
    }
}

/// <returns>true if we did exit</returns>
private bool TryExitSubMenuForGroup(UpdateContext updateContext, uint groupBits)
{
    var didMenuNavigation = false;

    foreach (var pauseMenu in updateContext.GameState.pauseMenus)
    {
        var playerBeingControlled = pauseMenu.playerInControl;

        if (0 != ((int)groupBits & (1 << playerBeingControlled.playerIndex)))
        {
            if (pauseMenu.gameMenu != null)
            {
                if (pauseMenu.IsModalActive)
                {
                    pauseMenu.SetModalDismissed();
                    this.SetInputLatchOff(updateContext, groupBits);
                    return true;
                }

                if (pauseMenu.gameMenu.host is UI.ISubMenu subMenu && subMenu.IsActive)
                {
                    subMenu.ExitToParentMenu(updateContext, updateContext);
                    didMenuNavigation = true;
                }
            }
        }
    }

    if (updateContext.GameState.currentLevelBehaviour is MenuLevel menuLevel && menuLevel.gameMenu != null && menuLevel.gameMenu.host != null)
    {
        if (menuLevel.gameMenu.host is UI.ISubMenu && ((UI.ISubMenu)menuLevel.gameMenu.host).IsActive)
        {
            ((UI.ISubMenu)menuLevel.gameMenu.host).ExitToParentMenu(updateContext, updateContext);
            didMenuNavigation = true;
        }
    }

    if (didMenuNavigation)
    {
        this.SetInputLatchOff(updateContext, groupBits);
    }

    return didMenuNavigation;
}

[System.Diagnostics.Conditional("DEBUG")]
public void DebugValidatePauseMenus()
{
}

public PauseMenu GetPauseMenuControlledBy(PlayerController controller)
{
    foreach (PauseMenu menu in this.pauseMenus)
    {
        if (menu.playerInControl == controller)
        {
            return menu;
        }
    }

    foreach (PauseMenu menu in this.pauseMenus)
    {
        if (menu.playerInControl != null && menu.playerInControl.playerIndex == controller.playerIndex)
        {
            return menu;
        }
    }

    return null;
}

public UI.GameMenu GetFirstLocalGameMenu(int localPlayerBits)
{
    foreach (var pauseMenu in this.pauseMenus)
    {
        if ((localPlayerBits & (1 << pauseMenu.playerInControl.playerIndex)) != 0)
        {
            return pauseMenu.gameMenu;
        }
    }

    return null;
}

public void SetInputLatchOff(UpdateContext updateContext, uint playerBits = 0xffffffffu)
{
    if ((playerBits & 0x1u) != 0u)
    {
        this.inputLatchOff.Player1 = inputsThatLatchOff;
        updateContext.AllPlayerInputs[0].current &= ~inputsThatLatchOff;
        updateContext.AllPlayerInputs[0].last &= ~inputsThatLatchOff;
    }

    if ((playerBits & 0x2u) != 0u)
    {
        this.inputLatchOff.Player2 = inputsThatLatchOff;
        updateContext.AllPlayerInputs[1].current &= ~inputsThatLatchOff;
        updateContext.AllPlayerInputs[1].last &= ~inputsThatLatchOff;
    }

    if ((playerBits & 0x4u) != 0u)
    {
        this.inputLatchOff.Player3 = inputsThatLatchOff;
        updateContext.AllPlayerInputs[2].current &= ~inputsThatLatchOff;
        updateContext.AllPlayerInputs[2].last &= ~inputsThatLatchOff;
    }
    if ((playerBits & 0x8u) != 0u)
    {
        this.inputLatchOff.Player4 = inputsThatLatchOff;
        updateContext.AllPlayerInputs[3].current &= ~inputsThatLatchOff;
        updateContext.AllPlayerInputs[3].last &= ~inputsThatLatchOff;
    }
    updateContext.input.current &= ~inputsThatLatchOff;
    updateContext.input.last &= ~inputsThatLatchOff;
}

private byte playerPauseBits;
public bool coachShouldTrigger;
public byte rumbleCountdownTime;
public const byte rumbleDecayTime = 60;
public byte thumpCountdownTime;
public const byte thumpDecayTime = 10;
public static bool debugGroundShakeOnLanding;

public IFullScreenEffect fullScreenEffect;
public bool dialogPause;

public void Update(UpdateContext updateContext, MultiInputState currentRawInput)
{
    if (this.playerJoinLeaveBits == 0 && !this.fixedLevel)
    {
        // the game hasn't started yet
        return;
    }

    // latched inputs stay off until they are released
    this.inputLatchOff.Player1 &= (currentRawInput.Player1 | this.lastRawInput.Player1);
    this.inputLatchOff.Player2 &= (currentRawInput.Player2 | this.lastRawInput.Player2);
    this.inputLatchOff.Player3 &= (currentRawInput.Player3 | this.lastRawInput.Player3);
    this.inputLatchOff.Player4 &= (currentRawInput.Player4 | this.lastRawInput.Player4);

    EnumerablePlayers players = this.GetAllPlayers(true);

    InputState anyInvalidationTrigger =
           PlayerButton.LostFocus.AsInput()
           | PlayerButton.InLocalUI.AsInput();

    uint playersLosingFocus = 0;
    uint playersStartedPausing = 0;

    for (int i = 0; i < 4; ++i)
    {
        if (0 != (this.playerJoinLeaveBits & (1 << i)))
        {
            if (0 != (currentRawInput[i] & anyInvalidationTrigger))
            {
                playersLosingFocus |= (uint)(1 << i);
                currentRawInput[i] &= ~inputsThatLatchOff;
                updateContext.AllPlayerInputs[i].current &= ~inputsThatLatchOff;
                updateContext.AllPlayerInputs[i].last &= ~inputsThatLatchOff;
                this.inputLatchOff[i] = inputsThatLatchOff;
            }
            else if (0 == (playersStartedPausing & (1 << i)) && updateContext.AllPlayerInputs[i].WentDown(PlayerButton.Start) && !updateContext.AllPlayerInputs[i].IsDown(PlayerButton.Back))
            {
                bool opening = 0 == (this.playerPauseBits & (1 << i));

                uint groupBits = this.GetGroupedPlayers(i);

                playersStartedPausing |= groupBits; // so the group toggles only once this frame

                // start backs out of a sub menu before it toggles the pause menu
                if (!(currentLevelBehaviour is MenuLevel)&&!this.TryExitSubMenuForGroup(updateContext, groupBits))
                {
                if (opening)
                {
                    this.playerPauseBits |= (byte)groupBits;

                    var player = (PlayerController)players[i].controller;
                        PauseMenu pauseMenu = GetPauseMenuControlledBy(player);
                        if (pauseMenu == null)
                        {
                            this.pauseMenus.Add(pauseMenu = new PauseMenu(player, player));
                        }
                        pauseMenu.ShowPauseMenu(updateContext, players[i]);
                    }
                else
                {
                    this.playerPauseBits &= (byte)~groupBits;
                    this.ClearPauseMenuForGroup(updateContext, groupBits);
                }
            }
        }
    }
    }

    this.UpdateMenuPreSkips(updateContext, players);

    this.SimulationPausedByPlayers = this.playerJoinLeaveBits != 0 && (playersLosingFocus | this.playerPauseBits) == this.playerJoinLeaveBits;

    bool pendingTick = this.HasPendingTeleport || (teleportTimer < 0 && teleportTimer > -58 && !(currentLevelBehaviour is MenuLevel));

    if (!this.SimulationPausedByPlayers)
    {
        if (dialogPause)
        {
            if (currentLevelBehaviour.popupMenu != null)
            {
                currentLevelBehaviour.PopUpTick(updateContext);
            }
           
            if (dialogPause)
            {
                this.UpdateTeleportationTimerOnly(updateContext);
                this.lastRawInput = currentRawInput;
                return;
            }

            this.SetInputLatchOff(updateContext);
        }
        else if (pendingTick)
        {
            if (currentLevelBehaviour.popupMenu != null)
            {
                currentLevelBehaviour.PopUpTick(updateContext);
            }
            
            this.UpdateTeleportation(updateContext);
            this.lastRawInput = currentRawInput;
            return;
        }
        
        bool keepOnly = false;

        foreach (Actor actor in this.actors)
        {
             if (actor is IPauseTheWorld || actor.CurrentState is IPauseTheWorld)
            {
                keepOnly = true;
                break;
            }
        }

        if (keepOnly)
        {
            this.ScreenShakeTick(updateContext);

            for (int i = 0; i < this.actors.Count; i++)
            {
                if (actors[i] is IPauseTheWorld ||
                    actors[i].CurrentState is IPauseTheWorld)
                {
                    actors[i].Update(updateContext);
                }
            }
            
            this.UpdateRemovals(updateContext);
        }
        else
        {
            // PauseStunnedState on paused players
            for (int i = 0; i < updateContext.players.Count; ++i)
            {
                Character player = updateContext.players[i];
                if (0 != (this.playerPauseBits & (1 << ((PlayerController)player.controller).playerIndex)))
                {
                    if (player.CurrentState is Ambulator.IdleState)
                    {
                        player.SetState<Character.PauseStunnedState>(updateContext);
                    }
                }
                else
                {
                    if (player.CurrentState is Character.PauseStunnedState)
                    {
                        player.GoToGeneralState(updateContext);
                    }
                }
            }

            this.ScreenShakeTick(updateContext);

            string cue = this.backgroundPlayer.CueThisTick();
            if (!String.IsNullOrWhiteSpace(cue))
            {
                updateContext.PlayCueGlobal(cue, null);
            }

            this.backgroundPlayer.Tick();

            for (int i = 0; i < this.actors.Count; i++)
            {
                updateContext.initialAnimationStates.Add(actors[i].currentAnimation);
            }

            CombatController.UpdateGlobalAI(updateContext);

            this.WantedTick(updateContext);

            this.CoachTick(updateContext);

            this.currentLevelBehaviour.BeforeUpdate(updateContext);

            for (int i = 0; i < this.actors.Count; i++)
            {
                updateContext.activeActorIndex = i;
                actors[i].Update(updateContext);
                updateContext.input = default(PlayerInput);
            }
            updateContext.activeActorIndex = -1;

            this.currentLevelBehaviour.AfterUpdate(updateContext);

            int previousStackDepth = updateContext.physics.GetGlobalMaximumStackDepth();

            updateContext.physics.ProcessStackedMotion(updateContext);
            updateContext.physics.DoSeparation(updateContext);

            foreach (var stuckObject in updateContext.physics.stuckObjects)
            {
                updateContext.Destroy(stuckObject);
            }

            if (updateContext.achievementTracker != null)
            {
                updateContext.achievementTracker.RegisterStackedObjectHeight(previousStackDepth + 1);
            }

            this.currentLevelBehaviour.StoryTick(updateContext);
            this.storyProgress.clock.Tick(updateContext);

            this.UpdateShims(updateContext);

            for (int i = updateContext.GameState.damageEvents.Count - 1; i >= 0; --i)
            {
                DamageEvent script = updateContext.GameState.damageEvents[i];
                if (this.frameCounter % 2 == 0)
                {
                    script.duration++;
                }

                if (script.duration > 15)
                {
                    updateContext.GameState.damageEvents.Remove(script);
                }
            }

            this.dialogue.Tick(updateContext, this.typeSpeed);

            foreach (Actor spawning in updateContext.deferredSpawn)
            {
                this.actors.Add(spawning);
            }

            this.UpdateNPCTeleportOut(updateContext);

            this.UpdateRemovals(updateContext);

            this.UpdateTeleportation(updateContext);

            this.UpdateScramble();

            this.frameCounter++;
        }
    }

    this.lastRawInput = currentRawInput;
}

private void UpdateMenuPreSkips(UpdateContext updateContext, EnumerablePlayers allPlayers)
{
    foreach (Character player in allPlayers)
    {
        PlayerController controller = (PlayerController)player.controller;
        updateContext.input = updateContext.AllPlayerInputs[controller.playerIndex];
        PauseMenu pauseMenu = this.GetPauseMenuControlledBy(controller);
        if (pauseMenu != null)
        {
            if (pauseMenu.gameMenu != null && updateContext.input.WentUp(PlayerButton.InLocalUI))
            {
                pauseMenu.gameMenu.ResetSelectedItemIndex();
            }

            pauseMenu.GameUpdatePauseMenu(updateContext);
        }
    }

    updateContext.input = default(PlayerInput);
}

private void ScreenShakeTick(UpdateContext updateContext)
{
    if (this.rumbleCountdownTime > 0)
        this.rumbleCountdownTime--;
    if (this.thumpCountdownTime > 0)
        this.thumpCountdownTime--;

    if (DevKey.WentDown(DevModes.Gameplay, Keys.V, Modifiers.Ctrl, "Simulate ground thump"))
    {
        updateContext.GroundThumpScreenShake();
    }

    DevKey.Toggle(DevModes.Gameplay, Keys.V, Modifiers.Shift, "Ground shake on landings", ref IXNOLIXGameState.debugGroundShakeOnLanding);
}

private void UpdateRemovals(UpdateContext updateContext)
{
    // Remove actors being removed this Update
    if (updateContext.actorsToRemove.Count != 0)
    {
        // You can't remove actors while iterating over actors
        foreach (Actor rip in updateContext.actorsToRemove)
        {
            rip.ExternalBreakIncomingConnection(updateContext);
            rip.ExternalBreakOutgoingConnection(updateContext);
        }

        foreach (Actor actor in updateContext.actorsToRemove)
        {
            this.actors.Remove(actor);
        }

        foreach (Actor actor in updateContext.actorsToRemove)
        {
            Character player = actor.AsPlayer;
            if (player != null)
            {
                this.purgatory.Add(player);
                updateContext.players.Remove(player);
            }
        }

        foreach (Actor actor in updateContext.actorsToRemove)
        {
            if (actor is Ambulator ambulator)
            {
                this.currentLevelBehaviour.storyControllers.Remove(ambulator);
            }
        }
    }
}

public void CoachTick(UpdateContext updateContext)
{
    if (updateContext.GameState.currentLevelBehaviour.IsArena)
    {
        return;
    }

    for (int i = 0; i < updateContext.players.Count; i++)
    {
        var player = updateContext.players[i];
        if (player.stamina > 0 || player.IsDefeated)
        {
            // still going, or completely dead
            this.playerDowned[i] = false;
        }
        else
        {
            bool wasDying = this.playerDowned[i];
            this.playerDowned[i] = player.CurrentState is Character.IAmDowned;

            if (this.playerDowned[i] && !wasDying)
            {
                this.coachShouldTrigger = updateContext.random.NextBoolean(1);

                if (!this.coachShouldTrigger)
                {
                    return; // only do the failed roll once
                }

                foreach (var actor in actors)
                {
                    // don't talk if a Boss is present
                    if (actor is Character character && character.IsBoss)
                    {
                        return;
                    }
                }

                this.dialogue.Clear();
                this.dialogue.Add(new Dialogue
                {
                    name = updateContext.GetSingleStringUppercase(new TagSet(new[] { Symbols.CoachGetUp, Symbols.Name })),
                    line = updateContext.GetRandomString(Symbols.CoachGetUp),
                    ignoreIfLineLastSpoken = false,
                    expires = true,
                });
            }
        }
    }
}

private void UpdateShims(UpdateContext updateContext)
{
    if (this.currentLevel != null)
    {
        for (int i = 0; i < this.currentLevel.shims.Count; i++)
        {
            Shim shim = this.currentLevel.shims[i];
            if (shim.animationNumber > -1)
            {
                this.ShimTick(shim);
            }
        }
    }
}

private void ShimTick(Shim shim)
{
    int frame = shimAnimationFrames[shim.animationNumber];
    int tick = shimAnimationTicks[shim.animationNumber];

    tick++;

    Animation animation = shim.AnimationSet.DefaultAnimation;

    int delay = animation.Frames[frame].delay;
    if (delay > 0 && tick >= delay)
    {
        tick = 0;
        frame++;
        if (frame >= animation.FrameCount)
        {
            if (animation.isLooped)
            {
                frame = 0;
            }
            else
            {
                frame = animation.FrameCount - 1;
                tick = animation.Frames[frame].delay;
            }
        }
    }

    shimAnimationFrames[shim.animationNumber] = frame;
    shimAnimationTicks[shim.animationNumber] = tick;
}

[System.Diagnostics.Conditional("DEBUG")]
private void ValidateConnections()
{
}

[System.ObsoleteAttribute]
public int DifficultyHour
{
    get
    {
        if(this.fixedDifficulty < Difficulty.HourL0)
        {
            return this.fixedDifficulty >= Difficulty.Hour7 ? 3 : (int) this.fixedDifficulty;
        }

        if(this.currentLevelBehaviour.IsArena)
        {
            return 3;
        }

        return (int) this.storyProgress.StoryDifficulty;
    }
}

public Difficulty Difficulty
{
    get
    {
        // a fixed difficulty always wins
        if (this.fixedDifficulty < Difficulty.HourL0)
        {
            return this.fixedDifficulty;
        }

        if (this.currentLevelBehaviour.IsArena)
        {
            return this.GetArenaDifficulty();
        }

        return this.NoProgressionMode ? Difficulty.Hour6 : this.storyProgress.StoryDifficulty;
    }
}


private Difficulty GetArenaDifficulty()
{
    return this.currentLevelBehaviour.arenaState != null ? this.currentLevelBehaviour.arenaState.difficulty : Difficulty.ArenaNormal;
}

public void RegisterForDrawing(SortedDrawList sortedDrawList, ShadowCasterList shadowCasterList, SmoothingManager smoothingManager)
{
    for (int i = 0; i < this.actors.Count; i++)
    {
        this.actors[i].RegisterToDraw(sortedDrawList, this, smoothingManager);
        this.actors[i].RegisterShadow(shadowCasterList, this.definitions, smoothingManager);
    }

    int startIndex = this.currentLevel.backgroundShimsEndIndex > -1 ? this.currentLevel.backgroundShimsEndIndex : 0;
    int endIndex = this.currentLevel.foregroundShimsStartIndex > -1 ? this.currentLevel.foregroundShimsStartIndex : this.currentLevel.shims.Count;
    for (int i = startIndex; i < endIndex; i++)
    {
        Shim shim = this.currentLevel.shims[i];
        String str;
        int drawOrder;
        if (shim.properties.TryGetValue("DrawInFront", out str) && Int32.TryParse(str, out drawOrder))
        {
            sortedDrawList.ForceDrawOrder(drawOrder, 0);
        }

        String drawBehindValue;
        int drawBehindOrder;
        if (shim.properties.TryGetValue("DrawBehind", out drawBehindValue) && Int32.TryParse(drawBehindValue, out drawBehindOrder))
        {
            sortedDrawList.ForceDrawOrder(0, drawBehindOrder);
        }

        Animation animation = shim.AnimationSet.DefaultAnimation;
        int frame = shim.animationNumber > -1 ? this.shimAnimationFrames[shim.animationNumber] : 0;
        sortedDrawList.Add(shim, frame, shim.Position, shim.FacingLeft, shim.AnimationSet, animation);
    }
}

public void Draw(Camera camera, GraphicsDevice device, CustomDrawContext context, SortedDrawList sortedDrawList, ShadowCasterList shadowCasterList, bool displayDamage, Action<int, int> debugSortRemovedEdge, IDrawSmoothProvider sp)
{
    device.Clear(Color.Black);
    context.Begin(camera, shadowCasterList);

    bool isDay = this.storyProgress.clock.IsDay;

    int backgroundEnd = this.currentLevel.backgroundShimsEndIndex > -1 ? this.currentLevel.backgroundShimsEndIndex : 0;
    // rest of background
    for (int i = 0; i < backgroundEnd; i++)
    {
        Shim shim = this.currentLevel.shims[i];
        if (shim.tag == 2 && isDay)
        {
            // night tag
            continue;
        }
        else if (shim.tag == 1 && !isDay)
        {
            // day tag
            continue;
        }

        Pixel3D.Position position;
        if (this.currentLevelBehaviour.TryGetShimPosition(i, shim, out position))
        {
            DrawShim(camera, context, shim, position);
        }
    }

    this.currentLevelBehaviour.BeforeBackgroundDraw(context);

    // background image
    this.backgroundPlayer.CurrentFrame.Draw(context, Position.Zero, false);

    // sorting
    if (!sortedDrawList.IsSorted)
    {
        sortedDrawList.Sort(debugSortRemovedEdge);
    }
    sortedDrawList.DrawAll(context, sp);

    int foregroundStart = this.currentLevel.foregroundShimsStartIndex > -1 ? this.currentLevel.foregroundShimsStartIndex : this.currentLevel.shims.Count;
    // rest of foreground
    for (int i = foregroundStart; i < this.currentLevel.shims.Count; i++)
    {
        Shim shim = this.currentLevel.shims[i];
        if (shim.tag == 2 && isDay)
        {
            // night tag
            continue;
        }
        else if (shim.tag == 1 && !isDay)
        {
            // day tag
            continue;
        }

        Pixel3D.Position position;
        if (this.currentLevelBehaviour.TryGetShimPosition(i, shim, out position))
        {
            DrawShim(camera, context, shim, position);
        }
    }

    if (displayDamage || this.devKeyShowDamage)
    {
        foreach (DamageEvent script in damageEvents)
        {
            var pos = new Position(script.actor.position.X,
                script.actor.position.Y + script.duration + script.actor.position.Z +
                (script.actor.currentAnimation.animation.cachedBounds.Height - 5) , 0);

            var numDigits = script.value == 0 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(script.value)) + 1);

            var value = script.value;

            var x = 0;
            for (int i = 0; i < numDigits; i++)
            {
                int digit = value % 10;
                x += 5;
                var newPos = new Position(pos.X - x + (2 * numDigits), pos.Y, 0);
                definitions.damageNumbers[digit].Draw(context, newPos, false);
                value /= 10;
            }
        }
    }

    this.currentLevelBehaviour.AfterDraw(context);

    if (fullScreenEffect != null)
    {
        fullScreenEffect.DrawFullScreenEffect(camera, context, this, sp);
    }

    context.End();
}

private void DrawShim(Camera camera, DrawContext context, Shim shim, Position position)
{
    Position offset = position - camera.WorldTarget;
    int x = (int)Math.Floor(shim.parallaxX * offset.X);
    int y = (int)Math.Floor(shim.parallaxY * offset.Y);
    Position parallaxedOffset = new Position(x, y, 0);

    int shimFrame = shim.animationNumber > -1 ? this.shimAnimationFrames[shim.animationNumber] : 0;
    shim.AnimationSet.DefaultAnimation.Frames[shimFrame].Draw(context, position + parallaxedOffset, shim.FacingLeft);
}
public string[] customNames;
public void SetCustomName(CharacterType characterType, string name)
{
    if (!characterType.IsHero())
    {
        return;
    }

    if (this.customNames == null)
    {
        customNames = new string[12];
    }

    this.customNames[(byte)characterType - 1] = name;
}

public string GetCustomName(CharacterType characterType)
{
    if (characterType.IsHero() && this.customNames != null)
    {
        string name = this.customNames[(byte)characterType - 1];
        if (name != null)
        {
            return name;
        }
    }

    return this.definitions.DefaultUserNameFor(characterType, this.language);
}

#region Level Teleportation
public void Teleport(string level, string targetSpawn)
{
    this.pendingLevelTeleport = new Teleporter { TargetLevel = level, targetSpawn = targetSpawn };
    this.teleportTimer = 0;
}
#endregion

#region Background

public int GetBackgroundPlayerFrame()
{
    return backgroundPlayer.frame;
}

public void SetBackgroundPlayerFrame(int frame)
{
    backgroundPlayer.frame = frame;
}

public void SetBackgroundPlayer(Animation animation)
{
    if (this.backgroundPlayer.animation == animation)
    {
        return;
    }

    this.backgroundPlayer = new AnimationPlayer(animation);
}

public bool IsCutsceneDonePlaying
{
    get { return this.backgroundPlayer.Done; }
}
#endregion
public bool HasPendingTeleport
{
    get { return this.pendingLevelTeleport != null; }
}

#region Scrambling
private byte scrambleCountdown;
private ControllerScrambleFlags scrambleFlags;

public void ToggleScrambleControllers(UpdateContext updateContext)
{
    if (this.scrambleFlags == ControllerScrambleFlags.None)
    {
        switch (updateContext.random.Next() % 4)
        {
            case 0:
                this.scrambleFlags |= ControllerScrambleFlags.FlipVertical;
                break;
            case 1:
                this.scrambleFlags |= ControllerScrambleFlags.FlipHorizontal;
                break;
            default:
                this.scrambleFlags |= ControllerScrambleFlags.FlipHorizontal | ControllerScrambleFlags.FlipVertical;
                break;
        }

        this.scrambleCountdown = MinWantedTicks;
    }
    else
    {
        this.scrambleFlags = ControllerScrambleFlags.None;
        this.scrambleCountdown = 0;
    }
}

private void UpdateScramble()
{
    if (this.scrambleCountdown > 0 && this.frameCounter % 2 == 0)
    {
        this.scrambleCountdown--;
        if (this.scrambleCountdown == 0)
        {
            this.scrambleFlags = ControllerScrambleFlags.None;
        }
    }
}

public InputState MaybeApplyScramble(InputState input)
{
    if (this.scrambleFlags == ControllerScrambleFlags.None)
    {
        return input;
    }
    // strip direction keys
    InputState newInput = input & ~(PlayerButton.Left.AsInput()
                                | PlayerButton.Right.AsInput()
                                | PlayerButton.Up.AsInput()
                                | PlayerButton.Down.AsInput());

    if ((this.scrambleFlags & ControllerScrambleFlags.FlipHorizontal) != 0)
    {
        const int OneBitShift = 1;
        newInput |= (InputState)((int)(input & PlayerButton.Left.AsInput()) << OneBitShift);
        newInput |= (InputState)((int)(input & PlayerButton.Right.AsInput()) >> OneBitShift);
    }
    else
    {
        newInput |= input & (PlayerButton.Left.AsInput() | PlayerButton.Right.AsInput());
    }

    if ((this.scrambleFlags & ControllerScrambleFlags.FlipVertical) != 0)
    {
        const int OneBitShift = 1;
        newInput |= (InputState)((int)(input & PlayerButton.Up.AsInput()) << OneBitShift);
        newInput |= (InputState)((int)(input & PlayerButton.Down.AsInput()) >> OneBitShift);
    }
    else
    {
        newInput |= input & (PlayerButton.Up.AsInput() | PlayerButton.Down.AsInput());
    }

    return newInput;
}
#endregion

#region Wanted stuff
public const int MinWantedTicks = 4 * 60;

public void RegisterCrime(UpdateContext updateContext, Actor victim, WantedFor wantedReason)
{
    if(updateContext.GameState.currentLevelBehaviour is IDontReportCrime)
    {
        return;
    }

    StoryProgress storyProgress = updateContext.GameState.storyProgress;

    bool noticedByCops = false;
    bool escalate = wantedReason == WantedFor.Kidnapping || wantedReason == WantedFor.ResistingArrest;

    if (victim is Cop)
    {
        noticedByCops = true;
    }
    else if (victim is Citizen)
    {
        if (CrimeWasWitnessed(updateContext, victim))
        {
            noticedByCops = true;
        }
    }
    else if(victim is Money )
    {
        if (CrimeWasWitnessed(updateContext, victim))
        {
            noticedByCops = updateContext.random.NextBoolean(25);
        }
    }
    else if (victim is ParkingMeter || victim is PopMachine || victim is TokenMachine)
    {
        if (CrimeWasWitnessed(updateContext, victim))
        {
            noticedByCops = updateContext.random.NextBoolean(50);
        }
    }
    else if(victim is Prop prop && prop.IsBreakable && prop.IsBroken)
    {
        if (CrimeWasWitnessed(updateContext, victim))
        {
            noticedByCops = true;
        }
    }
    else if (victim == null)
    {
        // crimes without a victim are always noticed
        noticedByCops = true;
    }

    if (noticedByCops)
    {
        WantedLevel maxLevel = escalate ? WantedLevel.Four : WantedLevel.Two;
        WantedFor oldWantedFor = storyProgress.wantedFor;
        WantedLevel oldWantedLevel = storyProgress.wantedLevel;

        storyProgress.wantedFor = wantedReason; // display the latest crime
        if (oldWantedFor != wantedReason
            && storyProgress.wantedLevel < maxLevel)
        {
            storyProgress.wantedLevel++; // escalate once
        }

        if (oldWantedLevel != storyProgress.wantedLevel)
        {
            queuePoliceResponse = true;
        }
    }
}

private static bool CrimeWasWitnessed(IReadOnlyContext updateContext, Actor victim, int xRange = 100)
{
    // all crime is witnessed in the arcade levels
    if (updateContext.GameState.currentLevelBehaviour is ArcadeInside or ArcadeMiniGolf)
    {
        return true;
    }

    // People need to see the crime
    foreach (Actor actor in updateContext.GameState.actors)
    {
        if (actor != victim && actor is Citizen && NavigationHelpers.IsWithinXRangeOf(actor.position, victim.position, xRange))
        {
            return true;
        }
    }

    return false;
}

public bool queuePoliceResponse;
public AnimationPlayer live;
public AnimationPlayer breakingNews;
public int wantedTicks;
public int wantedScrollTicks;
public WantedFor lastWantedFor;

public void WantedTick(UpdateContext updateContext)
{
    this.tickerDialogue.Tick(updateContext, this.typeSpeed);

    if (wantedTicks > 0)
    {
        this.live.Tick();
        this.breakingNews.Tick();
        wantedTicks--;
        this.wantedScrollTicks++;

        int wantedTicksDisplay = 247 + 80; // left edge EOL 247, right edge @ 80
        if (this.wantedScrollTicks < wantedTicksDisplay)
        {
            wantedTicks++;
        }

        if (wantedTicks == 0)
        {
            this.tickerDialogue.Clear();
        }
    }

    if (storyProgress.wantedFor != lastWantedFor)
    {
        live.tick = live.frame = 0;
        breakingNews.tick = breakingNews.frame = 0;

        wantedScrollTicks = 0;

        if (storyProgress.wantedFor == WantedFor.Nothing)
        {
            wantedTicks = 0;
        }
        else
        {
            wantedTicks = MinWantedTicks;
            
            // no news ticker in this level before act 2
            if (storyProgress.Act < 2 && currentLevelBehaviour is RiverCityHighEmptyClass)
            {
                wantedTicks = 0;
            }
        }

        lastWantedFor = storyProgress.wantedFor;

        if (lastWantedFor != WantedFor.Nothing)
        {
            String reason;

            switch (lastWantedFor)
            {

                case WantedFor.Harassment:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForHarassment, language);
                    break;
                case WantedFor.Mugging:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForMugging, language);
                    break;
                case WantedFor.Vandalism:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForVandalism, language);
                    break;
                case WantedFor.Robbery:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForRobbery, language);
                    break;
                case WantedFor.ResistingArrest:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForResistingArrest, language);
                    break;
                case WantedFor.Trespassing:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForTrespassing, language);
                    break;
                case WantedFor.Kidnapping:
                    reason = definitions.GetSingleStringUppercase(Symbols.WantedForKidnapping, language);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            String lineFormat = definitions.GetSingleStringUppercase(Symbols.ReportsOfAt, language);
            String locationName = definitions.GetSingleStringUppercase(currentLevel.behaviourName, language);
            String line = String.Format(lineFormat, reason, locationName);

            tickerDialogue.Add(new Dialogue
            {
                actor = null, // nameless narration
                addPeriod = false,
                addQuotes = false,
                centred = false,
                expires = false,
                ignoreIfLineLastSpoken = false,
                line = line,
                name = null,
                nameIsInLine = false,
            });
        }
    }
}

public readonly IDialogueProvider tickerDialogue = new SimpleDialogueManager();
#endregion

private struct TeleportedActorInfo
{
    public sbyte ownerPlayerIndex;
    public Actor actor;
}

public struct TeleportedPlayerInfo
{
    public byte ownerPlayerIndex;
    public Teleporter teleporter;
    public Character player;
}
}
}
