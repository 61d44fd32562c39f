/*
 * Sets up an outdoor central-forest trail with water hazards. On entry it prepares a looping river
 * sound, sometimes removes Wilson, and then runs the spawn cleanup. The level itself acts as the
 * ambient sound source, fixed at the origin with no animation.
 */
using Microsoft.Xna.Framework;

using Pixel3D;

using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ForestBikeTrail : WaterHazardLevelBehaviour, IAmbientSoundSource, IAmActTwoContent
    {
        /// <summary>
        /// Built on the first BeginLevel and kept for later entries, so the cue lookup happens once
        /// per behaviour instance.
        /// </summary>
        AmbientSound riverAmbientSound;

        public override MapDistrict District
        {
            get { return MapDistrict.ForestCentral; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            if (riverAmbientSound == null)
            {
                var cue = updateContext.Definitions.GetCue(CueName.RiverLoopSound, this);
                var sound = updateContext.Definitions.GetSound(cue, 0);
                riverAmbientSound = new AmbientSound(sound, -1, cue.volume, cue.pitch, cue.pan);
            }

            // Wilson stays only when NextBoolean(25) returns true; otherwise he is destroyed
            // before BeginLevelSpawnCleanup runs.
            var drinkBeer = updateContext.random.NextBoolean(25);
            if (drinkBeer == false)
            {
                var actor = GetActor<Wilson>(updateContext);
                if (actor != null)
                {
                    updateContext.Destroy(actor);
                }
            }

            BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// These explicit interface members report the river loop as coming from Position.Zero,
        /// facing right, with no AnimationSet.
        /// </summary>
        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return riverAmbientSound; }
        }

        Position IAmbientSoundSource.Position
        {
            get { return Position.Zero; }
        }

        bool IAmbientSoundSource.FacingLeft
        {
            get { return false; }
        }

        Pixel3D.Animations.AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }
    }
}
