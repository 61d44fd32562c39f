/*
 * Runs a window-washer platform ride. BeginLevel caches the platform. Once the level is cleared
 * and adamDefeated is set, each BeforeUpdate counts the players standing on the platform and
 * starts the ride when all of them are on. From then on, every update starts the platform, fuse
 * boxes and pulleys and raises each WindowWasherPart by 1. While the platform is in its moving
 * state, good-team controllers get empty input. When the platform reaches Y 192, the level warps
 * and the players are re-placed on the platform found there.
 */
using System;
using Pixel3D;
using Microsoft.Xna.Framework;

using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;

using Pickup = IXNOLIX.Engine.Actors.Pickup;
using CharmType = IXNOLIX.Engine.Actors.CharmType;
using State = IXNOLIX.Engine.Actors.MortalHost.State;
using CharacterType = IXNOLIX.Engine.Actors.CharacterType;
using InputState = fwd.rollback.InputState;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class KrugerBehindBuilding : LevelBehaviour, IAmActTwoContent, IDontReportCrime
    {
        public override MapDistrict District
        {
            get { return MapDistrict.MervilleCentral; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool IsStreet
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Holds the players' positions just before the warp, in the order of
        /// updateContext.players; the second loop reads them back in that same order.
        /// </summary>
        private readonly Position[] platformPositions = new Position[4];
        private WindowWasherPlatform platform;

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // True for every owner whenever the platform is in MovingState, regardless of which
            // controller asks.
            return (platform.CurrentState is WindowWasherPlatform.MovingState);
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            // Keep the players still while the platform moves.
            if (owner.team == Team.Good)
            {
                // Good-team owners get empty input; any other team falls through to the base
                // behaviour.
                nextInputState = default(InputState);
                return true;
            }

            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            // Normal start stuff.
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            this.platform = this.GetActor<WindowWasherPlatform>(updateContext, true);
        }

        private bool didPlatformStart;

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // Activate platform once Adam is defeated.
            bool method = updateContext.GameState.storyProgress.adamDefeated;
            // Only checked until the ride starts. With zero players, the count of 0 already meets
            // the requirement.
            if (!this.didPlatformStart && this.LevelIsCleared(updateContext))
            {
                if (method)
                {
                    int i = 0;
                    // Counts players among the platform's stack children, meaning those resting on
                    // it.
                    foreach (Actor actor in updateContext.physics.GetStackChildren(this.platform))
                    {
                        if (actor.IsPlayer)
                        {
                            i++;
                        }
                    }

                    // We wait for all of the players that are in the game to get on.
                    if (i >= updateContext.players.Count)
                    {
                        this.didPlatformStart = true;
                    }
                }
            }

            // Run the platform and its parts.
            if (this.didPlatformStart)
            {
                // Start is called on every update once the ride has begun, not just on the first
                // one.
                this.platform.Start(updateContext);

                foreach (var actor in updateContext.GameState.actors)
                {
                    if (actor is WindowWasherFuseBox)
                    {
                        ((WindowWasherFuseBox)actor).Start(updateContext);
                    }
                    if (actor is WindowWasherPulley)
                    {
                        ((WindowWasherPulley)actor).Start(updateContext);
                    }
                    if (actor is WindowWasherPart)
                    {
                        // Each frame the ride runs, every WindowWasherPart rises by 1, keeping the
                        // parts moving with the platform.
                        actor.position.Y += 1;
                    }
                }
            }

            // Go to next level / exit through window after platform arrives
            if (this.platform.position.Y >= 192)
            {
                // Record continuing character positions on the platform.
                int index = 0;
                foreach (var player in updateContext.players)
                {
                    platformPositions[index] = player.position;
                    index++;
                }

                // Go to the top of the building!
                this.WarpToNextLevel(updateContext);

                // Transform the players using the platform's new position (keeps their positions consistent on it)
                WindowWasherPlatform movedPlatform = this.GetActor<WindowWasherPlatform>(updateContext, true);
                var delta  = movedPlatform.position - this.platform.position;
                index = 0;
                foreach (var player in updateContext.players)
                {
                    var pos = platformPositions[index];
                    player.position.X = pos.X + delta.X;
                    player.position.Z = pos.Z + delta.Z;
                    index++;
                }
            }
        }
    }
}
