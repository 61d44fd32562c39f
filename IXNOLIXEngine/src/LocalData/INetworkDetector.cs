namespace IXNOLIX.Engine.LocalData
{
    /// <summary>
    /// Tells local code whether a network game is running, when the game state belongs to the
    /// simulation and must not be touched locally.
    /// </summary>
    public interface INetworkDetector
    {
        bool IsNetworkGame { get; }
    }
}
