using System;
using System.IO;
using System.Runtime.InteropServices;
using NLog;
using NLog.Config;
using NLog.Targets;
using IXNOLIX.Engine;

namespace IXNOLIX
{
    public static class Program
    {
        static void Main()
        {
            // The engine calls memcpy and memset from "msvcrt.dll"; here that is the C library.
            NativeLibrary.SetDllImportResolver(typeof(Definitions).Assembly,
                (name, assembly, searchPath) => name == "msvcrt.dll" ? NativeLibrary.Load("libc.so.6") : IntPtr.Zero);

            // The target names are the ones CrashHelper looks up.
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(new FileTarget("logfile") { FileName = Path.GetFullPath("ixnolix.log") });
            config.AddRuleForAllLevels(new SmallMemoryTarget { Name = "memory" });
            LogManager.Configuration = config;

            using (var game = new IXNOLIXGame())
            {
                try
                {
                    game.Run();
                }
                catch (Exception exception)
                {
                    // The support archive goes beside the log, one per crash.
                    using (var output = File.Create(Path.GetFullPath("ixnolix-crash-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".tar")))
                        CrashHelper.DumpDiagnosticsToTarFile(output, game, exception, null);
                    throw;
                }
            }
        }
    }
}
