/*
 * Runs the area behind the school, where an enemy reaching the manhole opens it and sends play on
 * to the next level. BeginLevel saves a checkpoint and finds the manhole. BeforeUpdate watches the
 * manhole regions, stamps when the manhole is fully open and warps 30 later. While the manhole is
 * opening, the level is in story mode and control input is replaced with an empty InputState.
 * Teleporters stay unusable until the first mission is given.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using fwd.rollback;
using IXNOLIX.Engine.Actors.Bosses;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class RiverCityHighBehind : RCHSLevel, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.RCHSEast; } }
        public override bool IsOutdoors { get { return true; } }

        /// <summary>
        /// Frame at which the manhole was first seen open, or -1 before that.
        /// </summary>
        private int manholeOpenedAt = -1;
        private Manhole manhole;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            this.manhole = GetActor<Manhole>(updateContext);

            SaveLevelCheckpoint(updateContext, targetSpawn);
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            return this.manhole.IsOpening;
        }

        /// <summary>
        /// During story mode the input is blanked out, so nothing is pressed while the manhole
        /// opens.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            nextInputState = new InputState();
            return true;
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // Players can't use teleporters before the first mission is given.
            if (updateContext.GameState.storyProgress.firstMissionGiven == false)
                return false;

            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // Before the first mission, the ManholeAct1 region is checked first. If it has no
            // matching opponent, and in all later cases, the Manhole region is checked instead.
            if (updateContext.GameState.storyProgress.firstMissionGiven == false && NavigationHelpers.IsAnyOpponentInRegion(updateContext, Team.Evil, Symbols.ManholeAct1))
                this.manhole.Open(updateContext);
            else if (NavigationHelpers.IsAnyOpponentInRegion(updateContext, Team.Evil, Symbols.Manhole))
                this.manhole.Open(updateContext);

            // The open time is stamped only once, and the warp follows when 30 has passed since
            // that stamp.
            if (this.manholeOpenedAt == -1 && this.manhole.IsOpen)
                this.manholeOpenedAt = updateContext.GameState.frameCounter;

            if (this.manholeOpenedAt > -1 && updateContext.TimeElapsed(this.manholeOpenedAt, 30))
                this.WarpToNextLevel(updateContext);
        }
    }
}
