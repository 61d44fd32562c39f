/*
 * Extension on LevelBehaviour that hands a boss over from scripted dialogue to the fight. It
 * clears the boss's dialogue and drops the camera target. If the boss's dialogue was not
 * interrupted, the boss goes idle; if it was, the boss performs its interruption block push.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Heroes;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal static class FightHelper
    {
        public static void StartBossFight(this LevelBehaviour levelBehaviour, Character boss, UpdateContext updateContext)
        {
            LevelBehaviour.ClearMyDialogue(boss, updateContext);
            // Dropping cameraTarget releases any scripted camera focus before the fight starts.
            levelBehaviour.cameraTarget =null;
            if (boss != null)
            {
                if (!LevelBehaviour.WasInterrupted(boss, updateContext))
                {
                    boss.SetState<Ambulator.IdleState>(updateContext, true); //Wait for player to smash trigger
                }
                else
                {
                    // This is the same idle-or-block-push choice that
                    // RiverCityHighEmptyClass.StartBossFight makes for each cop and Abobo.
                    boss.DoInterruptionBlockPush(updateContext);
                }
            }
        }
    }
}
