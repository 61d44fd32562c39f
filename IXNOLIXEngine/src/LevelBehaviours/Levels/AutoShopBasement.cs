/*
 * Basement of the auto shop in SticksvilleEast. The trapdoor starts closed, and it opens once
 * something is stacked on the pallets. Players can only leave through a teleporter after the
 * trapdoor has finished opening. On entry, the story's last level is set to the level named by
 * this level's NextLevel property, with the default spawn.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class AutoShopBasement : LevelBehaviour, IAmActOneContent
    {
        /// <summary>
        /// Both actors are looked up once in BeginLevel and used every tick.
        /// </summary>
        private Pallets pallets;

        private TrapDoor trapdoor;

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.SticksvilleEast;
            }
        }

        /// <summary>
        /// The level must contain a TrapDoor, because it is used right after lookup with no null
        /// check.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            pallets = GetActor<Pallets>(updateContext);
            trapdoor = GetActor<TrapDoor>(updateContext);
            trapdoor.SetAsClosed(updateContext);
            string symbol = updateContext.GameState.currentLevel.properties.GetString(Symbols.NextLevel);
            Level nextLevel = updateContext.Definitions.levels[symbol];
            updateContext.GameState.storyProgress.lastLevel = nextLevel;
            updateContext.GameState.storyProgress.lastLevelTargetSpawn = Symbols.DefaultSpawn;
            CueLinesToRandomPlayers(updateContext, new TagSet(new[] { Symbols.ArrivedAtAutoShopBasement }));
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // Teleporting is refused until the trapdoor animation has finished.
            return trapdoor.IsFinished;
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            if(trapdoor.IsStopped)
            {
                // The loop only checks whether GetStackChildren yields any child at all.
                bool hasChild = false;
                var children = updateContext.physics.GetStackChildren(pallets);
                foreach (var child in children)
                {
                    hasChild = true;
                    break;
                }
                if (hasChild)
                {
                    trapdoor.SetAsOpening(updateContext);
                }
            }
        }
    }
}
