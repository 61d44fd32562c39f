/*
 * Versus arena whose only change to VersusLevel is reporting itself as outdoors; its constructor
 * takes no arguments.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Levels;

    internal class ConstructionSite : VersusLevel
    {
        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        public ConstructionSite() { }
    }
}
