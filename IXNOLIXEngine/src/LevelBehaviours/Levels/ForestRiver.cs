/*
 * Runs an eastern-forest river level whose three lanes of Caber logs drift left one unit per
 * update. BeginLevel fills each lane and registers its logs as actors. Each BeforeUpdate moves
 * every lane, drops the oldest log once it passes the left edge, and appends new logs behind the
 * rightmost one until the lane's summed width reaches TargetWidth. Each lane list and the actor
 * list hold the same log objects, and the code destroys a log and removes it from its lane
 * together. The level also serves as the river's ambient sound source.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Pixel3D;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Vehicles;
using Pixel3D.Animations;

using IXNOLIX.Engine.LevelBehaviours;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ForestRiver : WaterHazardLevelBehaviour, IAmbientSoundSource, IAmActTwoContent
    {
        AmbientSound riverAmbientSound;

        /// <summary>
        /// The depth of each lane; new logs are created at their lane's Z.
        /// </summary>
        const int Lane1Z = 80;
        const int Lane2Z = 50;
        const int Lane3Z = 15;
        /// <summary>
        /// The summed log width that each lane is refilled up to on every tick.
        /// </summary>
        const int TargetWidth = 1600;

        readonly List<Caber> lane1 = new List<Caber>();
        readonly List<Caber> lane2 = new List<Caber>();
        readonly List<Caber> lane3 = new List<Caber>();

        public override MapDistrict District
        {
            get { return MapDistrict.ForestEast; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool HasSquirrels
        {
            get
            {
                return true;
            }
        }

        public override bool HasHiddenBook
        {
            get
            {
                return true;
            }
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

            // Each lane's logs go into both its list and the actor list; the per-tick motion walks
            // the lists.
            CaberGenerator.FillLane(updateContext.Definitions, 500, 240, Lane1Z, lane1, 155);
            foreach (var l in lane1)
            {
                updateContext.GameState.actors.Add(l);
            }

            CaberGenerator.FillLane(updateContext.Definitions, 500, 640, Lane2Z, lane2);
            foreach (var l in lane2)
            {
                updateContext.GameState.actors.Add(l);
            }

            CaberGenerator.FillLane(updateContext.Definitions, 1000, 760, Lane3Z, lane3);
            foreach (var l in lane3)
            {
                updateContext.GameState.actors.Add(l);
            }
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            // The logs move before base.BeforeUpdate runs in the same update.
            CaberTick(updateContext);
            base.BeforeUpdate(updateContext);
        }

        private void CaberTick(UpdateContext updateContext)
        {
            // Lane 1 keeps a fixed gap of 150, while lanes 2 and 3 draw a new random gap on every
            // update, which matters only on updates that spawn a log.
            LaneMotionTick(updateContext, lane1, Lane1Z, 150);
            LaneMotionTick(updateContext, lane2, Lane2Z, updateContext.random.Next(0, 150));
            LaneMotionTick(updateContext, lane3, Lane3Z, updateContext.random.Next(75, 150));
        }

        /// <summary>
        /// Treats the list's first entry as the oldest log, since SpawnLogs appends new ones at the
        /// end, and the log with the greatest X as the rightmost. An empty lane would leave both
        /// null, so each lane must hold at least one log.
        /// </summary>
        private void LaneMotionTick(UpdateContext updateContext, List<Caber> lane, int z, int minDistanceX = 0)
        {
            Caber first = null, last = null;
            int totalWidth = 0;

            foreach (var log in lane)
            {
                totalWidth += log.currentAnimation.animation.cachedBounds.Width;

                if (first == null)
                {
                    first = log;
                }

                if (last == null || log.position.X > last.position.X)
                {
                    last = log;
                }

                log.position.X -= 1;
            }

            var firstVehicleWidth = first.currentAnimation.animation.cachedBounds.Width;

            const int LeftX = -620;
            {
                var lastBounds = last.currentAnimation.animation.cachedBounds;
                var lastVehicleWidth = lastBounds.Width;

                // A log is dropped once its X falls below LeftX minus half its width; with LeftX
                // at -620, a log 100 wide goes when X < -670. At most one log leaves per update.
                if (first.position.X < LeftX - firstVehicleWidth / 2)
                {
                    updateContext.Destroy(first);
                    lane.Remove(first);
                    totalWidth -= lastVehicleWidth;
                }

                SpawnLogs(updateContext, TargetWidth, z, lane, totalWidth, last, lastBounds, minDistanceX);
            }
        }

        /// <summary>
        /// Keeps adding logs after the rightmost one until totalWidth reaches targetWidth, so one
        /// call can spawn several logs, or none if the lane is already full.
        /// </summary>
        void SpawnLogs(
            UpdateContext updateContext,
            int targetWidth,
            int z,
            List<Caber> lane,
            int totalWidth,
            Caber lastLog,
            Bounds lastVehicleBounds,
            int minDistanceX)
        {
            while (totalWidth < targetWidth)
            {
                // Starts the new log past the last one's right bound plus the gap; a last log at X
                // 200 with endX 60 and a gap of 150 puts the new one at 410.
                var position = new Position(lastLog.position.X + lastVehicleBounds.endX + minDistanceX, 0, z);
                var newLog = CaberGenerator.Create(updateContext.Definitions, position);

                // We need to place the new log a little away depending on the collider to not mix/collide
                var newLogBounds = newLog.currentAnimation.animation.cachedBounds;
                var newLogMask = newLog.GetAlphaMask();
                var lastLogMask = lastLog.GetAlphaMask();
                // Moves the new log right one unit at a time until its alpha mask no longer
                // overlaps the previous log's, then adds minDistanceX once more.
                while (newLogMask.CollidesWith(lastLogMask))
                {
                    newLog.position.X++;
                    newLogMask = newLog.GetAlphaMask();
                    lastLogMask = lastLog.GetAlphaMask();
                }
                newLog.position.X = newLog.position.X + minDistanceX;

                // Logs that use the bronco animation set sit 3 units deeper in Z than their lane.
                if (newLog.animationSet == updateContext.Definitions.bronco)
                {
                    newLog.position.Z += 3;
                }

                lastLog = newLog;
                totalWidth += newLogBounds.Width;
                updateContext.GameState.actors.Add(newLog);
                lane.Add(newLog);
            }
        }

        /// <summary>
        /// The river loop is reported from Position.Zero, facing right, with no AnimationSet.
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
