/*
 * Runs the act-one alley encounter with PurpleBee. Dynamic spawning is held back until
 * purpleBeeDefeatedInAlley is set. Once the level is cleared and the story calls for it,
 * BeforeUpdate spawns the boss, starts the PurpleBeeBossFight scenario and points the AI allies
 * Alex and Ryan at it; while the boss exists, players cannot teleport out. After the defeat flag
 * is set and the boss actor is gone, the PurpleBeeDefeated scenario plays the aftermath: dialogue,
 * flashing in missing allies, unlocking them, warping on and autosaving. Steps 0 to 4 belong to
 * the fight intro and 5 to 9 to the aftermath.
 */
using System;
using System.Linq;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ArcadeBackAlley : LevelBehaviour, IAmActOneContent
    {
        /// <summary>
        /// Set when the boss is spawned and never reset, so the spawn happens at most once per
        /// instance of this behaviour.
        /// </summary>
        bool purpleBeeAppeared = false;
        /// <summary>
        /// Makes sure the defeat scenario is requested only once. It is set on the first update
        /// where the boss is gone after the defeat flag is raised.
        /// </summary>
        bool dueForCharacterSelect = false;

        public override MapDistrict District { get { return MapDistrict.FlatironsWest; } }
        public override bool IsOutdoors { get { return true; } }

        public override bool IsStreet { get { return true; } }

        /// <summary>
        /// Before the boss is beaten, the base spawning is skipped entirely, so only what
        /// BeginLevel placed populates the alley.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            if (updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
                base.DynamicSpawnTick(updateContext);
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            SpawningAndTriggers(updateContext, targetSpawn, updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley);
            SetWeather(updateContext);
            SetRubble(updateContext);
            // The cleanup runs last, after spawning, triggers, weather and rubble have been set up
            // for the level.
            BeginLevelSpawnCleanup(updateContext);
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // This refusal applies to players only; AI ambulators go through
            // AmbulatorWantsToTeleport instead.
            if (GetActor<PurpleBee>(updateContext, true) != null) { return false; } // Prevents the player from leaving the level while the fight is happening.
            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // PurpleBee's own teleports are vetted by BossWantsToTeleport against the alley defeat
            // flag before the base rules apply.
            if (!BossWantsToTeleport<PurpleBee>(ambulator, updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley, teleporter, updateContext)) { return false; }
            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            bool purpleBeeShouldAppear = LevelIsCleared(updateContext) && updateContext.GameState.storyProgress.ShouldPurpleBeeAppear;

            // The defeat branch waits for three things: the boss has appeared, the story flag is
            // set, and no PurpleBee actor is found any more. Only then does it request the
            // aftermath scenario.
            if (!dueForCharacterSelect && purpleBeeAppeared && updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
            {
                PurpleBee purpleBee = GetActor<PurpleBee>(updateContext, true);
                if (purpleBee == null)
                {
                    SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.PurpleBeeDefeated);

                    dueForCharacterSelect = true;
                }
            }

            if (!purpleBeeAppeared)
            {
                if (purpleBeeShouldAppear)
                {
                    // Spawn the boss.
                    Pixel3D.Position spawnPosition = updateContext.GameState.currentLevel.positions[Symbols.PurpleBee][0].position;
                    PurpleBee purpleBee = PurpleBee.CreateBoss(updateContext, spawnPosition, Team.Evil);
                    purpleBee.facingLeft = true;
                    updateContext.GameState.actors.Add(purpleBee);

                    // Set scenario.
                    SetScenario(updateContext, (sbyte)Scenarios.PurpleBeeBossFight);

                    purpleBeeAppeared = true;

                    // Set target.
                    Alex alex = GetActor<Alex>(updateContext, true);
                    if (alex != null)
                    {
                        CombatController combatController = alex.controller as CombatController;
                        if (combatController != null)
                        {
                            combatController.SetTarget(purpleBee);
                            combatController.waitNearby = false; // Alex will chase the boss.
                        }
                    }

                    // Set target.
                    Ryan ryan = GetActor<Ryan>(updateContext, true);
                    if (ryan != null)
                    {
                        CombatController combatController = ryan.controller as CombatController;
                        if (combatController != null)
                        {
                            combatController.SetTarget(purpleBee);
                            combatController.waitNearby = false; // Ryan will chase the boss.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only non-player Alex, Ryan or PurpleBee characters are checked, so a player-controlled
        /// Alex or Ryan is ignored. Returns true at the first one WasInterrupted reports.
        /// </summary>
        static bool WasAnyoneInterrupted(UpdateContext updateContext)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character != null && !character.IsPlayer)
                    if (character is Alex || character is Ryan || character is PurpleBee)
                        if (WasInterrupted<Character>(character, updateContext))
                            return true;
            }
            return false;
        }

        /// <summary>
        /// For a non-player owner, a default InputState is handed back and true is returned.
        /// Players fall through to the base logic.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
        {
            if (!owner.IsPlayer) // AI has full control.
            {
                nextInputState = new fwd.rollback.InputState();
                return true;
            }
            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        /// <summary>
        /// Steps 0 to 4 are the intro and 5 onward the aftermath. ScenarioTick dispatches on these
        /// ranges, so any new intro step must stay below 5.
        /// </summary>
        enum Scenarios : sbyte { None = -1, PurpleBeeBossFight = 0, PurpleBeeDefeated = 5 }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Numbers 0 to 4 run PurpleBeeBossFight and 5 or more run PurpleBeeDefeated. A
            // negative step returns None.
            if ((Scenarios)currentScenarioStep >= Scenarios.PurpleBeeBossFight && (Scenarios)currentScenarioStep < Scenarios.PurpleBeeDefeated)
                return PurpleBeeBossFight(updateContext);
            else
            if ((Scenarios)currentScenarioStep >= Scenarios.PurpleBeeDefeated)
                return PurpleBeeDefeated(updateContext);
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Step 5 clears the camera target and cues hurt lines to random players. Step 6 moves on
        /// to 7 whether or not the dialogue has ended, flashing allies in only if it has. Step 7
        /// calls FlashInAlexAndRyanIfNeeded unconditionally, so Ryan is looked up in step 8 after
        /// both calls.
        /// </summary>
        public sbyte PurpleBeeDefeated(UpdateContext updateContext)
        {
            Character character = GetFirstPlayer(updateContext);
            if (character == null) { return (sbyte)Scenarios.None; }

            switch (currentScenarioStep)
            {
                case 5:
                    cameraTarget = null;
                    CueLinesToRandomPlayers(updateContext, new Pixel3D.TagSet(Symbols.PurpleBee, Symbols.Hurt, Symbols.Player), character, true);
                    return 6;

                case 6:
                    if (FinishedAllDialogue(updateContext))
                        FlashInAlexAndRyanIfNeeded(updateContext);
                    return 7;

                case 7:
                    FlashInAlexAndRyanIfNeeded(updateContext);
                    return 8;

                case 8:
                    Ryan ryan = GetActor<Ryan>(updateContext, true);
                    cameraTarget = ryan;
                    CueLines(updateContext, ryan, new Pixel3D.TagSet(Symbols.PurpleBee, Symbols.Hurt, Symbols.Ryan), character, true);
                    return 9;

                case 9:
                    // Step 9 keeps returning 9 on every tick, even after the warp, so this
                    // scenario never returns None from here. It waits until the flag is set and
                    // all dialogue has finished.
                    if (updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley && FinishedAllDialogue(updateContext))
                    {
                        updateContext.GameState.storyProgress.tagAlong = TagAlong.None; // Alex and Ryan finally get to play!
                        updateContext.GameState.UnlockForEveryoneWithStatsBoost(CharacterType.Alex);
                        updateContext.GameState.UnlockForEveryoneWithStatsBoost(CharacterType.Ryan); // Let them play, but no special bonuses.
                        WarpToNextLevel(updateContext); // Force advance.

                        LocalData.SaveGame.AutoSaveLocallyAfterPurpleBee(updateContext, updateContext.GameState, updateContext.Definitions);
                    }
                    return 9;
            }

            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Alex and Ryan are handled separately. If no actor of a type exists, one is created on
        /// Team.Good with a combat controller at a fail-safe low spawn position, put into
        /// FlashInState and spawned. An ally already present is left untouched.
        /// </summary>
        static void FlashInAlexAndRyanIfNeeded(UpdateContext updateContext)
        {
            bool alexNotPresent = true;
            foreach (Actor actor in updateContext.GameState.actors)
                if (actor is Alex) { alexNotPresent = false; break; }
            if (alexNotPresent)
            {
                Pixel3D.Position alexSpawnPosition = SpawnHelpers.GetSpawnPositionFailSafe(updateContext, null, PreferSpawnHeight.Low, null, null, false);
                Alex alex = Alex.Create(updateContext, alexSpawnPosition, ControllerType.Combat, Team.Good);
                alex.SetState<MortalHost.FlashInState>(updateContext, false);
                updateContext.Spawn(alex);
            }
            bool ryanNotPresent = true;
            foreach (Actor actor in updateContext.GameState.actors)
                if (actor is Ryan) { ryanNotPresent = false; break; }
            if (ryanNotPresent)
            {
                Pixel3D.Position ryanSpawnPosition = SpawnHelpers.GetSpawnPositionFailSafe(updateContext, null, PreferSpawnHeight.Low, null, null, false);
                Ryan ryan = Ryan.Create(updateContext, ryanSpawnPosition, ControllerType.Combat, Team.Good);
                ryan.SetState<MortalHost.FlashInState>(updateContext, false);
                updateContext.Spawn(ryan);
            }
        }

        /// <summary>
        /// The intro needs a first player, a PurpleBee and an Alex; if any lookup fails, the
        /// scenario ends with None. Alex is looked up with false where the boss uses true.
        /// </summary>
        public sbyte PurpleBeeBossFight(UpdateContext updateContext)
        {
            Character character = GetFirstPlayer(updateContext);
            if (character == null) { return (sbyte)Scenarios.None; }

            // Test to see if we've already spawned.
            PurpleBee purpleBee = GetActor<PurpleBee>(updateContext, true);
            if (purpleBee == null) { return (sbyte)Scenarios.None; }
            Alex alex = GetActor<Alex>(updateContext, false);
            if (alex == null) { return (sbyte)Scenarios.None; }

            // Camera.
            if (WasInterrupted<PurpleBee>(purpleBee, updateContext)) { FightHelper.StartBossFight(this, purpleBee, updateContext); return (sbyte)Scenarios.None; }

            switch (currentScenarioStep)
            {
                case 0:
                    updateContext.GameState.dialogue.Clear();
                    cameraTarget = purpleBee;
                    CueLines(updateContext, alex, new TagSet(Symbols.PurpleBee, Symbols.Alex, Symbols.Entrance), purpleBee, true);
                    return 1;

                case 1:
                    // Steps 1 and 2 advance either when the speaker finishes or when
                    // WasAnyoneInterrupted is true. An interruption skips the remaining lines and
                    // starts the fight at once.
                    if (FinishedMyDialogue(alex, updateContext) || WasAnyoneInterrupted(updateContext))
                    {
                        if (WasAnyoneInterrupted(updateContext)) { FightHelper.StartBossFight(this, purpleBee, updateContext); return (sbyte)Scenarios.None; }
                        // PurpleBee is turned toward Alex before its reply is cued.
                        NavigationHelpers.Face(purpleBee, alex);
                        CueLines(updateContext, purpleBee, new TagSet(Symbols.PurpleBee, Symbols.Entrance), alex, true);
                        return 2;
                    }
                    return 1;

                case 2:
                    if (FinishedMyDialogue(purpleBee, updateContext) || WasAnyoneInterrupted(updateContext))
                    {
                        if (WasAnyoneInterrupted(updateContext)) { FightHelper.StartBossFight(this, purpleBee, updateContext); return (sbyte)Scenarios.None; }
                        return 3;
                    }
                    return 2;

                case 3:
                    // Taunts are skipped if the alley defeat flag is already set. Each loop breaks
                    // at its first match, so at most one Bruno line and one brass-knuckles line
                    // are cued. Each bonus goes only to that first matching player.
                    if (!updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
                    {
                        foreach (Character player in updateContext.players)
                            if (player is Bruno) { CueLines(updateContext, purpleBee, new Pixel3D.TagSet(Symbols.PurpleBee, Symbols.Bruno), player, true); if (updateContext.achievementTracker != null) { updateContext.achievementTracker.RegisterCharacterStoryBonus(player.GetPlayerIndex(), purpleBee.Type); } break; }
                        foreach (Character player in updateContext.players)
                            if (player.HeldActor != null && player.HeldActor is BrassKnuckles) { CueLines(updateContext, purpleBee, new Pixel3D.TagSet(Symbols.PurpleBee, Symbols.Weapon), null, true); if (updateContext.achievementTracker != null) { updateContext.achievementTracker.RegisterWeaponStoryBonus(player.GetPlayerIndex(), purpleBee.Type); } break; }
                    }
                    return 4;

                case 4:
                    // Unlike steps 1 and 2, this step checks only PurpleBee's own interruption,
                    // not the allies'.
                    if (FinishedMyDialogue(purpleBee, updateContext) || WasInterrupted<PurpleBee>(purpleBee, updateContext))
                    {
                        FightHelper.StartBossFight(this, purpleBee, updateContext);
                        return (sbyte)Scenarios.None;
                    }
                    return 4;
            }

            return (sbyte)Scenarios.None;
        }
    }
}
