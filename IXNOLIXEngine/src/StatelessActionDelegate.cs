using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// A move that runs this in place of entering a state (see MoveTableBuilder.AddStatelessAction).
    /// </summary>
    public delegate void StatelessActionDelegate(Character self, UpdateContext updateContext);
}
