// Stand-in for the native engine's global functions (the C++/CLI module's entry points), its settings store,
// group-policy reader, logger and telemetry client. Everything the engine keeps lives under its home folder:
// %LOCALAPPDATA%\Thunderbolt Share, or the folder named by THUNDERBOLTSHARE_HOME.
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Xml.Linq;
using ThunderboltShare;
using ThunderboltShareNative;

namespace ThunderboltShareNative
{
    internal sealed class EngineSettings
    {
        public int Theme { get; set; }
        public string OverrideLanguage { get; set; } = "";
        public int UISounds { get; set; }
        public int SpatialAudio { get; set; }
        public bool EulaAccepted { get; set; }
        public bool ShowIntroPage { get; set; } = true;
        public bool VerifyFileIntegrity { get; set; }
        public bool ClipboardIntegration { get; set; } = true;
        public int Brand { get; set; }
        public int LinkPort { get; set; } = 45871;
        public int PeerLinkPort { get; set; } = 45872;
        public int NetworkPort { get; set; } = 45873;
        public int PeerNetworkPort { get; set; } = 45874;
        public int ObsPluginServerPort { get; set; } = 45880;
        public string LastVersion { get; set; } = "";
        public List<string> ReportedEvents { get; set; } = new();
        public Dictionary<string, string> UserFolders { get; set; }
        public SyncSettings Sync { get; set; }
    }

    internal sealed class SyncSettings
    {
        public int Direction { get; set; }
        public int ConflictResolution { get; set; }
        public List<SyncItemSettings> Items { get; set; } = new();
    }

    internal sealed class SyncItemSettings
    {
        public string Label { get; set; }
        public string Left { get; set; }
        public string Right { get; set; }
        public int Icon { get; set; }
        public bool Checked { get; set; }
    }

    internal static class EngineHome
    {
        public const string HomeVariable = "THUNDERBOLTSHARE_HOME";

        private static readonly object s_Lock = new object();

        public static string Current
        {
            get
            {
                string home = Environment.GetEnvironmentVariable(HomeVariable);
                if (!string.IsNullOrWhiteSpace(home))
                {
                    return Path.GetFullPath(home);
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Thunderbolt Share");
            }
        }

        public static string LogsFolder(string home)
        {
            return Path.Combine(home, "Logs");
        }

        public static EngineSettings Read(string home)
        {
            lock (s_Lock)
            {
                string path = Path.Combine(home, "settings.json");
                EngineSettings settings = null;
                if (File.Exists(path))
                {
                    try
                    {
                        settings = JsonSerializer.Deserialize<EngineSettings>(File.ReadAllText(path));
                    }
                    catch (JsonException)
                    {
                        Append(home, "ThunderboltShare.log", "[ERROR] settings.json is not valid, using defaults");
                    }
                }
                return settings ?? new EngineSettings();
            }
        }

        public static void Update(string home, Action<EngineSettings> change)
        {
            lock (s_Lock)
            {
                EngineSettings settings = Read(home);
                change(settings);
                Directory.CreateDirectory(home);
                File.WriteAllText(Path.Combine(home, "settings.json"), JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        // Group policy: all off when the file is absent
        public static Dictionary<string, bool> ReadPolicies(string home)
        {
            string path = Path.Combine(home, "policies.json");
            if (File.Exists(path))
            {
                return JsonSerializer.Deserialize<Dictionary<string, bool>>(File.ReadAllText(path)) ?? new();
            }
            return new Dictionary<string, bool>();
        }

        public static void Append(string home, string fileName, string line)
        {
            lock (s_Lock)
            {
                string folder = LogsFolder(home);
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + line + Environment.NewLine);
            }
        }
    }
}

internal static unsafe class NativeModule
{
    // the update feed (AppCast) is not rebuilt; the notes installed beside the program are shown
    public static int ShowReleaseNotes(int show)
    {
        string notes = Path.Combine(AppContext.BaseDirectory, "ReleaseNotes.html");
        if (!File.Exists(notes))
        {
            return 0;
        }
        if (show != 0)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(notes) { UseShellExecute = true });
        }
        return 1;
    }

