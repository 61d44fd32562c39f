namespace IXNOLIX.Engine.LevelBehaviours
{
    /// <summary>
    /// A player's drop-in request on a menu level for one tick, kept per input slot in
    /// MenuLevel.dropInStates.
    /// </summary>
    public enum RefreshPlayerDropInState : byte
    {
        NoJoin,
        JoinAs1P,
        JoinAsRememberedPlayer,
    }
}
