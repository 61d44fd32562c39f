namespace IXNOLIX
{
    /// <summary>
    /// The values from Private on are the store lobby types plus 3 (see NetworkGameTypeExtensions).
    /// </summary>
    public enum NetworkGameType
    {
        Private = 3,
        FriendsOnly = 4,
        Public = 5,
    }
}
