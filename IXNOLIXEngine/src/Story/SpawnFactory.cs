/*
 * Spawns enemy gangs and police for the current level through static helpers that work on the
 * UpdateContext. Gang spawning runs in waves. A start-of-level batch seeds the level behaviour's
 * SpawningState. SpawnGangsDuringLevel, called repeatedly, then tops up hostiles toward
 * per-player-count targets from GetTargetEnemyCount, waits for the level to clear and for a
 * cooldown, and starts the next wave. Every batch goes through SpawnBatch, which picks story-gated
 * gang names and hands each to SpawnOne to choose a position, build the character, and either
 * spawn it now or queue it as a pending spawn. Police follow the wanted level: street cops on
 * foot, a squad car driving between authored points, or a helicopter carrying up to four cops,
 * with fallbacks when a level lacks the authored positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Unlocks;

namespace IXNOLIX.Engine.Story
{
  // ReSharper disable once InconsistentNaming
  // ReSharper disable once ClassNeverInstantiated.Global
  class SpawnFactory
  {
    private const string CitizenPropertyValue = "Citizen";
    /// <summary>
    /// Marker entry in a gang choice list. When it is present, SpawnBatch keeps one randomly picked
    /// valid gang for the whole batch instead of re-rolling for each enemy.
    /// </summary>
    private const string OneGangPropertyValue = "ONE";
    /// <summary>
    /// A choice list whose only entry is this value makes SpawnBatch spawn nothing. Next to other
    /// entries it is just another name that can be rolled, and SpawnOne builds nothing for it.
    /// </summary>
    private const string NoGangsPropertyValue = "None";

    /// <summary>
    /// Start-of-level entry point that sizes the batch by player count. It requests up to
    /// maxEnemiesOnScreen, not the full wave total, and leaves the rest for SpawnGangsDuringLevel.
    /// Example: two players give a wave of 10 with at most 6 on screen, so 6 are requested here.
    /// </summary>
    public static void SpawnGangsAtBeginningOfLevel(UpdateContext updateContext, LevelBehaviour levelBehaviour,
      string[] gangChoices,
      ControllerType controllerType = ControllerType.Combat,
      Team team = Team.Evil,
      SpawnPositionStrategy positionStrategy = SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable,
      string symbol = null,
      Rectangle? avoidRegion = null)
    {
      // Peaceful mode skips spawning and leaves gangSpawnState untouched.
      if (updateContext.GameState.peaceful)
      {
        return;
      }

      int enemiesToSpawn, maxEnemiesOnScreen;
      GetTargetEnemyCount(updateContext, out enemiesToSpawn, out maxEnemiesOnScreen);
      SpawnGangsAtBeginningOfLevel(updateContext, gangChoices, controllerType, team, positionStrategy, symbol, avoidRegion, maxEnemiesOnScreen);
    }


    /// <summary>
    /// Replaces any previous SpawningState, so the wave counters restart with this batch as the
    /// first part of the current wave. It does not test peaceful mode itself. SpawnBatch returns 0
    /// in that case, which leaves a fresh state with nothing spawned.
    /// </summary>
    public static void SpawnGangsAtBeginningOfLevel(
      UpdateContext updateContext,
      string[] gangChoices,
      ControllerType controllerType,
      Team team,
      SpawnPositionStrategy positionStrategy,
      string symbol,
      Rectangle? avoidRegion,
      int maxEnemiesOnScreen)
    {
      updateContext.GameState.currentLevelBehaviour.gangSpawnState = new SpawningState();
      // Marks the wave as started, so SpawnGangsDuringLevel keeps topping up this wave rather than
      // opening a new one.
      updateContext.GameState.currentLevelBehaviour.gangSpawnState.lastWaveStartedAt = updateContext.GameState.frameCounter;
      // The batch count, including any bonus Agents SpawnBatch adds, counts toward the wave total.
      updateContext.GameState.currentLevelBehaviour.gangSpawnState.enemiesSpawned =
        SpawnBatch(updateContext, gangChoices, controllerType, team, positionStrategy, symbol, maxEnemiesOnScreen, avoidRegion);
    }

    // ReSharper disable once FunctionComplexityOverflow
    public static void SpawnGangsDuringLevel(
      UpdateContext updateContext,
      SpawnPositionStrategy positionStrategy,
      int cooldownBetweenWavesDuration,
      string symbol = null)
    {
      // Per-frame driver of gang waves. Each call tops up hostiles toward the wave total without
      // exceeding the on-screen cap. Once the total is reached and the level is cleared, it
      // records the wave's end, waits until TimeElapsed reports cooldownBetweenWavesDuration
      // passed since that frame, then resets the counters to open the next wave.
      if (updateContext.GameState.peaceful)
      {
        return;
      }

      Level level = updateContext.GameState.currentLevel;
      AnimationSet animationSet = level.levelAnimation;
      // Spawning only proceeds while the level's own music cue is current. Any other cue pauses
      // waves without changing their state.
      Cue levelCue = updateContext.Definitions.GetCue(animationSet.cue, animationSet);
      if (updateContext.GameState.currentMusic != levelCue)
      {
        return;
      }


      LevelBehaviour levelBehaviour = updateContext.GameState.currentLevelBehaviour;
      // Created lazily, so levels that never called SpawnGangsAtBeginningOfLevel still get wave
      // tracking.
      if (levelBehaviour.gangSpawnState == null)
      {
        levelBehaviour.gangSpawnState = new SpawningState();
      }

      SpawningState spawningState = levelBehaviour.gangSpawnState;
      int enemiesToSpawn, maxEnemiesOnScreen;
      GetTargetEnemyCount(updateContext, out enemiesToSpawn, out maxEnemiesOnScreen);

      // Once the wave total is reached, this returns early until LevelIsCleared reports true, so
      // no new wave opens while the current one is still being fought.
      if (spawningState.enemiesSpawned >= enemiesToSpawn)
      {
        if (!levelBehaviour.LevelIsCleared(updateContext))
        {
          return;
        }

        // The -1 check makes a wave's end count once. Later calls during the cooldown see
        // lastWaveEndedAt already set and skip this block.
        if (spawningState.lastWaveEndedAt == -1)
        {
          spawningState.wavesCompleted++;
          spawningState.lastWaveEndedAt = updateContext.GameState.frameCounter;
          // Clearing the start frame is what tells the block below to open a new wave once the
          // cooldown has passed.
          spawningState.lastWaveStartedAt = -1;
        }
      }

      // While a wave end is recorded and the cooldown has not elapsed, nothing spawns.
      if (spawningState.lastWaveEndedAt > -1 && !updateContext.TimeElapsed(spawningState.lastWaveEndedAt, cooldownBetweenWavesDuration))
      {
        return;
      }

      // Opens a new wave. It records the start frame, clears the end marker so the cooldown check
      // stops applying, and resets the spawned count so the full total is available again.
      if (spawningState.lastWaveStartedAt == -1)
      {
        spawningState.lastWaveStartedAt = updateContext.GameState.frameCounter;
        spawningState.lastWaveEndedAt = -1;
        spawningState.enemiesSpawned = 0;
      }

      int enemiesLeftToSpawn = enemiesToSpawn - spawningState.enemiesSpawned;
      int enemiesOnScreen = GetNumberOfEnemiesOnScreen(updateContext);
      // The count is limited both by what remains of the wave and by free room under the on-screen
      // cap. Math.Max keeps the room from going negative when more hostiles are present than the
      // cap. Example: total 10, spawned 6, cap 6 and 4 on screen give min(4, 2) = 2.
      byte enemiesToSpawnThisFrame = (byte)Math.Min(enemiesLeftToSpawn, Math.Max(0, maxEnemiesOnScreen - enemiesOnScreen));
      if (enemiesToSpawnThisFrame > 0)
      {
        // Until the story makes gangs hostile, they spawn on EvilButLazy with a
        // perimeter-then-combat controller. SpawnOne still switches a newcomer to Evil and a
        // combat controller if a character of its type is already Evil.
        ControllerType controllerType = updateContext.GameState.storyProgress.GangsAreHostile ? ControllerType.Combat : ControllerType.PerimeterThenCombat;
        Team team = updateContext.GameState.storyProgress.GangsAreHostile ? Team.Evil : Team.EvilButLazy;
        string[] gangChoices = levelBehaviour.GetGangChoices(updateContext, level);
        // A delay of 8 between successive successful spawns staggers their arrival through the
        // pending-spawn queue. The first spawn of the batch gets no delay.
        var newSpawned = SpawnBatch(updateContext, gangChoices, controllerType, team, positionStrategy, symbol, enemiesToSpawnThisFrame, null, 8);

        spawningState.enemiesSpawned += newSpawned;
        // Raises the count to at least the hostile count measured before this batch, so hostiles
        // already present count toward the wave total. Example: 3 spawned so far, 5 on screen and
        // 1 new give max(4, 5) = 5.
        spawningState.enemiesSpawned = (byte)Math.Max(spawningState.enemiesSpawned, enemiesOnScreen);
      }
    }

    /// <summary>
    /// Returns the wave total and the on-screen cap. Two flashback levels use fixed counts; the
    /// school entrance gives 2 only once ivanDefeated is set, otherwise zero. Other levels use a
    /// table keyed by player count, and arenas are always treated as one player. Player counts
    /// outside 1 to 4 give zero for both values.
    /// </summary>
    public static void GetTargetEnemyCount(UpdateContext updateContext, out int enemiesToSpawn, out int maxEnemiesOnScreen)
    {
      if (!updateContext.GameState.currentLevelBehaviour.IsArena)
      {
        if (updateContext.GameState.currentLevelBehaviour is FlashbackSchoolEntrance)
        {
          enemiesToSpawn = updateContext.GameState.storyProgress.ivanDefeated ? 2 : 0;
          maxEnemiesOnScreen = enemiesToSpawn;
          return;
        }
        if (updateContext.GameState.currentLevelBehaviour is FlashbackSchoolGym)
        {
          enemiesToSpawn = 2;
          maxEnemiesOnScreen = enemiesToSpawn;
          return;
        }
      }
      enemiesToSpawn = 0;
      maxEnemiesOnScreen = 0;
      var playerCount = updateContext.GameState.currentLevelBehaviour.IsArena ? 1 : updateContext.players.Count;
      switch (playerCount)
      {
        case 1:
          enemiesToSpawn = 6;
          maxEnemiesOnScreen = 4;
          break;
        case 2:
          enemiesToSpawn = 10;
          maxEnemiesOnScreen = 6;
          break;
        case 3:
          enemiesToSpawn = 14;
          maxEnemiesOnScreen = 7;
          break;
        case 4:
          enemiesToSpawn = 16;
          maxEnemiesOnScreen = 8;
          break;
      }
      //Easy Mode
      if (updateContext.GameState.DifficultyHour <= 1)
      {
        // On easy difficulty the wave shrinks to one screenful. Example: 16 total with a cap of 8
        // for four players becomes 8 and 8. The flashback levels return before this and are not
        // affected.
        enemiesToSpawn = maxEnemiesOnScreen;
      }
    }

    /// <summary>
    /// Uses the stored wanted level with isDynamic false, so street cops get fail-safe spawn
    /// positions rather than teleporter targets.
    /// </summary>
    public static void SpawnCopsAtBeginningOfLevel(UpdateContext updateContext)
    {
      SpawnCopsByWantedLevel(updateContext, updateContext.GameState.storyProgress.wantedLevel, false);
    }

    /// <summary>
    /// Builds a helicopter that enters from the camera edge opposite its facing and sits 200 above
    /// the sampled ground, with up to four optional passengers attached in seat order. The
    /// helicopter is not spawned here; TrySpawnSquadCopter calls Spawn on the result.
    /// </summary>
    public static Helicopter CreateHelicopter(UpdateContext updateContext, HelicopterType helicopterType,
      bool facingLeft, Character passenger1 = null, Character passenger2 = null, Character passenger3 = null,
      Character passenger4 = null)
    {
      Rectangle r = updateContext.GameState.currentLevel.cameraBounds;
      // Facing right starts at the left edge; facing left starts at the last column inside the
      // right edge.
      int helicopterX = !facingLeft ? r.Left : r.Right - 1;


      int helicopterZ;
      int z;
      // An authored Helicopter position supplies the Z depth and the X used for the ground probe,
      // held in the local z; only the first entry of the list is read. Without one, Z comes from
      // the level's HelicopterZ property (default 5) and the probe uses the spawn X.
      if (updateContext.GameState.currentLevel.positions.TryGetValue(Symbols.Helicopter, out List<LevelPosition> authoredPositions))
      {
        Pixel3D.Position position = updateContext.GameState.currentLevel.positions[Symbols.Helicopter][0].position;
        helicopterZ = position.Z;
        z = position.X;
      }
      else
      {
        helicopterZ = updateContext.GameState.currentLevel.properties.GetInteger(Symbols.HelicopterZ) ?? 5;
        z = helicopterX;
      }
      Helicopter helicopter = Helicopter.Create(updateContext, helicopterType,
        new Pixel3D.Position(helicopterX, 0, helicopterZ), facingLeft);
      // Ground height is sampled at the probe X and Z with 10000 passed for both limits. On pit
      // levels a result of exactly 10000 is replaced by 0, so the helicopter ends at 200 rather
      // than 10200.
      int height = updateContext.physics.GetGroundHeightAt(z, helicopterZ, 10000, 10000, helicopter);
      int safeHeight = updateContext.GameState.currentLevel.isAPitLevel && height == 10000 ? 0 : height;
      const int heightOffset = 200;
      // Example: a ground height of 40 gives Y = 240.
      int y = safeHeight + heightOffset;
      helicopter.position.Y = y;
      if (passenger1 != null)
      {
        helicopter.AddPassenger1(updateContext, passenger1);
      }
      if (passenger2 != null)
      {
        helicopter.AddPassenger2(updateContext, passenger2);
      }
      if (passenger3 != null)
      {
        helicopter.AddPassenger3(updateContext, passenger3);
      }
      if (passenger4 != null)
      {
        helicopter.AddPassenger4(updateContext, passenger4);
      }

      return helicopter;
    }

    /// <summary>
    /// Counts every Ambulator in GameState.actors whose team IsHostile. This method makes no
    /// camera-bounds test.
    /// </summary>
    public static int GetNumberOfEnemiesOnScreen(UpdateContext updateContext)
    {
      int enemiesOnScreen = 0;
      foreach (Actor actor in updateContext.GameState.actors)
      {
        Ambulator ambulator = actor as Ambulator;
        if (ambulator != null && ambulator.team.IsHostile())
        {
          enemiesOnScreen++;
        }
      }
      return enemiesOnScreen;
    }

    /// <summary>
    /// Tries to spawn enemyCount gang members and returns how many succeeded, as a byte. Each slot
    /// picks a name validated against story progress and calls SpawnOne, and successful spawns are
    /// spaced by an accumulating delayBetweenSpawns. If nothing spawns, the same number of slots is
    /// retried as Thugs. In act 3 before the game is won, it may add one or two Agents.
    /// </summary>
    public static byte SpawnBatch(
      UpdateContext updateContext,
      string[] gangChoices,
      ControllerType controllerType,
      Team team,
      SpawnPositionStrategy positionStrategy,
      string symbol,
      int enemyCount,
      Rectangle? avoidRegion = null,
      int delayBetweenSpawns = 0)
    {
      if (updateContext.GameState.peaceful)
      {
        return 0;
      }
      if (gangChoices.Length == 0 || (gangChoices.Length == 1 && gangChoices[0] == NoGangsPropertyValue))
      {
        return 0;
      }
      
      bool isTurf = updateContext.GameState.currentLevelBehaviour.isTurf;
      // The marker stays in the list and can itself be rolled like any other entry.
      bool useSingleGangChoice = gangChoices.Contains(OneGangPropertyValue);
      string gangToSpawn = null;
      byte spawned = 0;
      int spawnDelay = 0;
      for (int i = 0; i < enemyCount; i++)
      {
        byte randomAttempts = 0;
        bool valid = false;
        // Re-rolls until IsGangValid accepts a name or randomAttempts reaches the number of
        // choices. On that pass the name becomes Thug even if that pass's own roll was valid.
        // Example: with three choices, passes 0 to 2 roll normally and pass 3 always yields Thug,
        // so every slot ends with some name.
        while (!valid )
        {
          if (!useSingleGangChoice)
          {
            gangToSpawn = gangChoices[updateContext.random.Next(0, gangChoices.Length)].Trim();
          }
          else
          {
            // In single-gang mode the name kept from an earlier valid roll is reused, so the whole
            // batch shares one gang. Null here means no valid gang has been settled yet.
            gangToSpawn = gangToSpawn ?? gangChoices[updateContext.random.Next(0, gangChoices.Length)].Trim();
          }

          valid = IsGangValid(updateContext, gangToSpawn);

          if (!valid && useSingleGangChoice)
          {
            // Dropping an invalid pick lets the next pass roll again instead of reusing it.
            gangToSpawn = null;
          }

          if (randomAttempts >= gangChoices.Length)
          {
            gangToSpawn = nameof(Thug);
            valid = true;
          }

          randomAttempts++;
        }
        // A failed SpawnOne leaves the slot empty and does not advance the delay. Failure can come
        // from no position, no matching character, or the arena unlock check.
        if (SpawnOne(updateContext, controllerType, team, gangToSpawn, positionStrategy, symbol, isTurf, avoidRegion,
          spawnDelay))
        {
          spawned++;
          spawnDelay += delayBetweenSpawns;
        }
      }
      // Fallback when every slot failed: each slot is retried once as a Thug with the same
      // position strategy and symbol.
      if (spawned == 0 && enemyCount > 0)
      {
        for (int i = 0; i < enemyCount; i++)
        {
          if (SpawnOne(updateContext, controllerType, team, nameof(Thug), positionStrategy, symbol, isTurf, avoidRegion,
          spawnDelay))
          {
            spawned++;
            spawnDelay += delayBetweenSpawns;
          }
        }
      }

      // Bonus Agent roll. It applies only in act 3 before the game is won, when Agent is not a
      // listed choice, outside UndergroundBaseLevel, and when NextBool255(64) succeeds.
      bool clonesRemainToSpawn = updateContext.GameState.storyProgress.Act == 3 && !updateContext.GameState.storyProgress.WonTheGame;
      if (clonesRemainToSpawn && Array.IndexOf(gangChoices, nameof(Agent)) == -1 && !(updateContext.GameState.currentLevelBehaviour is UndergroundBaseLevel) && updateContext.random.NextBool255(64))
      {
        // An existing Agent, live or still in the pending-spawn queue, cancels the bonus, and the
        // count from the regular slots is returned unchanged.
        foreach (Actor actor in updateContext.GameState.actors)
        {
          if (actor is Agent)
          {
            return spawned;
          }
        }
        foreach (var pendingSpawn in updateContext.GameState.currentLevelBehaviour.pendingSpawns)
        {
          if (pendingSpawn.actor is Agent)
          {
            return spawned;
          }
        }
        if (SpawnOne(updateContext, controllerType, team, nameof(Agent), positionStrategy, symbol, isTurf, avoidRegion,
          spawnDelay))
        {
          spawned++;
          spawnDelay += delayBetweenSpawns;
          // A second Agent follows on a further NextBool255(20) roll and is queued one delay step
          // after the first.
          if (updateContext.random.NextBool255(20))
          {
            if (SpawnOne(updateContext, controllerType, team, nameof(Agent), positionStrategy, symbol, isTurf, avoidRegion,
              spawnDelay))
            {
              spawned++;
              spawnDelay += delayBetweenSpawns;
            }
          }
        }
      }
      return spawned;
    }

    /// <summary>
    /// Story gate for gang names. In arenas every name passes. Otherwise the listed names require
    /// an act and story flags, and any other name passes, including names SpawnOne has no case for.
    /// </summary>
    private static bool IsGangValid(UpdateContext updateContext, string gangToSpawn)
    {
      if (updateContext.GameState.currentLevelBehaviour.IsArena)
      {
        return true;
      }
      switch (gangToSpawn)
      {
        case nameof(Vixen):
          return updateContext.GameState.storyProgress.Act >= 2 && updateContext.GameState.storyProgress.sawAlexisAtMall;
        case nameof(RichKid):
          return updateContext.GameState.storyProgress.Act >= 2;
        case "Backer":
          return updateContext.GameState.storyProgress.Act >= 2 && updateContext.GameState.storyProgress.backerDerrickDefeated;
        case nameof(Agent):
        case "Clone":
          return updateContext.GameState.storyProgress.Act >= 3;
      }
      return true;
    }

    /// <summary>
    /// Places and builds one character and returns whether it was spawned or queued. The position
    /// strategy first picks a spot, plus the teleporter for teleporter strategies. The gang name
    /// then selects a factory, and finally team, arena unlock and entry method are settled. A false
    /// result means nothing was spawned or queued.
    /// </summary>
    private static bool SpawnOne(
      UpdateContext updateContext,
      ControllerType controllerType,
      Team team,
      string gangToSpawn,
      SpawnPositionStrategy positionStrategy,
      string symbol,
      bool isTurf,
      Rectangle? avoidRegion,
      int spawnDelay)
    {
      Pixel3D.Position spawnPosition;
      bool neverLeftTeleport = false;
      Teleporter spawnTeleporter = null;

      LevelBehaviour levelBehaviour = updateContext.GameState.currentLevelBehaviour;
      switch (positionStrategy)
      {
        case SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable:
          // Low preferred height in any spawn region, avoiding avoidRegion. If no spot is found,
          // the whole spawn fails.
          if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out spawnPosition, PreferSpawnHeight.Low, null,
            avoidRegion))
          {
            return false;
          }
          break;
        case SpawnPositionStrategy.PlayerNearestTeleporter:
          Character player = levelBehaviour.GetRandomAlivePlayer(updateContext);
          // Enters through the teleporter nearest a random alive player, or through a random
          // teleporter when no player is alive. spawnPosition is that teleporter's navigation
          // target.
          spawnTeleporter = player != null
            ? NavigationHelpers.GetNearestTeleporterWithNavigationTarget(
              updateContext, player.position, out spawnPosition)
            : NavigationHelpers.GetRandomTeleporterWithNavigationTarget(updateContext, out spawnPosition);
          if (spawnTeleporter == null)
          {
            // Without a usable teleporter, levels that allow it fall back to dropping the
            // character from the sky at a random spot.
            if (levelBehaviour.CanSpawnFromTheSky)
            {
              goto case SpawnPositionStrategy.RandomPositionFromTheSky;
            }
            
            return false;// Dont launch from teleporter
          }
          // Characters placed at a teleporter target, or at an authored arena spot, are flagged
          // neverLeftTeleport.
          neverLeftTeleport = true;
          break;
        case SpawnPositionStrategy.NamedTeleporter:
          // Here symbol names the target level of the teleporter to enter from, not a region.
          spawnTeleporter = updateContext.GameState.currentLevel.GetTeleporterByTargetLevel(symbol);
          if (spawnTeleporter == null)
          {
            return false;
          }
          spawnPosition = NavigationHelpers.GetTeleporterNavigationTarget(updateContext, spawnTeleporter);
          neverLeftTeleport = true;
          break;
        case SpawnPositionStrategy.RandomPositionFromTheSky:
          if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out spawnPosition, PreferSpawnHeight.Sky, null,
            avoidRegion))
          {
            return false;
          }
          break;
        case SpawnPositionStrategy.RandomPositionFromTheSkyInRegion:
          // Same sky drop, but symbol limits the search to that named spawn region.
          if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out spawnPosition, PreferSpawnHeight.Sky, symbol,
            avoidRegion))
          {
            return false;
          }
          break;
        case SpawnPositionStrategy.ArenaAuthoredPosition:
          // Picks a random authored position named by symbol, or falls back to a sky drop in the
          // symbol region. Example: three authored positions and a random value of 7 give index 7
          // % 3 = 1.
          List<LevelPosition> positionsWithName = symbol != null ? updateContext.GameState.currentLevel.positions[symbol] : null;
          if (positionsWithName != null && positionsWithName.Count > 0)
          {
            spawnPosition = positionsWithName[updateContext.random.Next() % positionsWithName.Count].position;
            neverLeftTeleport = true;
          }
          else if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out spawnPosition, PreferSpawnHeight.Sky, symbol, avoidRegion))
          {
            return false;
          }
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(positionStrategy), positionStrategy, null);
      }

      Character newGang = null;
      // In act 3 before the game is won, gang types that have a clone variant are built as clones.
      bool clonesRemainToSpawn = updateContext.GameState.storyProgress.Act == 3 && !updateContext.GameState.storyProgress.WonTheGame;
      switch (gangToSpawn)
      {
        case "DummyEvil":
          // DummyEvil uses the trap factory and Dummy the training one. Neither receives the
          // controller type or team.
          newGang = Dummy.CreateForTrap(updateContext, spawnPosition);
          break;
        case nameof(Dummy):
          newGang = Dummy.CreateForTraining(updateContext, spawnPosition);
          break;
        case "Backer":
          // Picks a backer by taking the random value modulo BackerType.Count. A value with no
          // case below throws.
          BackerType backerType = (BackerType)(byte)(updateContext.random.Next() % (byte)BackerType.Count);
          switch (backerType)
          {
            case BackerType.Mel:
              newGang = Mel.Create(updateContext, spawnPosition, controllerType, team);
              break;
            case BackerType.Kevin:
              newGang = Kevin.Create(updateContext, spawnPosition, controllerType, team);
              break;
            case BackerType.Dallaria:
              newGang = Dallaria.Create(updateContext, spawnPosition, controllerType, team);
              break;
            case BackerType.Lawrence:
              newGang = Lawrence.Create(updateContext, spawnPosition, controllerType, team);
              break;
            case BackerType.John:
              newGang = John.Create(updateContext, spawnPosition, controllerType, team);
              break;
            case BackerType.Danny:
              newGang = Danny.Create(updateContext, spawnPosition, controllerType, team);
              break;
            case BackerType.Derrick:
              newGang = Derrick.Create(updateContext, spawnPosition, controllerType, team);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
          break;
        case nameof(Bomber):
          newGang = clonesRemainToSpawn
            ? Bomber.CreateClone(updateContext, spawnPosition, controllerType, team)
            : Bomber.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Luchador):
          newGang = clonesRemainToSpawn
            ? Luchador.CreateClone(updateContext, spawnPosition, controllerType, team)
            : Luchador.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Nerd):
          newGang = clonesRemainToSpawn
            ? Nerd.CreateClone(updateContext, spawnPosition, controllerType, team)
            : Nerd.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(RichKid):
          newGang = clonesRemainToSpawn
            ? RichKid.CreateClone(updateContext, spawnPosition, controllerType, team)
            : RichKid.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Roid):
          newGang = clonesRemainToSpawn
            ? Roid.CreateClone(updateContext, spawnPosition, controllerType, team)
            : Roid.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Vixen):
          newGang = clonesRemainToSpawn
            ? Vixen.CreateClone(updateContext, spawnPosition, controllerType, team)
            : Vixen.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Warlock):
          newGang = clonesRemainToSpawn
            ? Warlock.CreateClone(updateContext, spawnPosition, controllerType, team)
            : Warlock.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Squid):
          newGang = Squid.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Plague):
          newGang = Plague.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Cowboy):
          newGang = Cowboy.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case "RCPD":
          // RCPD enters as a FistCop using the caller's controller type and team. The police
          // spawners below always use Combat and Evil.
          newGang = FistCop.Create(updateContext, spawnPosition, controllerType, team, false);
          break;
        case nameof(Abobo):
          // The Abobo variant is the random value modulo 3, cast to AboboType.
          AboboType aboboType = (AboboType)(updateContext.random.Next() % 3);
          newGang = Abobo.Create(updateContext, spawnPosition, aboboType, controllerType, team);
          break;
        case nameof(Agent):
          newGang = Agent.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case "Clone":
          // CreateClone can return null, which makes this method return false.
          newGang = CreateClone(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Thug):
          newGang = Thug.Create(updateContext, spawnPosition, controllerType, team);
          break;
        case nameof(Zombie):
          newGang = Zombie.Create(updateContext, spawnPosition, controllerType, team);
          break;
      }

      // Names with no case, such as the ONE marker or None mixed into a list, and a null clone all
      // end here without spawning.
      if (newGang == null)
      {
        return false;
      }

      // Team alignment: if any existing Character of the same Type is on Team.Evil, the newcomer
      // joins Team.Evil and gets a combat controller if it lacks one. Lazy spawns therefore join a
      // type that is already fighting.
      foreach (Actor actor in updateContext.GameState.actors)
      {
        Character character = actor as Character;
        if (character != null && character.Type == newGang.Type && character.team == Team.Evil)
        {
          newGang.team = Team.Evil;
          if (!(newGang.controller is CombatController))
          {
            newGang.controller = CharacterFactory.BuildCombatController(updateContext, newGang);
          }
        }
      }

      // Arena spawns join Team.Hazard, overriding the alignment above. They are refused unless
      // their type is unlocked for some player. Thug's bit is always added, so Thugs are always
      // allowed.
      if (levelBehaviour.IsArena)
      {
        newGang.team = Team.Hazard;
        ulong unlocks = updateContext.GameState.GetUnlockedForAnyoneBits();
        unlocks |= CharacterType.Thug.GetUnlockBit();
        if (!UnlockCollection.MaskContains(unlocks, newGang.Type))
        {
          return false;
        }
      }
      newGang.SetState<Ambulator.IdleState>(updateContext, false);
      if (neverLeftTeleport)
      {
        newGang.neverLeftTeleport = true;
      }
      //prioritize the door close to teleporter, else default to pendingSpawn door logic (which has it's flaws on offscreen entry..)
      Door door = null;
      // A closed Door gating the teleporter makes the character wait in the pending queue for that
      // door. An open door is treated as no door.
      if (spawnTeleporter != null)
      {
        door = NavigationHelpers.GetGateForTeleporter(spawnTeleporter, updateContext.GameState) as Door;
        if (door != null && door.IsOpen)
        {
          door = null;
        }
      }
      // A door or a nonzero delay queues the spawn, with the delay clamped into a byte (300
      // becomes 255). Otherwise the character enters the world at once through SpawnRecursive.
      if (door != null || spawnDelay != 0)
      {
        levelBehaviour.AddPendingSpawn(updateContext, newGang, door, (byte)spawnDelay.Clamp(0, 255));
      }
      else
      {
        updateContext.SpawnRecursive(newGang);
      }
      
      return true;
    }


    /// <summary>
    /// Builds a clone of a random kind, chosen as the random value modulo CloneType.Count. It
    /// returns null for a value with no case.
    /// </summary>
    private static Character CreateClone(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
    {
      Character clone;
      CloneType cloneType = (CloneType)(updateContext.random.Next() % (byte)CloneType.Count);
      switch (cloneType)
      {
        case CloneType.Nerds:
          clone = Nerd.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Vixens:
          clone = Vixen.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Thugs:
          clone = Thug.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Luchador:
          clone = Luchador.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.RichKid:
          clone = RichKid.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Roid:
          clone = Roid.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Warlock:
          clone = Warlock.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Bomber:
          clone = Bomber.CreateClone(updateContext, position, controllerType, team);
          break;
        case CloneType.Abobo:
          // Abobo clones take no controller type or team.
          clone = Abobo.CreateClone(updateContext, position);
          break;
        default:
          clone = null;
          break;
      }
      return clone;
    }

    /// <summary>
    /// Spawns police for the given wanted level. Level One sends street cops, Two a squad car, and
    /// Three a helicopter, with cheaper options as fallbacks when the level lacks authored
    /// positions. Level Four sends a helicopter or its fallback, plus a second car or street cops.
    /// </summary>
    public static void SpawnCopsByWantedLevel(UpdateContext updateContext, WantedLevel wantedLevel, bool isDynamic)
    {
      // With the Backers tag-along the stored wanted level is capped at Two. The switch below
      // reads the argument, while the payload tables read the stored level, so the cap changes cop
      // counts rather than which vehicles are tried.
      if (updateContext.GameState.storyProgress.tagAlong == TagAlong.Backers && updateContext.GameState.storyProgress.wantedLevel > WantedLevel.Two)
      {
        updateContext.GameState.storyProgress.wantedLevel = WantedLevel.Two;
      }
      Level level = updateContext.GameState.currentLevel;
      switch (wantedLevel)
      {
        case WantedLevel.NotWanted:
          break;
        case WantedLevel.One:
          TrySpawnStreetCops(updateContext, isDynamic);
          break;
        case WantedLevel.Two:
          if (!TrySpawnSquadCar(updateContext, level))
          {
            TrySpawnStreetCops(updateContext, isDynamic);
          }
          break;
        case WantedLevel.Three:
          // Helicopter first, then squad car, then street cops; the && stops at the first that
          // succeeds.
          if (!TrySpawnSquadCopter(updateContext, level) && !TrySpawnSquadCar(updateContext, level))
          {
            TrySpawnStreetCops(updateContext, isDynamic);
          }
          break;
        case WantedLevel.Four:
          if (!TrySpawnSquadCopter(updateContext, level) && !TrySpawnSquadCar(updateContext, level))
          {
            TrySpawnStreetCops(updateContext, isDynamic);
          }
          // Level Four adds a second vehicle: another squad car, or street cops when no car lane
          // is free.
          if (!TrySpawnSquadCar(updateContext, level))
          {
            TrySpawnStreetCops(updateContext, isDynamic);
          }
          break;
        default:
          break;
      }
    }

    // ReSharper disable once FunctionComplexityOverflow
    private static bool TrySpawnSquadCopter(UpdateContext updateContext, Level level)
    {
      // Requires an authored Helicopter position; without one it returns false so the caller can
      // fall back. It warns that police are coming, builds up to four cops from the passenger
      // payload, spawns each, and passes them to CreateHelicopter as passengers.
      if (level.positions.TryGetValue(Symbols.Helicopter, out List<LevelPosition> authoredPositions))
      {
        updateContext.GameState.currentLevelBehaviour.WarnThatPoliceAreComing(updateContext);
        bool facingLeft = updateContext.random.NextBoolean();

        Character passenger1 = null;
        Character passenger2 = null;
        Character passenger3 = null;
        Character passenger4 = null;
        int index = 0;

        // Every passenger payload row totals four, matching the four seats. The index check below
        // still caps the seats at four.
        CalculatePassengerCopPayload(updateContext, out int fistCops, out int batonCops, out int gasCops, out int shieldCops);

        int payload = fistCops + batonCops + shieldCops + gasCops;
        for (int i = 0; i < payload; i++)
        {
          if (index > 3)
          {
            break;
          }

          Pixel3D.Position position;
          if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out position, PreferSpawnHeight.Low, null))
          {
            // A cop with no spawn position is skipped. i moves on, so that cop is dropped, but
            // index does not, so the next cop takes the free seat.
            continue;
          }

          Character passenger;
          // The running i picks the cop type in payload order: fist, baton, gas, then the shield
          // count built as FistCop with a true final argument. Example: Wanted Two with three
          // players (1, 1, 2, 0) gives fist, baton, gas, gas.
          if (i < fistCops)
          {
            passenger = FistCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
          }
          else if (i < fistCops + batonCops)
          {
            passenger = BatonCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
          }
          else if (i < fistCops + batonCops + gasCops)
          {
            passenger = GasCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
          }
          else
          {
            passenger = FistCop.Create(updateContext, position, ControllerType.Combat, Team.Evil, true);
          }

          // Each passenger is spawned on its own before being attached to the helicopter.
          updateContext.Spawn(passenger);
          switch (index)
          {
            case 0:
              passenger1 = passenger;
              break;
            case 1:
              passenger2 = passenger;
              break;
            case 2:
              passenger3 = passenger;
              break;
            case 3:
              passenger4 = passenger;
              break;
          }

          index++;
        }

        Helicopter newHelicopter = CreateHelicopter(
          updateContext,
          HelicopterType.Police,
          facingLeft,
          passenger1,
          passenger2,
          passenger3,
          passenger4);

        updateContext.Spawn(newHelicopter);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Sends a squad car along an authored lane. The left lane needs CopLeftStart and CopLeftEnd,
    /// the right lane CopRightStart and CopRightEnd. It returns false when there is no lane or the
    /// lanes are already taken.
    /// </summary>
    private static bool TrySpawnSquadCar(UpdateContext updateContext, Level level)
    {
      bool hasLeft = level.positions.ContainsKey(Symbols.CopLeftStart) && level.positions.ContainsKey(Symbols.CopLeftEnd);
      bool hasRight = level.positions.ContainsKey(Symbols.CopRightStart) && level.positions.ContainsKey(Symbols.CopRightEnd);
      if (hasLeft || hasRight)
      {
        int numberCopCars = 0;
        foreach (Actor actor in updateContext.GameState.actors)
        {
          if (actor is SquadCar)
          {
            numberCopCars++;
          }
        }

        // Lane limit: two cars fill both lanes, and one car fills the only lane when just one side
        // is authored.
        if (numberCopCars == 2 || (numberCopCars == 1 && !(hasLeft && hasRight)))
        {
          return false;
        }
        // With both lanes authored, a coin flip that comes up true switches to the right lane.
        if (hasLeft)
        {
          if (hasRight)
          {
            if (updateContext.random.NextBoolean())
            {
              hasLeft = false;
            }
          }
        }
        updateContext.GameState.currentLevelBehaviour.WarnThatPoliceAreComing(updateContext);


        Pixel3D.Position start, end;
        if (hasLeft)
        {
          start = level.positions[Symbols.CopLeftStart][0].position;
          // The car starts 600 units beyond the authored start, on that lane's own side, and
          // drives to the authored end. Example: a left start X of 100 gives a start X of -500.
          start.X -= 600;
          end = level.positions[Symbols.CopLeftEnd][0].position;
        }
        else
        {
          start = level.positions[Symbols.CopRightStart][0].position;
          start.X += 600;
          end = level.positions[Symbols.CopRightEnd][0].position;
        }

        SquadCar newCar = SquadCar.Create(updateContext, start, end);
        updateContext.Spawn(newCar);
        return true;
      }
      return false;
    }


    /// <summary>
    /// Cop mix for a helicopter or a squad car, keyed by stored wanted level and player count.
    /// Every row totals four. Player counts outside 1 to 4 leave all counts zero, and a wanted
    /// level outside the enum throws.
    /// </summary>
    private static void CalculatePassengerCopPayload(UpdateContext updateContext, out int fistCops, out int batonCops, out int gasCops, out int shieldCops)
    {
      fistCops = batonCops = shieldCops = gasCops = 0;
      switch (updateContext.GameState.storyProgress.wantedLevel)
      {
        case WantedLevel.NotWanted:
          return;
        case WantedLevel.One:
          switch (updateContext.players.Count)
          {
            case 1:
              fistCops = 4;
              break;
            case 2:
              fistCops = 2;
              batonCops = 2;
              break;
            case 3:
              fistCops = 1;
              batonCops = 3;
              break;
            case 4:
              batonCops = 4;
              break;
          }
          return;
        case WantedLevel.Two:
          switch (updateContext.players.Count)
          {
            case 1:
              batonCops = 3;
              gasCops = 1;
              break;
            case 2:
              fistCops = 2;
              batonCops = 1;
              gasCops = 1;
              break;
            case 3:
              fistCops = 1;
              batonCops = 1;
              gasCops = 2;
              break;
            case 4:
              batonCops = 2;
              gasCops = 2;
              break;
          }
          return;
        case WantedLevel.Three:
          switch (updateContext.players.Count)
          {
            case 1:
              batonCops = 2;
              gasCops = 2;
              break;
            case 2:
              batonCops = 3;
              shieldCops = 1;
              break;
            case 3:
              gasCops = 2;
              shieldCops = 2;
              break;
            case 4:
              gasCops = 1;
              shieldCops = 3;
              break;
          }
          return;
        case WantedLevel.Four:
          switch (updateContext.players.Count)
          {
            case 1:
              batonCops = 4;
              break;
            case 2:
              batonCops = 2;
              gasCops = 2;
              break;
            case 3:
              gasCops = 2;
              shieldCops = 2;
              break;
            case 4:
              shieldCops = 4;
              break;
          }
          return;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Cop mix for street cops on foot. Totals grow with wanted level and players, from 2 (level
    /// One, one player) up to 12 (level Four, four players). Unmatched player counts give zero, and
    /// an unknown wanted level throws.
    /// </summary>
    private static void CalculateStreetCopPayload(UpdateContext updateContext, out int fistCops, out int batonCops, out int gasCops, out int shieldCops)
    {
      fistCops = batonCops = shieldCops = gasCops = 0;
      switch (updateContext.GameState.storyProgress.wantedLevel)
      {
        case WantedLevel.NotWanted:
          return;
        case WantedLevel.One:
          switch (updateContext.players.Count)
          {
            case 1:
              fistCops = 2;
              break;
            case 2:
              fistCops = 2;
              batonCops = 1;
              break;
            case 3:
              fistCops = 3;
              batonCops = 1;
              break;
            case 4:
              fistCops = 3;
              batonCops = 2;
              break;
          }
          return;
        case WantedLevel.Two:
          switch (updateContext.players.Count)
          {
            case 1:
              batonCops = 1;
              gasCops = 1;
              break;
            case 2:
              fistCops = 1;
              batonCops = 1;
              gasCops = 1;
              break;
            case 3:
              fistCops = 1;
              batonCops = 1;
              gasCops = 2;
              break;
            case 4:
              fistCops = 2;
              batonCops = 2;
              gasCops = 2;
              break;
          }
          return;
        case WantedLevel.Three:
          switch (updateContext.players.Count)
          {
            case 1:
              shieldCops = 1;
              batonCops = 1;
              break;
            case 2:
              shieldCops = 1;
              batonCops = 1;
              gasCops = 1;
              break;
            case 3:
              gasCops = 2;
              shieldCops = 2;
              break;
            case 4:
              fistCops = 2;
              batonCops = 2;
              gasCops = 2;
              shieldCops = 2;
              break;
          }
          return;
        case WantedLevel.Four:
          switch (updateContext.players.Count)
          {
            case 1:
              shieldCops = 2;
              batonCops = 2;
              break;
            case 2:
              shieldCops = 2;
              batonCops = 2;
              gasCops = 2;
              break;
            case 3:
              gasCops = 4;
              shieldCops = 4;
              break;
            case 4:
              batonCops = 4;
              gasCops = 4;
              shieldCops = 4;
              break;
          }
          return;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Throws the passenger payload out at one shared position, in the order fist, baton, shield,
    /// gas, each launched by LaunchFromSquadCar.
    /// </summary>
    public static void SpawnStreetCopsFromSquadCar(UpdateContext updateContext, Pixel3D.Position position)
    {
      CalculatePassengerCopPayload(updateContext, out int fistCops, out int batonCops, out int gasCops, out int shieldCops);
      for (int i = 0; i < fistCops; i++)
      {
        FistCop cop = FistCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
        LaunchFromSquadCar(updateContext, cop);
      }
      for (int i = 0; i < batonCops; i++)
      {
        BatonCop cop = BatonCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
        LaunchFromSquadCar(updateContext, cop);
      }
      for (int i = 0; i < shieldCops; i++)
      {
        FistCop cop = FistCop.Create(updateContext, position, ControllerType.Combat, Team.Evil, true);
        LaunchFromSquadCar(updateContext, cop);
      }
      for (int i = 0; i < gasCops; i++)
      {
        GasCop cop = GasCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
        LaunchFromSquadCar(updateContext, cop);
      }
    }

    /// <summary>
    /// Sets a random sideways speed between -1024 and 1024, a fixed upward speed of 1024 and no
    /// depth speed. It then applies the rolling animation and the ballistic barrel-roll state
    /// before spawning, so the character enters the world already airborne.
    /// </summary>
    private static void LaunchFromSquadCar(UpdateContext updateContext, Character character)
    {
      character.velocityX = new PackedVelocity(updateContext.random.Next(-1024, 1024));
      character.velocityY = new PackedVelocity(1024);
      character.velocityZ.Reset();
      character.SetAnimation(new TagSet(Symbols.Rolling), updateContext);
      character.SetState<Character.BallisticBarrelRollState>(updateContext, false);
      updateContext.Spawn(character);
    }

    /// <summary>
    /// Street cops only appear outdoors, except in act 1 at RCHSLevel once gangs are hostile. Each
    /// cop gets its own spawn position. With isDynamic the cops are flagged neverLeftTeleport,
    /// since they arrive at teleporter targets.
    /// </summary>
    private static void TrySpawnStreetCops(UpdateContext updateContext, bool isDynamic)
    {
      bool hangingAtTheRCHS = updateContext.GameState.storyProgress.Act == 1 && updateContext.GameState.storyProgress.GangsAreHostile && updateContext.GameState.currentLevelBehaviour is RCHSLevel;
      bool isOutdoors = hangingAtTheRCHS || updateContext.GameState.currentLevelBehaviour.IsOutdoors;
      if (!isOutdoors)
      {
        return;
      }
      CalculateStreetCopPayload(updateContext, out int fistCops, out int batonCops, out int gasCops, out int shieldCops);
      for (int i = 0; i < fistCops; i++)
      {
        Pixel3D.Position position = GetStreetCopSpawnPosition(updateContext, isDynamic);
        FistCop cop = FistCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
        cop.neverLeftTeleport = isDynamic;
        updateContext.Spawn(cop);
      }
      for (int i = 0; i < batonCops; i++)
      {
        Pixel3D.Position position = GetStreetCopSpawnPosition(updateContext, isDynamic);
        BatonCop cop = BatonCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
        cop.neverLeftTeleport = isDynamic;
        updateContext.Spawn(cop);
      }
      for (int i = 0; i < gasCops; i++)
      {
        Pixel3D.Position position = GetStreetCopSpawnPosition(updateContext, isDynamic);
        GasCop cop = GasCop.Create(updateContext, position, ControllerType.Combat, Team.Evil);
        cop.neverLeftTeleport = isDynamic;
        updateContext.Spawn(cop);
      }
      for (int i = 0; i < shieldCops; i++)
      {
        Pixel3D.Position position = GetStreetCopSpawnPosition(updateContext, isDynamic);
        FistCop cop = FistCop.Create(updateContext, position, ControllerType.Combat, Team.Evil, true);
        cop.neverLeftTeleport = isDynamic;
        updateContext.Spawn(cop);
      }
    }

    /// <summary>
    /// Static spawns use the fail-safe low spawn position. Dynamic spawns use the navigation target
    /// of the teleporter nearest a random alive player, or of a random teleporter when no player is
    /// alive.
    /// </summary>
    private static Pixel3D.Position GetStreetCopSpawnPosition(UpdateContext updateContext, bool isDynamic)
    {
      Pixel3D.Position position;
      if (!isDynamic)
      {
        position = SpawnHelpers.GetSpawnPositionFailSafe(updateContext, null, PreferSpawnHeight.Low);
      }
      else
      {
        Character player = updateContext.GameState.currentLevelBehaviour.GetRandomAlivePlayer(updateContext);
        if (player != null)
        {
          NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, player.position, out position);
        }
        else
        {
          NavigationHelpers.TryGetRandomTeleporterNavigationTarget(updateContext, out position);
        }
      }
      return position;
    }

    public static void SpawnCopsDuringLevel(UpdateContext updateContext, int cooldown)
    {
    }
  }
}
