/*
 * Sends each network log message to the console writer given at construction, then to the current
 * log at info level.
 */
using fwd.p2p.Diagnostics;
using IXNOLIX.Engine;

namespace IXNOLIX
{
    public class DuplexNetworkLogHandler : NetworkLogHandler
    {
        private readonly NetworkXNA.SimpleConsoleWriter simpleConsoleWriter;

        public DuplexNetworkLogHandler(NetworkXNA.SimpleConsoleWriter simpleConsoleWriter)
        {
            this.simpleConsoleWriter = simpleConsoleWriter;
        }

        #region NetworkLogHandler

        public override void HandleLidgrenMessage(string message)
        {
            simpleConsoleWriter.HandleLidgrenMessage(message);

            // Only the log copy gets the prefix; the console writer receives the raw text.
            Log.Current.Info("[Lidgren] " + message);
        }

        public override void HandleMessage(string message)
        {
            simpleConsoleWriter.HandleMessage(message);

            Log.Current.Info(message);
        }

        #endregion
    }
}
