/*
 * Collects crash diagnostics into a tar archive: a version id, the exception chain, user feedback,
 * the command line, game hashes and texture stats, Windows hardware data queried through WMI, the
 * in-memory and on-disk NLog logs, and a serialized game state. DumpDiagnosticsToTarFile drives
 * the process, formatting exceptions with GetExceptionAsString and packing the state with
 * WriteLoopWithComment. LazyGatherWMI gathers the WMI text once and keeps it in a static field for
 * later dumps. Each log and state section catches its own errors and writes the error text in
 * place of the data, so one failing source still leaves the other entries.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using NLog;
using NLog.Targets;
using IXNOLIX.Engine;

namespace IXNOLIX
{
    public static class CrashHelper
    {
        /// <summary>
        /// These names are looked up in the active NLog configuration. The "logfile" target is cast
        /// to FileTarget and the "memory" target to SmallMemoryTarget, so a target of another type
        /// under either name throws InvalidCastException, which the matching section catches and
        /// reports in the archive.
        /// </summary>
        const string NLogTargetName = "logfile";
        const string NLogFallbackTargetName = "memory";
        /// <summary>
        /// Cached WMI report text: null until LazyGatherWMI completes once, then reused unchanged,
        /// so changing values such as FreePhysicalMemory reflect the moment of the first gather,
        /// not of a later crash.
        /// </summary>
        static string wmiOutput;
        
        /// <summary>
        /// Walks the exception and its InnerException chain, outermost first, writing each message
        /// and stack trace. For A wrapping B the result is A's message, a newline, A's stack, two
        /// newlines, "Inner Exception:", a blank line, then B's message and stack. A null exception
        /// gives an empty string.
        /// </summary>
        public static string GetExceptionAsString(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            Exception ex = exception;
            // Each pass appends one exception; the loop exits through the break, or at once when
            // exception is null.
            while (ex != null)
            {
                // Message and stack trace each go on their own line; a null StackTrace appends
                // nothing.
                sb.Append(ex.Message); sb.AppendLine();
                sb.Append(ex.StackTrace);
                // Stopping at the innermost exception before the separator keeps a trailing "Inner
                // Exception:" header out of the text.
                if (ex.InnerException == null)
                {
                    break;
                }
                ex = ex.InnerException;
                sb.AppendLine(); sb.AppendLine();
                sb.Append("Inner Exception:"); sb.AppendLine();
                sb.AppendLine();
            }
            return sb.ToString();
        }


        /// <summary>
        /// Writes the diagnostics archive to output. game may be null, because each use of it is
        /// guarded, and placeholder texts then stand in for game data. Any exception escaping the
        /// steps, including from the TarWriter or from LazyGatherWMI, is logged as fatal and not
        /// rethrown to the caller; entries added before the failure may already be in output.
        /// </summary>
        public static void DumpDiagnosticsToTarFile(Stream output, IXNOLIXGame game, Exception exception, string feedbackText)
        {
            try
            {
                using (TarWriter tar = new TarWriter(output, true))
                {
                    // Yields "IXNOLIX Release V72", or "IXNOLIX Release V72 (BETA)" for a beta
                    // game; the same release text ends the comment stored with the game state
                    // below.
                    string id = "IXNOLIX Release V" + 72;
                    if (game != null && game.IsBeta)
                    {
                        id += " (BETA)";
                    }
                    // Entries are added in a fixed order: id, exception, feedback, command line,
                    // definition hash, git hash, texture stats, optional Steam note, WMI, fallback
                    // log, file log, then the state entries.
                    tar.AddFile("id.txt", id);

                    tar.AddFile("lastException.txt", GetExceptionAsString(exception));
                    // feedbackText is passed as given, with no check for null or empty here.
                    tar.AddFile("feedback.txt", feedbackText);
                    tar.AddFile("commandline.txt", Environment.CommandLine);
                    // The definition hash is read only after loading finishes; before that, and
                    // for a null game, the entry holds "(not loaded)".
                    tar.AddFile("definitionHash.txt", (game != null && game.DidFinishLoading) ? game.DefinitionHash.ToString() : "(not loaded)");
                    // The git hash and texture stats need only a game object, not a finished load,
                    // unlike the definition hash above.
                    tar.AddFile("gitHash.txt", game != null ? game.gitHash : "(not available)");
                    tar.AddFile("textures.txt", (game != null) ? game.GetTextureStats() : "(not available)");


                    // steam.txt is written only when Steam integration is available, so its
                    // absence from an archive shows that it was not.
                    if (SteamIntegration.Available)
                    {
                        tar.AddFile("steam.txt", "Steam integration is active");
                    }

                    // Runs the WMI queries only on the first dump; later dumps reuse the cached
                    // text.
                    LazyGatherWMI();
                    tar.AddFile("wmi.txt", wmiOutput);


                    // The text stays "(no data)" when the memory target is missing, its Logs is
                    // null, or it holds no entries; otherwise the entries are joined one per line.
                    // A null LogManager.Configuration or a target of another type throws inside
                    // this try, and the error text replaces the log.
                    string memoryLog = "(no data)";
                    SmallMemoryTarget memoryTarget;
                    try
                    {
                        memoryTarget = (SmallMemoryTarget)LogManager.Configuration.FindTargetByName(NLogFallbackTargetName);
                        if (memoryTarget != null)
                        {
                            if (memoryTarget.Logs != null)
                            {
                                if (memoryTarget.Logs.Count > 0)
                                {
                                    memoryLog = string.Join(Environment.NewLine, memoryTarget.Logs);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Current.ErrorException("Exception while exporting memory log", ex);
                        // The exception text becomes the file contents, so the archive shows why
                        // the fallback log is absent, and the later sections still run.
                        memoryLog = "Exception while exporting memory log\n" + GetExceptionAsString(ex);
                    }
                    tar.AddFile("log-fallback.txt", memoryLog);

                    


                    // Follows the same pattern as the fallback log: a missing "logfile" target
                    // leaves "(no data)", and any failure is logged and written into log.txt
                    // instead.
                    string fileLog = "(no data)";
                    FileTarget fileTarget;
                    try
                    {
                        fileTarget = (FileTarget)LogManager.Configuration.FindTargetByName(NLogTargetName);
                        if (fileTarget != null)
                        {
                            // NLog file names are layouts that may contain date or other event
                            // parts; rendering with an event stamped now resolves them to the file
                            // currently being written.
                            LogEventInfo eventInfo = new LogEventInfo() { TimeStamp = DateTime.Now };
                            string fileName = fileTarget.FileName.Render(eventInfo);
                            if (fileName != null)
                            {
                                // A rendered name that points to no file yields "(file does not
                                // exist)" rather than an exception.
                                if (File.Exists(fileName))
                                {
                                    // Reading with shared access leaves the target's open handle
                                    // on the file in place, so logging continues afterwards.
                                    using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                                    {
                                        fileLog = reader.ReadToEnd();
                                    }
                                    // The limit counts characters of the decoded text, not bytes
                                    // in the file. Only the newest part is kept: a
                                    // 1,500,000-character log gives charsSkipped = 1,500,000 −
                                    // 1,048,576 = 451,424, and the entry holds the skip notice
                                    // followed by the last 1,048,576 characters.
                                    const int MaxLogSize = 1024*1024; // 1 MB
                                    if (fileLog.Length > MaxLogSize)
                                    {
                                        int charsSkipped = fileLog.Length - MaxLogSize;
                                        // The notice states how many characters were dropped, so a
                                        // reader knows the text starts partway through the log,
                                        // possibly in the middle of a line.
                                        fileLog = "[[[Skipping " + charsSkipped + " characters]]]\n\n" + fileLog.Substring(charsSkipped, MaxLogSize);

                                    }

                                }
                                else
                                {
                                    fileLog = "(file does not exist)";
                                }
                            }
                            else
                            {
                                fileLog = "(no file name)";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Current.ErrorException("Exception while exporting file log\n", ex);
                        fileLog = "Exception while exporting file log\n" + GetExceptionAsString(ex);
                    }
                    // log.txt is always added, holding the log, a placeholder, or the error text.
                    tar.AddFile("log.txt", fileLog);


                    // stateStream and stateMessage are set independently. A loaded game gives a
                    // stream alone, an oversized state gives both, an unloaded game gives only the
                    // message, and an exception gives the message plus any stream created before
                    // it.
                    MemoryStream stateStream = null;
                    string stateMessage = null;
                    try
                    {
                        // Serialization needs a finished load and a state manager; otherwise only
                        // "Game not loaded" is recorded.
                        if (game != null && game.DidFinishLoading && game.gameStateManager != null)
                        {
                            byte[] state = game.gameStateManager.Serialize();
                            stateStream = new MemoryStream();
                            // Disposing this writer would close stateStream, which is still read
                            // below.
                            BinaryWriter loopWriter = new BinaryWriter(stateStream);

                            // The state is wrapped in the loop record from ByteArrayExtensions,
                            // with the git hash and release number as its ASCII comment, so the
                            // definition hash and length travel with the bytes.
                            loopWriter.WriteLoopWithComment(state, game.DefinitionHash, game.gitHash + " crash dump for IXNOLIX Release V" + 72);

                            // The cap applies to the whole record, header included. When it is
                            // exceeded, SetLength drops the tail of the state bytes while the
                            // length field inside the record still holds the full size; the
                            // message records the original total, e.g. "State is truncated (was
                            // 3000000 bytes)".
                            const int MaxStateSize = 1024*1024*2; // 2 MB
                            if (stateStream.Length > MaxStateSize)
                            {
                                stateMessage = "State is truncated (was " + stateStream.Length + " bytes)";
                                stateStream.SetLength(MaxStateSize);
                            }
                        }
                        else
                        {
                            stateMessage = "Game not loaded";
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.Current.ErrorException("Exception while exporting game state", ex);
                        stateMessage = "Exception while exporting game state\n" + GetExceptionAsString(ex);
                    }

                    // state-message.txt and state.bin are each added only when set, so an archive
                    // holds either one or both.
                    if (stateMessage != null)
                    {
                        tar.AddFile("state-message.txt", stateMessage);
                    }
                    if (stateStream != null)
                    {
                        tar.AddFile("state.bin", stateStream);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures of the archive itself and of unguarded steps such as the WMI
                // gathering, so they are logged but not rethrown to the caller.
                Log.Current.FatalException("Error writing diagnostics file!", ex);
            }

        }

        /// <summary>
        /// Builds the WMI report in four sections: video controllers, operating system, computer
        /// system and processors. Each section sits under a heading, with a dashed banner per
        /// returned instance. Each property is printed as "Name: value" ending in "\n", while the
        /// banners use AppendLine and so Environment.NewLine. Does nothing once wmiOutput is set.
        /// </summary>
        public static void LazyGatherWMI()
        {
            // The text is assigned only at the end, so if an exception other than
            // ManagementException escapes, nothing is cached and the next call queries again.
            if (wmiOutput == null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("\n\nVideo Controller\n\n");
                try
                {
                    // Each section has its own try: a ManagementException ends only that section,
                    // appending the error text after whatever was already written, and the next
                    // section still runs. Other exception types are not caught here and leave the
                    // method.
                    var mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController");

                    foreach (ManagementObject mo in mos.Get())
                    {
                        sb.AppendLine("-----------------------------------");
                        sb.AppendLine("Win32_VideoController instance");
                        sb.AppendLine("-----------------------------------");
                        // Array-valued properties are split so each element gets its own line
                        // repeating the property name; passing the array to {0} would print only
                        // its type name, such as System.UInt16[]. A null array prints the name
                        // with an empty value, as any null property does.
                        if (mo["AcceleratorCapabilities"] == null)
                        {
                            sb.AppendFormat("AcceleratorCapabilities: {0}\n", mo["AcceleratorCapabilities"]);
                        }
                        else
                        {
                            // The cast expects a ushort array; a value of another type would throw
                            // InvalidCastException, which the ManagementException handler does not
                            // catch.
                            ushort[] arrAcceleratorCapabilities = (ushort[])mo["AcceleratorCapabilities"];
                            foreach (ushort arrValue in arrAcceleratorCapabilities)
                            {
                                sb.AppendFormat("AcceleratorCapabilities: {0}\n", arrValue);
                            }
                        }
                        // Scalar properties go straight into the format, and null values render as
                        // empty text. Reading a property the class does not define throws
                        // ManagementException, which ends this section at that point.
                        sb.AppendFormat("AdapterCompatibility: {0}\n", mo["AdapterCompatibility"]);
                        sb.AppendFormat("AdapterDACType: {0}\n", mo["AdapterDACType"]);
                        sb.AppendFormat("AdapterRAM: {0}\n", mo["AdapterRAM"]);
                        sb.AppendFormat("Availability: {0}\n", mo["Availability"]);
                        if (mo["CapabilityDescriptions"] == null)
                        {
                            sb.AppendFormat("CapabilityDescriptions: {0}\n", mo["CapabilityDescriptions"]);
                        }
                        else
                        {
                            // String arrays get the same one-element-per-line handling.
                            String[] arrCapabilityDescriptions = (String[])mo["CapabilityDescriptions"];
                            foreach (String arrValue in arrCapabilityDescriptions)
                            {
                                sb.AppendFormat("CapabilityDescriptions: {0}\n", arrValue);
                            }
                        }
                        sb.AppendFormat("Caption: {0}\n", mo["Caption"]);
                        sb.AppendFormat("ColorTableEntries: {0}\n", mo["ColorTableEntries"]);
                        sb.AppendFormat("ConfigManagerErrorCode: {0}\n", mo["ConfigManagerErrorCode"]);
                        sb.AppendFormat("ConfigManagerUserConfig: {0}\n", mo["ConfigManagerUserConfig"]);
                        sb.AppendFormat("CreationClassName: {0}\n", mo["CreationClassName"]);
                        sb.AppendFormat("CurrentBitsPerPixel: {0}\n", mo["CurrentBitsPerPixel"]);
                        sb.AppendFormat("CurrentHorizontalResolution: {0}\n", mo["CurrentHorizontalResolution"]);
                        sb.AppendFormat("CurrentNumberOfColors: {0}\n", mo["CurrentNumberOfColors"]);
                        sb.AppendFormat("CurrentNumberOfColumns: {0}\n", mo["CurrentNumberOfColumns"]);
                        sb.AppendFormat("CurrentNumberOfRows: {0}\n", mo["CurrentNumberOfRows"]);
                        sb.AppendFormat("CurrentRefreshRate: {0}\n", mo["CurrentRefreshRate"]);
                        sb.AppendFormat("CurrentScanMode: {0}\n", mo["CurrentScanMode"]);
                        sb.AppendFormat("CurrentVerticalResolution: {0}\n", mo["CurrentVerticalResolution"]);
                        sb.AppendFormat("Description: {0}\n", mo["Description"]);
                        sb.AppendFormat("DeviceID: {0}\n", mo["DeviceID"]);
                        sb.AppendFormat("DeviceSpecificPens: {0}\n", mo["DeviceSpecificPens"]);
                        sb.AppendFormat("DitherType: {0}\n", mo["DitherType"]);
                        sb.AppendFormat("DriverDate: {0}\n", mo["DriverDate"]);
                        sb.AppendFormat("DriverVersion: {0}\n", mo["DriverVersion"]);
                        sb.AppendFormat("ErrorCleared: {0}\n", mo["ErrorCleared"]);
                        sb.AppendFormat("ErrorDescription: {0}\n", mo["ErrorDescription"]);
                        sb.AppendFormat("ICMIntent: {0}\n", mo["ICMIntent"]);
                        sb.AppendFormat("ICMMethod: {0}\n", mo["ICMMethod"]);
                        sb.AppendFormat("InfFilename: {0}\n", mo["InfFilename"]);
                        sb.AppendFormat("InfSection: {0}\n", mo["InfSection"]);
                        sb.AppendFormat("InstallDate: {0}\n", mo["InstallDate"]);
                        sb.AppendFormat("InstalledDisplayDrivers: {0}\n", mo["InstalledDisplayDrivers"]);
                        sb.AppendFormat("LastErrorCode: {0}\n", mo["LastErrorCode"]);
                        sb.AppendFormat("MaxMemorySupported: {0}\n", mo["MaxMemorySupported"]);
                        sb.AppendFormat("MaxNumberControlled: {0}\n", mo["MaxNumberControlled"]);
                        sb.AppendFormat("MaxRefreshRate: {0}\n", mo["MaxRefreshRate"]);
                        sb.AppendFormat("MinRefreshRate: {0}\n", mo["MinRefreshRate"]);
                        sb.AppendFormat("Monochrome: {0}\n", mo["Monochrome"]);
                        sb.AppendFormat("Name: {0}\n", mo["Name"]);
                        sb.AppendFormat("NumberOfColorPlanes: {0}\n", mo["NumberOfColorPlanes"]);
                        sb.AppendFormat("NumberOfVideoPages: {0}\n", mo["NumberOfVideoPages"]);
                        sb.AppendFormat("PNPDeviceID: {0}\n", mo["PNPDeviceID"]);
                        // PowerManagementCapabilities is the third array-valued property of the
                        // video controller, printed one value per line.
                        if (mo["PowerManagementCapabilities"] == null)
                        {
                            sb.AppendFormat("PowerManagementCapabilities: {0}\n", mo["PowerManagementCapabilities"]);
                        }
                        else
                        {
                            ushort[] arrPowerManagementCapabilities = (ushort[])mo["PowerManagementCapabilities"];
                            foreach (ushort arrValue in arrPowerManagementCapabilities)
                            {
                                sb.AppendFormat("PowerManagementCapabilities: {0}\n", arrValue);
                            }
                        }
                        sb.AppendFormat("PowerManagementSupported: {0}\n", mo["PowerManagementSupported"]);
                        sb.AppendFormat("ProtocolSupported: {0}\n", mo["ProtocolSupported"]);
                        sb.AppendFormat("ReservedSystemPaletteEntries: {0}\n", mo["ReservedSystemPaletteEntries"]);
                        sb.AppendFormat("SpecificationVersion: {0}\n", mo["SpecificationVersion"]);
                        sb.AppendFormat("Status: {0}\n", mo["Status"]);
                        sb.AppendFormat("StatusInfo: {0}\n", mo["StatusInfo"]);
                        sb.AppendFormat("SystemCreationClassName: {0}\n", mo["SystemCreationClassName"]);
                        sb.AppendFormat("SystemName: {0}\n", mo["SystemName"]);
                        sb.AppendFormat("SystemPaletteEntries: {0}\n", mo["SystemPaletteEntries"]);
                        sb.AppendFormat("TimeOfLastReset: {0}\n", mo["TimeOfLastReset"]);
                        sb.AppendFormat("VideoArchitecture: {0}\n", mo["VideoArchitecture"]);
                        sb.AppendFormat("VideoMemoryType: {0}\n", mo["VideoMemoryType"]);
                        sb.AppendFormat("VideoMode: {0}\n", mo["VideoMode"]);
                        sb.AppendFormat("VideoModeDescription: {0}\n", mo["VideoModeDescription"]);
                        sb.AppendFormat("VideoProcessor: {0}\n", mo["VideoProcessor"]);
                    }
                }
                catch (ManagementException e)
                {
                    // The full exception text, stack included, stands in the report in place of
                    // the remaining video data.
                    sb.AppendFormat("\n\nAn error occurred while querying for WMI data: \n{0}\n\n", e.ToString());
                }

                // Section headings are appended even when the previous section failed, keeping the
                // four sections in a fixed order.
                sb.Append("\n\nOperating System\n\n");
                try
                {
                    // The loop prints every instance the query returns, each under its own banner;
                    // MUILanguages below is the only array-valued property in this section.
                    var mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_OperatingSystem");

                    foreach (ManagementObject mo in mos.Get())
                    {
                        sb.AppendLine("-----------------------------------");
                        sb.AppendLine("Win32_OperatingSystem instance");
                        sb.AppendLine("-----------------------------------");
                        sb.AppendFormat("BootDevice: {0}\n", mo["BootDevice"]);
                        sb.AppendFormat("BuildNumber: {0}\n", mo["BuildNumber"]);
                        sb.AppendFormat("BuildType: {0}\n", mo["BuildType"]);
                        sb.AppendFormat("Caption: {0}\n", mo["Caption"]);
                        sb.AppendFormat("CodeSet: {0}\n", mo["CodeSet"]);
                        sb.AppendFormat("CountryCode: {0}\n", mo["CountryCode"]);
                        sb.AppendFormat("CreationClassName: {0}\n", mo["CreationClassName"]);
                        sb.AppendFormat("CSCreationClassName: {0}\n", mo["CSCreationClassName"]);
                        sb.AppendFormat("CSDVersion: {0}\n", mo["CSDVersion"]);
                        sb.AppendFormat("CSName: {0}\n", mo["CSName"]);
                        sb.AppendFormat("CurrentTimeZone: {0}\n", mo["CurrentTimeZone"]);
                        sb.AppendFormat("DataExecutionPrevention_32BitApplications: {0}\n", mo["DataExecutionPrevention_32BitApplications"]);
                        sb.AppendFormat("DataExecutionPrevention_Available: {0}\n", mo["DataExecutionPrevention_Available"]);
                        sb.AppendFormat("DataExecutionPrevention_Drivers: {0}\n", mo["DataExecutionPrevention_Drivers"]);
                        sb.AppendFormat("DataExecutionPrevention_SupportPolicy: {0}\n", mo["DataExecutionPrevention_SupportPolicy"]);
                        sb.AppendFormat("Debug: {0}\n", mo["Debug"]);
                        sb.AppendFormat("Description: {0}\n", mo["Description"]);
                        sb.AppendFormat("Distributed: {0}\n", mo["Distributed"]);
                        sb.AppendFormat("EncryptionLevel: {0}\n", mo["EncryptionLevel"]);
                        sb.AppendFormat("ForegroundApplicationBoost: {0}\n", mo["ForegroundApplicationBoost"]);
                        sb.AppendFormat("FreePhysicalMemory: {0}\n", mo["FreePhysicalMemory"]);
                        sb.AppendFormat("FreeSpaceInPagingFiles: {0}\n", mo["FreeSpaceInPagingFiles"]);
                        sb.AppendFormat("FreeVirtualMemory: {0}\n", mo["FreeVirtualMemory"]);
                        sb.AppendFormat("InstallDate: {0}\n", mo["InstallDate"]);
                        sb.AppendFormat("LargeSystemCache: {0}\n", mo["LargeSystemCache"]);
                        sb.AppendFormat("LastBootUpTime: {0}\n", mo["LastBootUpTime"]);
                        sb.AppendFormat("LocalDateTime: {0}\n", mo["LocalDateTime"]);
                        sb.AppendFormat("Locale: {0}\n", mo["Locale"]);
                        sb.AppendFormat("Manufacturer: {0}\n", mo["Manufacturer"]);
                        sb.AppendFormat("MaxNumberOfProcesses: {0}\n", mo["MaxNumberOfProcesses"]);
                        sb.AppendFormat("MaxProcessMemorySize: {0}\n", mo["MaxProcessMemorySize"]);
                        if (mo["MUILanguages"] == null)
                        {
                            sb.AppendFormat("MUILanguages: {0}\n", mo["MUILanguages"]);
                        }
                        else
                        {
                            String[] arrMUILanguages = (String[])mo["MUILanguages"];
                            foreach (String arrValue in arrMUILanguages)
                            {
                                sb.AppendFormat("MUILanguages: {0}\n", arrValue);
                            }
                        }
                        sb.AppendFormat("Name: {0}\n", mo["Name"]);
                        sb.AppendFormat("NumberOfLicensedUsers: {0}\n", mo["NumberOfLicensedUsers"]);
                        sb.AppendFormat("NumberOfProcesses: {0}\n", mo["NumberOfProcesses"]);
                        sb.AppendFormat("NumberOfUsers: {0}\n", mo["NumberOfUsers"]);
                        sb.AppendFormat("OperatingSystemSKU: {0}\n", mo["OperatingSystemSKU"]);
                        sb.AppendFormat("Organization: {0}\n", mo["Organization"]);
                        sb.AppendFormat("OSArchitecture: {0}\n", mo["OSArchitecture"]);
                        sb.AppendFormat("OSLanguage: {0}\n", mo["OSLanguage"]);
                        sb.AppendFormat("OSProductSuite: {0}\n", mo["OSProductSuite"]);
                        sb.AppendFormat("OSType: {0}\n", mo["OSType"]);
                        sb.AppendFormat("OtherTypeDescription: {0}\n", mo["OtherTypeDescription"]);
                        sb.AppendFormat("PAEEnabled: {0}\n", mo["PAEEnabled"]);
                        sb.AppendFormat("PlusProductID: {0}\n", mo["PlusProductID"]);
                        sb.AppendFormat("PlusVersionNumber: {0}\n", mo["PlusVersionNumber"]);
                        sb.AppendFormat("Primary: {0}\n", mo["Primary"]);
                        sb.AppendFormat("ProductType: {0}\n", mo["ProductType"]);
                        sb.AppendFormat("RegisteredUser: {0}\n", mo["RegisteredUser"]);
                        sb.AppendFormat("SerialNumber: {0}\n", mo["SerialNumber"]);
                        sb.AppendFormat("ServicePackMajorVersion: {0}\n", mo["ServicePackMajorVersion"]);
                        sb.AppendFormat("ServicePackMinorVersion: {0}\n", mo["ServicePackMinorVersion"]);
                        sb.AppendFormat("SizeStoredInPagingFiles: {0}\n", mo["SizeStoredInPagingFiles"]);
                        sb.AppendFormat("Status: {0}\n", mo["Status"]);
                        sb.AppendFormat("SuiteMask: {0}\n", mo["SuiteMask"]);
                        sb.AppendFormat("SystemDevice: {0}\n", mo["SystemDevice"]);
                        sb.AppendFormat("SystemDirectory: {0}\n", mo["SystemDirectory"]);
                        sb.AppendFormat("SystemDrive: {0}\n", mo["SystemDrive"]);
                        sb.AppendFormat("TotalSwapSpaceSize: {0}\n", mo["TotalSwapSpaceSize"]);
                        sb.AppendFormat("TotalVirtualMemorySize: {0}\n", mo["TotalVirtualMemorySize"]);
                        sb.AppendFormat("TotalVisibleMemorySize: {0}\n", mo["TotalVisibleMemorySize"]);
                        sb.AppendFormat("Version: {0}\n", mo["Version"]);
                        sb.AppendFormat("WindowsDirectory: {0}\n", mo["WindowsDirectory"]);
                    }
                }
                catch (ManagementException e)
                {
                    // As in the video section, the error text replaces the rest of the operating
                    // system data.
                    sb.AppendFormat("\n\nAn error occurred while querying for WMI data: \n{0}\n\n", e.ToString());
                }


                // Only four fields are read from Win32_ComputerSystem: the two processor counts,
                // the system type and total physical memory.
                sb.Append("\n\nComputer System\n\n");
                try
                {
                    var mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");

                    foreach (ManagementObject mo in mos.Get())
                    {
                        sb.AppendLine("-----------------------------------");
                        sb.AppendLine("Win32_ComputerSystem instance");
                        sb.AppendLine("-----------------------------------");
                        sb.AppendFormat("NumberOfLogicalProcessors: {0}\n", mo["NumberOfLogicalProcessors"]);
                        sb.AppendFormat("NumberOfProcessors: {0}\n", mo["NumberOfProcessors"]);
                        sb.AppendFormat("SystemType: {0}\n", mo["SystemType"]);
                        sb.AppendFormat("TotalPhysicalMemory: {0}\n", mo["TotalPhysicalMemory"]);
                    }
                }
                catch (ManagementException e)
                {
                    sb.AppendFormat("\n\nAn error occurred while querying for WMI data: \n{0}\n\n", e.ToString());
                }

                // Per-processor data: a machine with several processor instances yields one banner
                // for each, and PowerManagementCapabilities is handled as an array, as in the
                // video section.
                sb.Append("\n\nProcessor\n\n");

                try
                {
                    var mos =
                        new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");

                    foreach (ManagementObject mo in mos.Get())
                    {
                        sb.AppendLine("-----------------------------------");
                        sb.AppendLine("Win32_Processor instance");
                        sb.AppendLine("-----------------------------------");
                        sb.AppendFormat("AddressWidth: {0}\n", mo["AddressWidth"]);
                        sb.AppendFormat("Architecture: {0}\n", mo["Architecture"]);
                        sb.AppendFormat("Availability: {0}\n", mo["Availability"]);
                        sb.AppendFormat("Caption: {0}\n", mo["Caption"]);
                        sb.AppendFormat("ConfigManagerErrorCode: {0}\n", mo["ConfigManagerErrorCode"]);
                        sb.AppendFormat("ConfigManagerUserConfig: {0}\n", mo["ConfigManagerUserConfig"]);
                        sb.AppendFormat("CpuStatus: {0}\n", mo["CpuStatus"]);
                        sb.AppendFormat("CreationClassName: {0}\n", mo["CreationClassName"]);
                        sb.AppendFormat("CurrentClockSpeed: {0}\n", mo["CurrentClockSpeed"]);
                        sb.AppendFormat("CurrentVoltage: {0}\n", mo["CurrentVoltage"]);
                        sb.AppendFormat("DataWidth: {0}\n", mo["DataWidth"]);
                        sb.AppendFormat("Description: {0}\n", mo["Description"]);
                        sb.AppendFormat("DeviceID: {0}\n", mo["DeviceID"]);
                        sb.AppendFormat("ErrorCleared: {0}\n", mo["ErrorCleared"]);
                        sb.AppendFormat("ErrorDescription: {0}\n", mo["ErrorDescription"]);
                        sb.AppendFormat("ExtClock: {0}\n", mo["ExtClock"]);
                        sb.AppendFormat("Family: {0}\n", mo["Family"]);
                        sb.AppendFormat("InstallDate: {0}\n", mo["InstallDate"]);
                        sb.AppendFormat("L2CacheSize: {0}\n", mo["L2CacheSize"]);
                        sb.AppendFormat("L2CacheSpeed: {0}\n", mo["L2CacheSpeed"]);
                        sb.AppendFormat("L3CacheSize: {0}\n", mo["L3CacheSize"]);
                        sb.AppendFormat("L3CacheSpeed: {0}\n", mo["L3CacheSpeed"]);
                        sb.AppendFormat("LastErrorCode: {0}\n", mo["LastErrorCode"]);
                        sb.AppendFormat("Level: {0}\n", mo["Level"]);
                        sb.AppendFormat("LoadPercentage: {0}\n", mo["LoadPercentage"]);
                        sb.AppendFormat("Manufacturer: {0}\n", mo["Manufacturer"]);
                        sb.AppendFormat("MaxClockSpeed: {0}\n", mo["MaxClockSpeed"]);
                        sb.AppendFormat("Name: {0}\n", mo["Name"]);
                        sb.AppendFormat("NumberOfCores: {0}\n", mo["NumberOfCores"]);
                        sb.AppendFormat("NumberOfLogicalProcessors: {0}\n", mo["NumberOfLogicalProcessors"]);
                        sb.AppendFormat("OtherFamilyDescription: {0}\n", mo["OtherFamilyDescription"]);
                        sb.AppendFormat("PNPDeviceID: {0}\n", mo["PNPDeviceID"]);
                        // Uses the same null and per-element handling as
                        // PowerManagementCapabilities for the video controller.
                        if (mo["PowerManagementCapabilities"] == null)
                        {
                            sb.AppendFormat("PowerManagementCapabilities: {0}\n", mo["PowerManagementCapabilities"]);
                        }
                        else
                        {
                            ushort[] arrPowerManagementCapabilities = (ushort[])mo["PowerManagementCapabilities"];
                            foreach (ushort arrValue in arrPowerManagementCapabilities)
                            {
                                sb.AppendFormat("PowerManagementCapabilities: {0}\n", arrValue);
                            }
                        }
                        sb.AppendFormat("PowerManagementSupported: {0}\n", mo["PowerManagementSupported"]);
                        sb.AppendFormat("ProcessorId: {0}\n", mo["ProcessorId"]);
                        sb.AppendFormat("ProcessorType: {0}\n", mo["ProcessorType"]);
                        sb.AppendFormat("Revision: {0}\n", mo["Revision"]);
                        sb.AppendFormat("Role: {0}\n", mo["Role"]);
                        sb.AppendFormat("SocketDesignation: {0}\n", mo["SocketDesignation"]);
                        sb.AppendFormat("Status: {0}\n", mo["Status"]);
                        sb.AppendFormat("StatusInfo: {0}\n", mo["StatusInfo"]);
                        sb.AppendFormat("Stepping: {0}\n", mo["Stepping"]);
                        sb.AppendFormat("SystemCreationClassName: {0}\n", mo["SystemCreationClassName"]);
                        sb.AppendFormat("SystemName: {0}\n", mo["SystemName"]);
                        sb.AppendFormat("UniqueId: {0}\n", mo["UniqueId"]);
                        sb.AppendFormat("UpgradeMethod: {0}\n", mo["UpgradeMethod"]);
                        sb.AppendFormat("Version: {0}\n", mo["Version"]);
                        sb.AppendFormat("VoltageCaps: {0}\n", mo["VoltageCaps"]);
                    }
                }
                catch (ManagementException e)
                {
                    // As with the other sections, the error text replaces the remaining processor
                    // data.
                    sb.AppendFormat("\n\nAn error occurred while querying for WMI data: \n{0}\n\n", e.ToString());
                }

                // Stored only after all four sections, error texts included, have been appended.
                wmiOutput = sb.ToString();
            }
        }
    }
}
