/*
 * Flashback level with no dynamic spawning and a flashback AI effect height of 100.
 */
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class FlashbackSchoolLevelOne : FlashbackLevel, IAmActZeroContent
    {
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
        }

        public override int FlashbackAiEffectHeight => 100;
    }
}
