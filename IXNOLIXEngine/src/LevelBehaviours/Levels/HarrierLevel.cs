/*
 * Drives a level set on a flying aircraft: a scripted meeting with Wes that ends in a boss fight,
 * a scrolling skyline, and a crash once Wes is beaten. BeginLevel caches the Harrier and cockpit
 * actors, builds the engine loop sound, suspends the players and starts the WesBossFight scenario.
 * ScenarioTick then advances WesBossFight by one step per call. Each step returns the next step
 * number, its own number to wait, or None to end. BeforeUpdate scrolls the skyline offset that
 * TryGetShimPosition adds to non-fixed shims. Once Wes has both landed and been defeated,
 * BeforeUpdate starts the crash: it spawns explosions on the hull and lowers both actors until the
 * level warps.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;

using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Navigation;

using Pickup = IXNOLIX.Engine.Actors.Pickup;
using CharmType = IXNOLIX.Engine.Actors.CharmType;
using State = IXNOLIX.Engine.Actors.MortalHost.State;
using IdleState = IXNOLIX.Engine.Actors.Ambulator.IdleState;
using LandingState = IXNOLIX.Engine.Actors.Ambulator.LandingState;
using CharacterType = IXNOLIX.Engine.Actors.CharacterType;
using InputState = fwd.rollback.InputState;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class HarrierLevel : LevelBehaviour, IAmbientSoundSource, IAmActTwoContent
    {
        /// <summary>
        /// Frame number at which the crash began, or -1 while not crashing. It is set once in
        /// BeforeUpdate and copied to the harrier and cockpit, so all three share one start time.
        /// </summary>
        private int crashStartedAt = -1;

        /// <summary>
        /// Named scenario values. Steps 1 to 8 are plain numbers returned by WesBossFight, and None
        /// ends the scenario.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,

            WesBossFight = 0,
        }

        public override MapDistrict District
        {
            get { return MapDistrict.MervilleHarrier; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        /// <summary>
        /// Neither dynamic nor regular enemy spawning happens here; the only enemy is the Wes that
        /// step 3 of the scenario spawns.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext) { }

        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion) { }

        /// <summary>
        /// Cached in BeginLevel. BeforeUpdate and FireballTick read them on every crash frame.
        /// </summary>
        private Harrier harrier;
        private HarrierCockpit cockpit;

        /// <summary>
        /// skylineY stays within 0 to 850 and offsets non-fixed shims. fallingY counts the frames
        /// of descent during the crash.
        /// </summary>
        private int skylineY;
        private int fallingY;

        private AmbientSound engineAmbientSound;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            // Normal start stuff.
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Cache this for later.
            this.harrier = this.GetActor<Harrier>(updateContext, true);
            this.cockpit = this.GetActor<HarrierCockpit>(updateContext, true);

            // Built only on the first BeginLevel. Later entries into this behaviour reuse the same
            // AmbientSound instance through the IAmbientSoundSource members.
            if (engineAmbientSound == null)
            {
                // Make engine ambient sound.
                var engineCue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                var sound = updateContext.Definitions.GetSound(engineCue, 0);

                engineAmbientSound = new AmbientSound(sound, 300, engineCue.volume, engineCue.pitch, engineCue.pan);
            }

            // Get everyone ready.
            foreach (var player in updateContext.players)
            {
                // Players are grounded and put in their general state before being suspended, so
                // the scene starts with no one mid-action. suspendByStory is cleared again in
                // steps 1 and 2.
                player.UpdateOnGround(updateContext);
                player.GoToGeneralState(updateContext);
                player.suspendByStory = true;
            }

            // Start the scene.
            this.SetScenario(updateContext, (sbyte)Scenarios.WesBossFight);
            // inScene makes IsInStoryMode true for every owner until step 1 clears it.
            this.inScene = true;
        }

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);

            // Clean up anyone still suspended by the story.
            updateContext.GameState.CleanupSuspendedByStory();
        }

        private bool inScene;
        private bool wesAppeared;

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // Scroll vertically.
            if (updateContext.DutyCycle(1))
            {
                // The offset grows by 1 whenever DutyCycle(1) passes and wraps to 0 once it
                // exceeds 850. For example, 850 becomes 851 and is reset to 0 in the same frame,
                // so TryGetShimPosition never sees more than 850.
                this.skylineY += 1;
            }
            if (this.skylineY > 850)
            {
                this.skylineY = 0;
            }

            // If the ship is crashing,
            if (crashStartedAt > -1)
            {
                // If it's after the initial wobble, start descending and wait.
                if (updateContext.TimeElapsed(crashStartedAt, 180))
                {
                    // Descend.
                    this.harrier.position.Y -= 1;
                    // Both actors drop by the same amount, so the cockpit keeps its offset from
                    // the hull.
                    this.cockpit.position.Y -= 1;
                    // The warp is requested once fallingY passes 200, which is the 201st frame of
                    // descent after the 180-frame wobble.
                    this.fallingY++;

                    // Wait until we're offscreen to finish the level.
                    if (this.fallingY > 200)
                    {
                        this.WarpToNextLevel(updateContext);
                    }
                }
            }

            // wesAppeared is only set in step 4 once Wes has landed, so the crash and fireballs
            // cannot begin before he is on the ship.
            if (this.wesAppeared && updateContext.GameState.storyProgress.wesDefeated)
            {
                // Start crashing now.
                if (crashStartedAt == -1)
                {
                    // Recorded only on the first qualifying frame. Later frames skip this block
                    // and just keep spawning explosions.
                    crashStartedAt = updateContext.GameState.frameCounter;
                    harrier.crashingStartedAt = crashStartedAt;
                    cockpit.crashingStartedAt = crashStartedAt;
                }

                FireballTick(updateContext);
            }
        }

        private void FireballTick(UpdateContext updateContext)
        {
            if (updateContext.DutyCycle(3))
            {
                // Picks a random point inside the hull's alpha mask bounds and spawns an explosion
                // only if that mask pixel is set; a miss simply skips this turn. For example,
                // bounds X 10 with width 100 and a roll of 37 give x = 47.
                var alphaMask = harrier.GetAlphaMask();
                var bounds = alphaMask.Bounds;

                var x = bounds.X + updateContext.random.Next(bounds.Width);
                var y = bounds.Y + updateContext.random.Next(bounds.Height);

                if (alphaMask.GetOrDefault(x, y, false)) // It's on the harrier.
                {
                    // z is the harrier's Z plus its physicsStartZ, minus 1. For example, Z 0 and
                    // physicsStartZ 5 give z = 4, so mask point (47, 30) becomes Position(47, 26,
                    // 4).
                    var z = harrier.position.Z + harrier.animationSet.physicsStartZ - 1;
                    var position = new Position(x, y - z, z);
                    if (this.crashStartedAt > -1)
                    {
                        // Once crashing, the explosion is placed 20 lower than the mask point to
                        // follow the descending hull.
                        position.Y -= 20;
                    }

                    var shootingBoom = RocketBoomEffect.Create(updateContext, position, harrier);

                    updateContext.Spawn(shootingBoom);
                }
            }
        }

        public override bool TryGetShimPosition(int i, Shim shim, out Position position)
        {
            // Shims with the Fixed property keep their position; all others are moved by skylineY
            // so the backdrop scrolls. The method returns true in both cases.
            if (shim.properties.ContainsKey(Symbols.Fixed))
            {
                position = shim.Position;
            }
            else
            {
                position = new Position(shim.Position.X, shim.Position.Y + this.skylineY, shim.Position.Z);
            }

            return true;
        }

        /// <summary>
        /// The engine loop is reported at the origin, not facing left, and with no animation set.
        /// </summary>
        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return this.engineAmbientSound; }
        }

        Position IAmbientSoundSource.Position
        {
            get { return Position.Zero; }
        }

        bool IAmbientSoundSource.FacingLeft
        {
            get { return false; }
        }

        AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Every owner is in story mode while inScene is set. After step 1 clears it, only Wes
            // stays in story mode, for as long as the scenario step is not None.
            return this.inScene || (owner is Wes && this.currentScenarioStep != (sbyte)Scenarios.None);
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            // Don't let controls affect you during the Wes fight, he's controlling it all.
            nextInputState = default(InputState);
            return true;
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Every step from 0 upward goes through WesBossFight; a None step simply returns None.
            if (currentScenarioStep >= (sbyte)Scenarios.WesBossFight)
            {
                return this.WesBossFight(updateContext);
            }

            return (sbyte)Scenarios.None;
        }

        public sbyte WesBossFight(UpdateContext updateContext)
        {
            // With no first player the scenario ends at once. Otherwise p1 is the partner for the
            // one-on-one dialogue lines.
            var p1 = GetFirstPlayer(updateContext);
            if (p1 == null)
            {
                return (sbyte)Scenarios.None;
            }

            switch (currentScenarioStep)
            {
                // player enters
                case 0:
                    foreach (var player in updateContext.players)
                    {
                        // Each player gets the boss-fight charm and turns toward X = 0. A player
                        // at X >= 0 faces left; any other player faces right.
                        player.SpawnCharm(updateContext, CharmType.BossFight);

                        // Face Wes.
                        player.facingLeft = player.position.X >= 0;
                    }

                    // players speak
                    if (updateContext.players.Count <= 1)
                    {
                        // With one player (or none) the single-speaker entrance lines are used.
                        // With two or more, the group lines are spread across random players.
                        CueLine(updateContext, CycleRandomPlayer(updateContext, this.speakerState),
                            new TagSet(Symbols.Harrier, Symbols.Entrance, Symbols.Single));
                    }
                    else
                    {
                        CueLinesToRandomPlayers(updateContext,
                            new TagSet(Symbols.Harrier, Symbols.Entrance, Symbols.Many));
                    }

                    // Each case returns the step to run on the next tick, or its own number to
                    // stay where it is.
                    return 1;

                // finish talking
                case 1:
                    // Step 1 holds until the entrance dialogue ends, then releases the players and
                    // clears inScene.
                    if (FinishedAllDialogue(updateContext))
                    {
                        // Let controls resume, though there's probably nothing to do.
                        foreach (var player in updateContext.players)
                        {
                            player.suspendByStory = false;
                        }

                        this.inScene = false;
                        return 2;
                    }

                    return 1;

                // Ok let's go
                case 2:
                    // Step 2 waits on WaitFor(60 * 2), then sets didRun on every player and
                    // releases them again.
                    if (WaitFor(60 * 2))
                    {
                        // Let players resume input, and run off.
                        foreach (var player in updateContext.players)
                        {
                            player.suspendByStory = false;
                            player.didRun = true;
                        }

                        this.inScene = false;
                        return 3;
                    }

                    return 2;

                // Wait for everyone to probably hit the ground
                case 3:

                    // Step 3 stays put while any player is in the air. didRun is cleared player by
                    // player as each is checked. A further WaitFor(60 * 2) follows before Wes
                    // appears.
                    foreach (var player in updateContext.players)
                    {
                        if (!player.OnGround)
                        {
                            return 3;
                        }
                        player.didRun = false;
                    }

                    if (!WaitFor(60 * 2))
                    {
                        return 3;
                    }

                    // Wes spawns 150 above the level's first Wes marker, in his rolling animation,
                    // and the camera follows him.
                    var wesPosition = updateContext.GameState.currentLevel.positions[Symbols.Wes][0].position;
                    wesPosition.Y += 150;
                    var wes = Wes.CreateBoss(updateContext, wesPosition, Team.Evil);
                    wes.SetAnimation(new TagSet(Symbols.Rolling), updateContext);
                    updateContext.Spawn(wes);
                    this.cameraTarget = wes;

                    foreach (var player in updateContext.players)
                    {
                        NavigationHelpers.Face(player, wes);
                    }

                    // Wes lands on the ship.
                    return 4;

                // both enter
                case 4:
                    // Steps 4 to 8 fetch Wes again on each tick and end the scenario if he is
                    // gone.
                    var wes2 = this.GetActor<Wes>(updateContext, true);
                    if (wes2 == null)
                    {
                        return (sbyte)Scenarios.None;
                    }
                    // Wes keeps rolling until he is on the ground or idle. Then the landing state
                    // starts, and wesAppeared enables the crash check in BeforeUpdate.
                    if (!wes2.OnGround && !(wes2.CurrentState is IdleState))
                    {
                        wes2.UpdateRollingFrame(128);
                        return 4;
                    }
                    wes2.SetState<LandingState>(updateContext);
                    this.wesAppeared = true;

                    // time for dialogue!
                    return 5;

                // Wes talks
                case 5:
                    // One WaitFor(60) after landing, Wes switches to talking and addresses p1.
                    if (WaitFor(60))
                    {
                        var wes3 = this.GetActor<Wes>(updateContext, true);

                        if (wes3 == null)
                        {
                            return (sbyte)Scenarios.None;
                        }

                        wes3.SetState<MortalHost.TalkingState>(updateContext);
                        CueLines(updateContext, wes3, new TagSet(Symbols.Wes, Symbols.Entrance, Symbols.One), p1, true);
                        return 6;
                    }
                    else
                    {
                        return 5;
                    }

                // one player speaks
                case 6:
                    var wes4 = this.GetActor<Wes>(updateContext, true);

                    if (wes4 == null)
                    {
                        return (sbyte)Scenarios.None;
                    }
                    // Steps 6 and 7 advance when the dialogue ends. If WasInterrupted reports that
                    // Wes was interrupted, the boss fight starts at once and the scenario ends,
                    // skipping the remaining lines.
                    if (FinishedAllDialogue(updateContext) || WasInterrupted(wes4, updateContext))
                    {
                        if (WasInterrupted(wes4, updateContext))
                        {
                            FightHelper.StartBossFight(this, wes4, updateContext);
                            return (sbyte)Scenarios.None;
                        }

                        // The camera stops following Wes before p1 replies.
                        this.cameraTarget = null;
                        CueLines(updateContext, p1, new TagSet(Symbols.Wes, Symbols.Entrance, Symbols.One, Symbols.Player), wes4, true);
                        return 7;
                    }
                    return 6;

                // Wes speaks
                case 7:
                    var wes5 = this.GetActor<Wes>(updateContext, true);

                    if (wes5 == null)
                    {
                        return (sbyte)Scenarios.None;
                    }
                    if (FinishedAllDialogue(updateContext) || WasInterrupted(wes5, updateContext))
                    {
                        if (WasInterrupted(wes5, updateContext))
                        {
                            FightHelper.StartBossFight(this, wes5, updateContext);
                            return (sbyte)Scenarios.None;
                        }

                        CueLines(updateContext, wes5, new TagSet(Symbols.Wes, Symbols.Entrance, Symbols.Two), p1, true);

                        // At most one extra exchange is queued, for the first player who is Chris
                        // or Wes. The break stops the loop after that first match. The achievement
                        // tracker is used only when present.
                        foreach (var player in updateContext.players)
                        {
                            if (player is Chris || player is Wes)
                            {
                                CueLines(updateContext, wes5, new TagSet(Symbols.Wes, Symbols.Chris), player, true);

                                if (updateContext.achievementTracker != null)
                                {
                                    updateContext.achievementTracker.RegisterCharacterStoryBonus(player.GetPlayerIndex(), wes5.Type);
                                }

                                break;
                            }
                        }

                        foreach (var player in updateContext.players)
                        {
                            // Likewise, only the first player holding a Boomerang triggers the
                            // weapon line, which has no target.
                            if (player.HeldActor is Boomerang)
                            {
                                CueLines(updateContext, wes5, new TagSet(Symbols.Wes, Symbols.Weapon), null, true);

                                if (updateContext.achievementTracker != null)
                                {
                                    updateContext.achievementTracker.RegisterWeaponStoryBonus(player.GetPlayerIndex(), wes5.Type);
                                }

                                break;
                            }
                        }

                        return 8;
                    }
                    return 7;

                // fight start
                case 8:
                    var wes6 = this.GetActor<Wes>(updateContext, true);

                    if (wes6 == null)
                    {
                        return (sbyte)Scenarios.None;
                    }
                    // Step 8 starts the boss fight once the last lines finish or are interrupted.
                    // Either way the scenario ends with None.
                    if (FinishedAllDialogue(updateContext) || WasInterrupted(wes6, updateContext))
                    {
                        FightHelper.StartBossFight(this, wes6, updateContext);

                        return (sbyte)Scenarios.None;
                    }
                    return 8;
            }

            // Any step number not handled above ends the scenario.
            return (sbyte)Scenarios.None;
        }
    }
}
