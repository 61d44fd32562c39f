/*
 * Versus arena with a moving floor, weapons that drop onto it and Abobo spawns tied to a door.
 * Every tick BeforeUpdate pushes the ground inside the ConveyorBelt regions and now and then
 * spawns a random weapon. It spawns an Abobo whenever the door is open and none exists, and on a
 * long cycle opens the door while the arena has enemies.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
    using Pixel3D;
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Actors.Bosses;
    using IXNOLIX.Engine.Actors.Weapons;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.Story;

    internal class ConveyorBelt : VersusLevel
    {
        /// <summary>
        /// Weapon pool for the conveyor spawns; the index comes from random.Next() modulo its
        /// length.
        /// </summary>
        private static readonly WeaponType[] ConveyorWeapons = new WeaponType[]
        {
            WeaponType.Crate,
            WeaponType.IceBlock,
            WeaponType.Bat,
            WeaponType.Rock,
            WeaponType.Baseball,
            WeaponType.Pipe,
        };

        /// <summary>
        /// An empty override, so base dynamic spawning does not run here; the spawns in this level
        /// come from BeforeUpdate.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext) { }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            var items = updateContext.GameState.currentLevel.regions[Symbols.ConveyorBelt];
            if (items != null)
            {
                foreach (var r in items)
                {
                    // mask, speedX, speedY
                    updateContext.physics.DoStaticGroundConveyorRegion(r.mask, 1, 0);
                }
            }

            var weaponSpawns = updateContext.GameState.currentLevel.positions[Symbols.WeaponSpawn];
            // Spawning is tried only on DutyCycle(180) ticks, and then only when NextBoolean(25)
            // passes. For example, random.Next() of 14 with 3 spawn points picks index 2; the
            // weapon appears 20 left of that point and flashes white for 8 frames.
            if (updateContext.DutyCycle(180) &&
                updateContext.random.NextBoolean(25))
            {
                Position pos = weaponSpawns[updateContext.random.Next() % weaponSpawns.Count].position;
                WeaponType weaponType = ConveyorWeapons[updateContext.random.Next() % ConveyorWeapons.Length];
                pos.X -= 20;

                Weapon weapon = Weapon.Create(updateContext, weaponType, pos);
                weapon.whiteFlashFrames = 8;

                updateContext.Spawn(weapon);
            }

            Door door = GetActor<Door>(updateContext, true);

            Abobo abobo = GetActor<Abobo>(updateContext, true);

            // While the door stays open, a new Abobo follows each one that is gone. The type is
            // Next() % 3, so only the first three AboboType values occur.
            if (door.IsOpen && abobo == null)
            {
                Position pos = updateContext.GameState.currentLevel.positions[Symbols.SpawnEnemy][0].position;
                AboboType type = (AboboType)(updateContext.random.Next() % 3);

                Abobo spawn = Abobo.Create(updateContext, pos, type, ControllerType.Combat, Team.Hazard);
                updateContext.Spawn(spawn);
            }

            if (this.ArenaHasEnemies && updateContext.DutyCycle(900))
            {
                if (abobo == null)
                {
                    door.Open(updateContext);
                }
            }

            base.BeforeUpdate(updateContext);

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }
    }
}
