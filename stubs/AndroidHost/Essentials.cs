// Stand-in for Android's start of the app and the device screen: the platform side of MAUI Essentials
// (preferences, storage, app and device facts, network, display, battery, share sheet, font sizes),
// installed through Essentials' internal setters as the Android build of MAUI would have them.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Device = AndroidStandIn.Device;

namespace AndroidHost;

static class Essentials
{
    /// <summary>Installs every stand-in; <paramref name="loop"/> is the UI thread.</summary>
    public static void Install(UiLoop loop, string filesDir, string cacheDir, string preferencesFile)
    {
        Call(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => loop.IsUiThread), (Action<Action>)(a => loop.Post(_ => a(), null)));
        Call(typeof(Preferences), "SetDefault", new FilePreferences(preferencesFile));
        Call(typeof(FileSystem), "SetCurrent", new AppFileSystem(filesDir, cacheDir));
        Call(typeof(AppInfo), "SetCurrent", new DeviceAppInfo());
        Call(typeof(DeviceInfo), "SetCurrent", new PosDeviceInfo());
        Call(typeof(Connectivity), "SetCurrent", new WifiConnectivity());
        Call(typeof(DeviceDisplay), "SetCurrent", new PortraitDisplay());
        Call(typeof(Battery), "SetDefault", new ChargingBattery());
        Call(typeof(Share), "SetDefault", new ShareSheet());
        DispatcherProvider.SetCurrent(loop);
        DependencyService.Register<IFontNamedSizeService, FontSizes>();
    }

    static void Call(Type type, string name, params object[] args) =>
        (type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
         ?? throw new MissingMethodException(type.FullName, name)).Invoke(null, args);

    /// <summary>Android's shared preferences: one JSON file of strings, written on every change.</summary>
    sealed class FilePreferences : IPreferences
    {
        readonly string file;
        readonly Dictionary<string, string> values;

        public FilePreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }

        static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;

        void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));

        public bool ContainsKey(string key, string sharedName = null) { lock (values) return values.ContainsKey(Key(key, sharedName)); }

        public void Remove(string key, string sharedName = null) { lock (values) { values.Remove(Key(key, sharedName)); Save(); } }

        public void Clear(string sharedName = null)
        {
            lock (values)
            {
                foreach (var k in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                    values.Remove(k);
                Save();
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            if (value == null) { Remove(key, sharedName); return; }
            var text = value switch
            {
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset d => d.ToString("o", CultureInfo.InvariantCulture),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture),
            };
            lock (values) { values[Key(key, sharedName)] = text; Save(); }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string text;
            lock (values)
                if (!values.TryGetValue(Key(key, sharedName), out text)) return defaultValue;
            object value = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return (T)value;
        }
    }

    /// <summary>The app's private folders in the device's data folder; package files are the app's Assets.</summary>
    sealed class AppFileSystem(string filesDir, string cacheDir) : IFileSystem
    {
        public string AppDataDirectory => filesDir;
        public string CacheDirectory => cacheDir;
        static string Asset(string name) => Path.Combine(AppContext.BaseDirectory, "Assets", name);
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Asset(filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Asset(filename)));
    }

    sealed class DeviceAppInfo : IAppInfo
    {
        public string PackageName => "dorsanor.dorsanor";
        public string Name => "MelsaBex";
        public string VersionString { get; } =
            typeof(MelsaBex.App).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? "1.0.0";
        public Version Version => System.Version.TryParse(VersionString, out var v) ? v : new Version(1, 0, 0);
        public string BuildString => Version.Build.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Only posts a notice here, whereas MAUI on Android opens the system's settings screen for
        /// the app.
        /// </summary>
        public void ShowSettingsUI() => Device.Notice("intent: application settings");
        /// <summary>
        /// Always Light in this stub, whereas MAUI on Android reports the system's current dark or
        /// light setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class PosDeviceInfo : IDeviceInfo
    {
        public string Model => "POS Terminal";
        public string Manufacturer => "Generic";
        public string Name => "pos-terminal";
        public string VersionString => "5.1";
        public Version Version => new(5, 1);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    sealed class WifiConnectivity : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        /// <summary>
        /// Handlers are dropped, so ConnectivityChanged never fires, and access and profiles are
        /// fixed values; MAUI on Android reports the device's real network and raises the event
        /// when it changes.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    sealed class PortraitDisplay : IDeviceDisplay
    {
        /// <summary>
        /// Only stores the flag; MAUI on Android also keeps the screen awake while it is set.
        /// </summary>
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(720, 1280, 1, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        /// <summary>
        /// Handlers are dropped and the display is a fixed 720 by 1280 portrait at density 1; MAUI
        /// on Android reports the real display and raises this event on changes such as rotation.
        /// </summary>
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class ChargingBattery : IBattery
    {
        public double ChargeLevel => 1.0;
        public BatteryState State => BatteryState.Charging;
        public BatteryPowerSource PowerSource => BatteryPowerSource.AC;
        public EnergySaverStatus EnergySaverStatus => EnergySaverStatus.Off;
        /// <summary>
        /// Charge, state and source are fixed and both events never fire, unlike MAUI on Android,
        /// which reads the real battery and raises them when it changes.
        /// </summary>
        public event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged { add { } remove { } }
        public event EventHandler<EnergySaverStatusChangedEventArgs> EnergySaverStatusChanged { add { } remove { } }
    }

    /// <summary>Android's share sheet: what is shared becomes a notice (and a line of the device log).</summary>
    sealed class ShareSheet : IShare
    {
        public Task RequestAsync(ShareTextRequest request)
        {
            Device.Notice($"share: {request.Title} {request.Text} {request.Uri}".TrimEnd());
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            Device.Notice($"share: {request.Title} file {request.File?.FullPath}");
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareMultipleFilesRequest request)
        {
            Device.Notice($"share: {request.Title} files {string.Join(", ", request.Files.Select(f => f.FullPath))}");
            return Task.CompletedTask;
        }
    }

    /// <summary>Android's sizes (in dp) for MAUI's named font sizes.</summary>
    sealed class FontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };
    }
}
