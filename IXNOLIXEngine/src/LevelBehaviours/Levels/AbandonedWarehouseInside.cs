/*
 * Runs the warehouse interior. Spawning is gated on the same kind of story flags as the elevator,
 * and the room is recorded as cleared once all enemies are defeated. Each tick, every conveyor
 * belt region is applied to physics before the base update runs.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels;
using System.Collections.Generic;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors;
using Pixel3D;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Controllers;

class AbandonedWarehouseInside : LevelBehaviour, IAmActOneContent {
    public override MapDistrict District => MapDistrict.OakHillWest;

    public override void DynamicSpawnTick(UpdateContext updateContext) {
        if (updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse) {
            base.DynamicSpawnTick(updateContext);
        }
    }

    protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion) {
        // Once the room is cleared, enemies stay away until pinkBeeDefeatedInWarehouse is set.
        if (updateContext.GameState.storyProgress.abandonedWarehouseInsideCleared && !updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse) return;

        base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
    }
    public override void BeforeUpdate(UpdateContext updateContext) {
        // Unlike the elevator, the cleared check runs before base.BeforeUpdate, so it sees the
        // enemy state from before this tick's base update.
        if (AllEnemiesDefeated(updateContext)) {
            updateContext.GameState.storyProgress.abandonedWarehouseInsideCleared = true;
        }
        List<Region> conveyors = updateContext.GameState.currentLevel.regions[Symbols.ConveyorBelt];
        if (conveyors != null) {
            foreach (var conveyor in conveyors) {
                // Forward belts pass direction 1 and reverse belts pass -1 to the same physics
                // call. A null region list for either symbol is skipped.
                updateContext.physics.DoStaticGroundConveyorRegion(conveyor.mask, 1);
            }
        }
        conveyors = updateContext.GameState.currentLevel.regions[Symbols.ConveyorBeltReverse];
        if (conveyors != null) {
            foreach (var conveyor in conveyors) {
                updateContext.physics.DoStaticGroundConveyorRegion(conveyor.mask, -1);
            }
        }
        base.BeforeUpdate(updateContext);
    }
}
