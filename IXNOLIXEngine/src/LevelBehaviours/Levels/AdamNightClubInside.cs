/*
 * Level behaviour for the club interior. Both overrides apply the same gate: any teleporter whose
 * target is the elevator level is refused while the story flag backerDerrickDefeated is false, and
 * every other teleport is left to the base class.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class AdamNightClubInside : LevelBehaviour, IAmActTwoContent
    {
        /// <summary>
        /// This is compared by plain string equality with teleporter.TargetLevel, so it must match
        /// the level's target path exactly, backslash included.
        /// </summary>
        const string RooftopEgressLevel = @"levels\elevator-level";

        public override MapDistrict District { get { return MapDistrict.RollingwoodEast; } }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // Can't go back to rooftop until Derrick is dead.
            if (teleporter.TargetLevel == RooftopEgressLevel && !updateContext.GameState.storyProgress.backerDerrickDefeated) { return false; }
            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // Can't go back to rooftop until Derrick is dead.
            if (teleporter.TargetLevel == RooftopEgressLevel && !updateContext.GameState.storyProgress.backerDerrickDefeated) { return false; }
            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }
    }
}
