namespace Common
{
    /// <summary>
    /// The languages the game has translations for; stored as one byte in settings and save games.
    /// </summary>
    public enum Language : byte
    {
        EnUs,
        JaJp,
        ZhCn,
    }
}