    // records the version that now runs, returns 1 when it changed
    public static int HandlePostUpdate()
    {
        string home = EngineHome.Current;
        string previous = EngineHome.Read(home).LastVersion;
        if (previous == ThunderboltShareCore.AppVersion)
        {
            return 0;
        }
        EngineHome.Update(home, s => s.LastVersion = ThunderboltShareCore.AppVersion);
        LogInfo(string.Format("Updated from version '{0}' to {1}", previous, ThunderboltShareCore.AppVersion));
        return 1;
    }

    // std::string assignment
    public static void AssignValue(std.NativeValue32* target, std.NativeValue32* source)
    {
        if (source == null)
        {
            NativeMemory.Clear(target, (nuint)sizeof(std.NativeValue32));
            return;
        }
        // This is a bytewise copy of the whole value as it stands, whereas std::string assignment
        // copies the characters into storage that the target string owns.
        NativeMemory.Copy(source, target, (nuint)sizeof(std.NativeValue32));
    }

    // ATL handle release: the handle holds a GCHandle to the managed object it owns
    public static void ReleaseHandle(ATL.CHandle* handle)
    {
        // ATL's CHandle closes a Win32 handle with CloseHandle and then sets it to null. This stub
        // instead reads the stored value as a GCHandle, disposes its target when that target is
        // IDisposable, frees the GCHandle and zeroes the field.
        nint value = *(nint*)handle;
        if (value != 0)
        {
            var gcHandle = GCHandle.FromIntPtr(value);
            (gcHandle.Target as IDisposable)?.Dispose();
            gcHandle.Free();
            *(nint*)handle = 0;
        }
    }

    // Base::String destructor: frees the character buffer it points to
    public static void DestroyString(Base.String* self)
    {
        void* buffer = *(void**)self;
        if (buffer != null)
        {
            NativeMemory.Free(buffer);
            *(void**)self = null;
        }
    }

    public static void LogInfo(string message)
    {
        EngineHome.Append(EngineHome.Current, "ThunderboltShare.log", "[INFO] " + message);
    }

    public static void LogError(string message)
    {
        EngineHome.Append(EngineHome.Current, "ThunderboltShare.log", "[ERROR] " + message);
    }

    // Telemetry: the service is not rebuilt, each event goes to the metrics log
    public static bool ReportEvent(CoreMetricsEventCode eventCode, string paramXml)
    {
        EngineHome.Append(EngineHome.Current, "Metrics.log", eventCode + " " + (paramXml ?? ""));
        return true;
    }

    public static bool ReportEventOnce(CoreMetricsEventCode eventCode, string paramXml)
    {
        string home = EngineHome.Current;
        if (EngineHome.Read(home).ReportedEvents.Contains(eventCode.ToString()))
        {
            return false;
        }
        EngineHome.Update(home, s => s.ReportedEvents.Add(eventCode.ToString()));
        return ReportEvent(eventCode, paramXml);
    }

    public static bool DetectSystemAndDevices(string exportPath)
    {
        var drives = new XElement("Drives");
        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            if (drive.IsReady && drive.DriveType != DriveType.Unknown && drive.DriveType != DriveType.NoRootDirectory)
            {
                drives.Add(new XElement("Drive", new XAttribute("Root", drive.Name), new XAttribute("Type", drive.DriveType),
                    new XAttribute("Format", drive.DriveFormat), new XAttribute("TotalBytes", drive.TotalSize), new XAttribute("FreeBytes", drive.AvailableFreeSpace)));
            }
        }

        var adapters = new XElement("NetworkAdapters");
        foreach (var adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            adapters.Add(new XElement("Adapter", new XAttribute("Name", adapter.Name), new XAttribute("Type", adapter.NetworkInterfaceType),
                new XAttribute("Status", adapter.OperationalStatus), new XAttribute("Speed", adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up ? adapter.Speed : 0)));
        }

