/*
 * Answers whether a network game is running by reading the given game's IsNetworkGame on every
 * access.
 */
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX
{
    public class InstanceNetworkDetector : INetworkDetector
    {
        private readonly IXNOLIXGame game;

        public bool IsNetworkGame
        {
            get { return this.game.IsNetworkGame; }
        }

        public InstanceNetworkDetector(IXNOLIXGame game)
        {
            this.game = game;
        }
    }
}
