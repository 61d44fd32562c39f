/*
 * Provides the shared behaviour of underground base levels. On level start after the game is won,
 * each Evil ambulator is swapped for a FlamingMook in the same place. Each frame, BeforeUpdate
 * runs the base self-destruct once storyProgress.baseDestructStartedAt is set. While time remains,
 * a looping warning sound is kept in countdownAmbientSound. After time runs out, random explosions
 * and screen shake begin, and fixed moments knock down characters, break props and set them on
 * fire with rising severity.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors.NPCs;
using Pixel3D;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    public abstract class UndergroundBaseLevel : LevelBehaviour, IAmActThreeContent
    {
        #region Methods

        public override void BeginLevel(
            UpdateContext updateContext,
            Level previousLevel,
            string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // After the win, replace any enemies found in the level with Flaming mooks for final battle
            if (updateContext.GameState.storyProgress.WonTheGame)
            {
                foreach (var actor in updateContext.GameState.actors)
                {
                    var ambulator = actor as Ambulator;
                    // Only ambulators on Team.Evil are replaced. Players and other teams are kept.
                    if (ambulator != null && ambulator.team == Team.Evil)
                    {
                        // The replacement starts idle with a new FlamingMookController, and copies
                        // the old actor's position, facing and team.
                        var flamingMook = new FlamingMook(updateContext.Definitions.flamingMook);
                        flamingMook.SetState<Ambulator.IdleState>(updateContext);
                        flamingMook.position = ambulator.position;
                        flamingMook.facingLeft = ambulator.facingLeft;
                        flamingMook.team = ambulator.team;
                        flamingMook.controller = new FlamingMookController();
                        updateContext.Spawn(flamingMook);
                        updateContext.Destroy(ambulator);
                    }
                }
                // Spawn cleanup runs only on this won-game path.
                BeginLevelSpawnCleanup(updateContext);
                return;
            }

        }
        
        public override void BeforeUpdate(
            UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            int destructStartedAt = updateContext.GameState.storyProgress.baseDestructStartedAt;
            // A value of -1 means no countdown has started, which also clears the warning sound in
            // the else branch.
            if (destructStartedAt > -1)
            {
                // Frames left before the explosion. For example, if TimeUntilBaseExplodes is T, at
                // frame destructStartedAt + T + 30 the result is -30, and it keeps falling below 0
                // after that.
                var time = Story.StoryProgress.TimeUntilBaseExplodes - (updateContext.GameState.frameCounter - destructStartedAt);
                if (time > 0)
                {
                    // Created only once. Later frames reuse the existing sound until it is nulled.
                    if (countdownAmbientSound == null)
                    {
                        Cue doorsCue = updateContext.Definitions.GetCue(CueName.ArenaTimeoutWarningSound, this);
                        SafeSoundEffect soundtype = updateContext.Definitions.GetSound(doorsCue, 0);
                        countdownAmbientSound = new Audio.AmbientSound(soundtype,
                            -1, doorsCue.volume, doorsCue.pitch,
                            doorsCue.pan);
                    }
                }
                else
                {
                    // Reached at time 0 and after. Time 0 itself gets neither the sound nor the
                    // explosions, which need time below 0.
                    countdownAmbientSound = null;
                }
                // From the first frame past zero, explosions spawn on frames where DutyCycle(3)
                // holds, and screen shake on those where DutyCycle(2) also holds.
                if (time < 0 && updateContext.DutyCycle(3))
                {
                    Position rocketBoomPosition;
                    if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out rocketBoomPosition, PreferSpawnHeight.High))
                    {
                        RocketBoomEffect boom = RocketBoomEffect.Create(updateContext, rocketBoomPosition, null);
                        updateContext.Spawn(boom);
                    }
                    if (updateContext.DutyCycle(2))
                    {
                        updateContext.GroundThumpScreenShake();
                    }
                }
                // Each == test matches a single value of time, so each stage fires on one frame.
                // At -30 every character is knocked down and every breakable prop is forced to
                // break.
                if (time == -30)
                {
                    foreach (var actor in updateContext.GameState.actors)
                    {
                        var character = actor as Character;
                        if (character != null)
                        {
                            character.KnockDown(updateContext, null);
                        }
                        var prop = actor as Prop;
                        if (prop != null && prop.IsBreakable)
                        {
                            prop.ForceBreak(updateContext);
                        }
                    }
                }
                // At -240 every character is turned around and fire damaged.
                if (time == -240)
                {
                    foreach (var actor in updateContext.GameState.actors)
                    {
                        var ambulator = actor as Character;
                        if (ambulator != null)
                        {
                            ambulator.facingLeft = !ambulator.facingLeft;
                            ambulator.FireDamaged(updateContext, null);
                        }
                    }
                }
                // At -340 every character also loses all stamina before the turn-and-burn.
                if (time == -340)
                {
                    foreach (var actor in updateContext.GameState.actors)
                    {
                        var character = actor as Character;
                        if (character != null)
                        {
                            character.stamina = 0;
                            // The cast assumes every player character's controller is a
                            // PlayerController. Any other controller would throw
                            // InvalidCastException.
                            if (character.IsPlayer)
                                ((PlayerController)character.controller).willPower = 0;
                            character.facingLeft = !character.facingLeft;
                            character.FireDamaged(updateContext, null);
                        }
                    }
                }
                // Repeats from -500 every 100 frames (-500, -600, -700, and so on), zeroing
                // stamina and will power each time.
                if (time <= -500 && -time % 100 == 0)
                {
                    foreach (var actor in updateContext.GameState.actors)
                    {
                        var character = actor as Character;
                        if (character != null)
                        {
                            character.stamina = 0;
                            if (character.IsPlayer)
                                ((PlayerController)character.controller).willPower = 0;
                            // Characters already down or being knocked down keep their stamina at
                            // zero but are not hit again.
                            if (!(character.CurrentState is Character.DownedState) &&
                                !(character.CurrentState is Character.IAmBeingKnockedDown))
                            {
                                character.facingLeft = !character.facingLeft;
                                character.FireDamaged(updateContext, null);
                            }
                        }
                    }
                }
            }
            else
            {
                // Covers frames with no countdown, so the warning sound reference is dropped.
                countdownAmbientSound = null;
            }
        }

        #endregion
    }
}