        var controllers = new XElement("ThunderboltControllers");
        foreach (string controller in ThunderboltHardware.FindControllers())
        {
            controllers.Add(new XElement("Controller", new XAttribute("Name", controller)));
        }

        var system = new XElement("System",
            new XElement("ComputerName", Environment.MachineName),
            new XElement("OperatingSystem", RuntimeInformation.OSDescription),
            new XElement("Architecture", RuntimeInformation.OSArchitecture),
            new XElement("Processors", Environment.ProcessorCount),
            new XElement("AppVersion", ThunderboltShareCore.AppVersion),
            drives, adapters, controllers);
        return Export(system, exportPath);
    }

    public static bool ExportLicensingFile(string exportPath)
    {
        LicenseStatus license = ThunderboltHardware.CheckLicense();
        var licensing = new XElement("Licensing",
            new XElement("ComputerName", Environment.MachineName),
            new XElement("License", new XAttribute("IsLicensed", license.IsLicensed), new XAttribute("Type", license.LicenseType),
                new XAttribute("Features", license.Features), license.Description),
            new XElement("ThunderboltControllers", ThunderboltHardware.FindControllers().Count));
        return Export(licensing, exportPath);
    }

    private static bool Export(XElement root, string exportPath)
    {
        try
        {
            new XDocument(root).Save(exportPath);
            LogInfo("Exported " + root.Name + " to " + Path.GetFullPath(exportPath));
            return true;
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
        {
            LogError("Failed to export " + root.Name + " to '" + exportPath + "': " + ex.Message);
            return false;
        }
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "MessageBoxW")]
    private static extern int MessageBoxW(nint hWnd, string text, string caption, uint type);

    public static int ShowMessageBox(nint hWnd, string text, string caption, uint type)
    {
        LogInfo("Message box: " + text);
        return MessageBoxW(hWnd, text, caption, type);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SHSTOCKICONINFO
    {
        public uint cbSize;
        public nint hIcon;
        public int iSysImageIndex;
        public int iIcon;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szPath;
    }

    [DllImport("shell32.dll")]
    private static extern int SHGetStockIconInfo(uint siid, uint uFlags, ref SHSTOCKICONINFO psii);

    private static readonly Dictionary<CoreSystemIcon, nint> s_Icons = new();

    // Shell stock icons (SIID_*), small size; kept for the life of the process
    public static nint GetSystemIcon(CoreSystemIcon icon)
    {
        if (!OperatingSystem.IsWindows())
        {
            return 0;
        }
        lock (s_Icons)
        {
            if (!s_Icons.TryGetValue(icon, out nint hIcon))
            {
                uint siid = icon switch
                {
                    CoreSystemIcon.FolderDesktop => 94,
                    CoreSystemIcon.FolderMusic => 71,
                    CoreSystemIcon.FolderPicture => 72,
                    CoreSystemIcon.FolderVideo => 73,
                    CoreSystemIcon.ICID_DRIVEFIXED => 8,
                    CoreSystemIcon.ICID_DRIVEREMOVABLE => 7,
                    CoreSystemIcon.ICID_DRIVENET => 9,
                    CoreSystemIcon.ICID_DRIVECD => 11,
                    CoreSystemIcon.ICID_DRIVERAM => 12,
                    _ => 3
                };
                var info = new SHSTOCKICONINFO { cbSize = (uint)Marshal.SizeOf<SHSTOCKICONINFO>() };
                const uint SHGSI_ICON = 0x100, SHGSI_SMALLICON = 0x1;
                hIcon = SHGetStockIconInfo(siid, SHGSI_ICON | SHGSI_SMALLICON, ref info) == 0 ? info.hIcon : 0;
                s_Icons[icon] = hIcon;
            }
            return hIcon;
        }
    }
}
