/*
 * Gates enemy spawning in the warehouse elevator on two story flags. Dynamic spawns run only once
 * pinkBeeDefeatedInWarehouse is set. After each base update, a room with all enemies defeated is
 * marked abandonedWarehouseElevatorCleared.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Controllers;

class AbandonedWarehouseElevator : LevelBehaviour, IAmActOneContent {
    public override MapDistrict District => MapDistrict.OakHillWest;

    public override void DynamicSpawnTick(UpdateContext updateContext) {
        if (updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse) {
            base.DynamicSpawnTick(updateContext);
        }
    }
    protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion) {
        // A cleared elevator spawns nothing until pinkBeeDefeatedInWarehouse is set. After that
        // flag is set, enemies spawn again even though the cleared flag stays true.
        if (updateContext.GameState.storyProgress.abandonedWarehouseElevatorCleared && !updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse) return;

        base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
    }
    public override void BeforeUpdate(UpdateContext updateContext) {
        base.BeforeUpdate(updateContext);
        if (AllEnemiesDefeated(updateContext)) {
            updateContext.GameState.storyProgress.abandonedWarehouseElevatorCleared = true;
        }
    }
}
