using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours
{
    /// <summary>
    /// A room that may stand empty, such as the one shown while connecting: the game state does
    /// not send players back to their last level when none is left here.
    /// </summary>
    public class EmptyRoom : LevelBehaviour, IAmUniversalContent
    {
    }
}
