using System.Collections.Generic;
using NLog;
using NLog.Targets;

namespace IXNOLIX
{
    /// <summary>
    /// Keeps the last MaxLogs rendered log lines in memory, for the crash archive.
    /// </summary>
    [Target("SmallMemory")]
    public sealed class SmallMemoryTarget : TargetWithLayout
    {
        const int MaxLogs = 1000;

        public List<string> Logs { get; } = new List<string>();

        protected override void Write(LogEventInfo logEvent)
        {
            if (Logs.Count == MaxLogs)
                Logs.RemoveAt(0);
            Logs.Add(RenderLogEvent(Layout, logEvent));
        }
    }
}
