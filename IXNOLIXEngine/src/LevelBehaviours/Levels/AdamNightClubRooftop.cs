/*
 * Runs the rooftop boss encounter with Adam. On each update, BeforeUpdate spawns Adam once the
 * story calls for him and the level is cleared. It then starts the AdamBossFight scenario when
 * TryStartScenarioIfAnyPlayerWithinXRangeOf succeeds with range 125. After that, at intervals of
 * 600 measured by TimeElapsed, it drops in a helicopter of four rich kids while Adam is
 * undefeated, no scenario is running and no rich kid remains. ScenarioTick plays the intro
 * dialogue step by step until FightHelper.StartBossFight hands over to the fight. The fields
 * adamAppeared and lastAirSupportAt carry this progress between updates.
 */
using System;
using System.Linq;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class AdamNightClubRooftop : LevelBehaviour, IAmActTwoContent
    {
        /// <summary>
        /// Set when Adam is spawned and never cleared, so the spawn runs at most once per instance
        /// of this behaviour. It also gates the scenario start below.
        /// </summary>
        bool adamAppeared = false;

        public override MapDistrict District { get { return MapDistrict.RollingwoodEast; } }

        public override bool IsOutdoors { get { return true; } } // Rain and thunder.

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // The adamDefeated flag goes to BossWantsToTeleport. A false answer blocks the
            // teleport before the base rules are consulted.
            if (!BossWantsToTeleport<Adam>(ambulator, updateContext.GameState.storyProgress.adamDefeated, teleporter, updateContext)) { return false; }
            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            bool adamShouldAppear = updateContext.GameState.storyProgress.ShouldAdamAppear;

            if (!adamAppeared)
            {
                // Both conditions must hold in the same update. If either fails, the check simply
                // repeats on the next update.
                if (adamShouldAppear && LevelIsCleared(updateContext))
                {
                    // Uses the first position tagged Symbols.Adam, so the level data must define
                    // at least one.
                    Pixel3D.Position spawnPosition = updateContext.GameState.currentLevel.positions[Symbols.Adam][0].position;
                    Adam adam = Adam.CreateBoss(updateContext, spawnPosition, Team.Evil);
                    updateContext.GameState.actors.Add(adam);
                    FacingHelper.FaceBestCombatTarget(adam, updateContext);
                    adamAppeared = true;
                }
            }

            // lastAirSupportAt doubles as a "fight started" marker. While it is -1, start attempts
            // continue. Setting it to the current frame stops further attempts and begins the
            // first air-support countdown.
            if (lastAirSupportAt == -1 && adamAppeared && TryStartScenarioIfAnyPlayerWithinXRangeOf<Adam>(updateContext, 125, (sbyte)Scenarios.AdamBossFight))
            {
                lastAirSupportAt = updateContext.GameState.frameCounter;
            }

            // Air support is considered only after the fight has started, while Adam is undefeated
            // and while no scenario step is active, so never during dialogue. The timer resets
            // even when nobody is spawned. For example, if kids are still alive at the 600 mark,
            // the next check waits a further 600.
            if (!updateContext.GameState.storyProgress.adamDefeated && lastAirSupportAt != -1 && currentScenarioStep == (sbyte)Scenarios.None && updateContext.TimeElapsed(lastAirSupportAt, 600))
            {
                // Are other rich kids still alive?
                bool otherRichKidsAreAlive = false;
                // Any RichKid actor in the level counts, including ones left over from an earlier
                // wave.
                foreach (Actor actor in updateContext.GameState.actors)
                    if (actor is Actors.Gangs.RichKid) { otherRichKidsAreAlive = true; }

                // Poof some air support in.
                if (!otherRichKidsAreAlive)
                    SpawnAdamAirSupport(updateContext);

                lastAirSupportAt = updateContext.GameState.frameCounter;
            }

            base.BeforeUpdate(updateContext);
        }

        /// <summary>
        /// Creates four combat RichKids on Team.Evil at Position.Zero and adds each to the actor
        /// list. It then builds a RichKids helicopter from those four with
        /// SpawnFactory.CreateHelicopter and adds the helicopter last.
        /// </summary>
        static void SpawnAdamAirSupport(UpdateContext updateContext)
        {
            Actors.Gangs.RichKid richKid;
            richKid = Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
            updateContext.GameState.actors.Add(richKid);
            Actors.Gangs.RichKid richKid2;
            richKid2 = Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
            updateContext.GameState.actors.Add(richKid2);
            Actors.Gangs.RichKid richKid3;
            richKid3 = Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
            updateContext.GameState.actors.Add(richKid3);
            Actors.Gangs.RichKid richKid4;
            richKid4 = Actors.Gangs.RichKid.Create(updateContext, Pixel3D.Position.Zero, ControllerType.Combat, Team.Evil);
            updateContext.GameState.actors.Add(richKid4);
            Actors.Vehicles.Helicopter richKidHelicopter = SpawnFactory.CreateHelicopter(updateContext, Actors.Vehicles.HelicopterType.RichKids, false, richKid, richKid2, richKid3, richKid4);
            updateContext.GameState.actors.Add(richKidHelicopter);
        }

        /// <summary>
        /// Only Adam is ever in story mode here, and only while a scenario step is running. Once
        /// the scenario returns None he is released.
        /// </summary>
        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            return owner is Adam && currentScenarioStep != (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Stays -1 until the boss fight starts. After that it holds the frameCounter value of the
        /// most recent start or air-support check.
        /// </summary>
        int lastAirSupportAt = -1;

        /// <summary>
        /// The steps 1 to 3 used in AdamBossFight have no names here. 0 marks the start and -1
        /// means idle.
        /// </summary>
        enum Scenarios : sbyte { None = -1, AdamBossFight = 0 }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Every non-negative step is routed to AdamBossFight, and whatever it returns becomes
            // the next step.
            if (currentScenarioStep >= (sbyte)Scenarios.AdamBossFight)
                return AdamBossFight(updateContext);
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Step 0 cues the entrance lines, 1 waits for Adam to finish, 2 adds optional taunts, and
        /// 3 waits again and then starts the fight. A missing Adam or missing first player ends the
        /// scenario at once. An interruption also ends it, but starts the boss fight first.
        /// </summary>
        public sbyte AdamBossFight(UpdateContext updateContext)
        {
            Adam adam = GetActor<Adam>(updateContext, true);
            if (adam == null) { return (sbyte)Scenarios.None; }

            Character character = GetFirstPlayer(updateContext);
            if (character == null) { return (sbyte)Scenarios.None; }

            // Camera.
            if (WasInterrupted<Adam>(adam, updateContext)) { FightHelper.StartBossFight(this, adam, updateContext); return (sbyte)Scenarios.None; }

            switch (currentScenarioStep)
            {
                case 0:
                    if (!updateContext.GameState.storyProgress.adamDefeated)
                        cameraTarget = adam;
                    adam.SetState<MortalHost.TalkingState>(updateContext, false);
                    updateContext.GameState.dialogue.Clear();
                    // When Adam is already defeated, the camera is not moved to him and only the
                    // curtain-call lines are cued, then step 1 follows as usual.
                    if (updateContext.GameState.storyProgress.adamDefeated) { CueLines(updateContext, adam, new Pixel3D.TagSet(Symbols.Adam, Symbols.CurtainCall), character, true); return (sbyte)1; }
                    // The variant depends on player count. For example, two players select the
                    // Many lines and one player selects Single.
                    Pixel3D.TagSet tagSet = new Pixel3D.TagSet(Symbols.Adam, Symbols.Entrance, Symbols.One, updateContext.players.Count > 1 ? Symbols.Many : Symbols.Single);
                    CueLines(updateContext, adam, tagSet, character, true);
                    CueLines(updateContext, adam, new Pixel3D.TagSet(Symbols.Adam, Symbols.Entrance, Symbols.Two), character, true);
                    return (sbyte)1;

                case 1:
                    if (FinishedMyDialogue(adam, updateContext)) { return (sbyte)2; }
                    return (sbyte)1;

                case 2:
                    // Exclusive role taunt: Wes.
                    if (!updateContext.GameState.storyProgress.adamDefeated)
                    {
                        // Each loop breaks at its first match, so at most one Wes taunt and one
                        // whip taunt are cued. Each bonus is registered only for that first
                        // matching player. The whip lines are cued with a null target.
                        foreach (Character player in updateContext.players)
                            if (player is Actors.Heroes.Wes) { CueLines(updateContext, adam, new Pixel3D.TagSet(Symbols.Adam, Symbols.Wes), player, true); if (updateContext.achievementTracker != null) { updateContext.achievementTracker.RegisterCharacterStoryBonus(player.GetPlayerIndex(), adam.Type); } break; }
                        foreach (Character player in updateContext.players)
                            if (player.HeldActor is Actors.Weapons.Whip) { CueLines(updateContext, adam, new Pixel3D.TagSet(Symbols.Adam, Symbols.Weapon), null, true); if (updateContext.achievementTracker != null) { updateContext.achievementTracker.RegisterWeaponStoryBonus(player.GetPlayerIndex(), adam.Type); } break; }
                    }
                    return (sbyte)3;

                case 3:
                    if (FinishedMyDialogue(adam, updateContext)) { FightHelper.StartBossFight(this, adam, updateContext); return (sbyte)Scenarios.None; }
                    return (sbyte)3;
            }

            return (sbyte)Scenarios.None;
        }
    }
}
