using IXNOLIX.Engine;
using NLog;

namespace IXNOLIX.Engine
{
    public static class Log
    {
        private const string LogName = "ixnolix";

        public static Logger Current
        {
            // The logger is looked up by name on each access, so every caller shares the
            // configuration of the ixnolix logger.
            get { return LogManager.GetLogger(LogName); }
        }
    }
}
