// Stand-in for Android.Content.PM: the packages installed on the device, permissions and manifest enums.
using System.Reflection;
using AndroidStandIn;
using Device = AndroidStandIn.Device;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal const string AppPackage = "dorsanor.dorsanor";

        // Apps on the device besides this one: the messenger and the xcheng printer service.
        static readonly Dictionary<string, string> others = new()
        {
            ["com.whatsapp"] = "2.23.20.76",
            [XchengPrinterService.Package] = "1.0.8",
        };

        internal bool IsInstalled(string package) => package == AppPackage || others.ContainsKey(package);

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // Every package reports the data folder's creation time as its first install time.
            if (packageName == AppPackage)
                return new PackageInfo(packageName, AppVersion(), InstallTime());
            if (others.TryGetValue(packageName ?? "", out var version))
                return new PackageInfo(packageName, version, InstallTime());
            throw new NameNotFoundException(packageName);
        }

        /// <summary>The app's version: the informational version of the MelsaBex assembly, else 1.0.0.</summary>
        static string AppVersion()
        {
            var app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "MelsaBex");
            var version = app?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            return string.IsNullOrEmpty(version) ? "1.0.0" : version.Split('+')[0];
        }

        static long InstallTime() => new DateTimeOffset(Directory.GetCreationTimeUtc(Device.DataDir)).ToUnixTimeMilliseconds();

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, string versionName, long installTime)
        {
            PackageName = packageName;
            VersionName = versionName;
            FirstInstallTime = installTime;
            var parts = versionName.Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).Concat(new[] { 0, 0, 0 }).ToArray();
            VersionCode = parts[0] * 10000 + parts[1] * 100 + parts[2];
        }
        public string PackageName { get; }
        public string VersionName { get; }
        public long FirstInstallTime { get; }
        public int VersionCode { get; }
        public long LongVersionCode => VersionCode;
    }

    public enum Permission { Denied = -1, Granted = 0 }

    public enum LaunchMode { SingleTop = 1 }

    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400,
        SmallestScreenSize = 0x800, Density = 0x1000,
    }
}
