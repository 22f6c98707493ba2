// Stand-in for Android.OS.Build and Android.OS.Environment: the device's identity and API level (22).
using Device = AndroidStandIn.Device;

namespace Android.OS
{
    public class Build
    {
        static string serial;

        /// <summary>The device serial: 10 characters, made once and kept in the data folder (serial.txt).</summary>
        public static string Serial
        {
            get
            {
                if (serial != null) return serial;
                var file = Path.Combine(Device.DataDir, "serial.txt");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N")[..10].ToUpperInvariant());
                return serial = File.ReadAllText(file).Trim();
            }
        }

        public static string GetSerial() => Serial;

        public static class VERSION
        {
            /// <summary>API level of the device (settable so tests can pick other code paths).</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.LollipopMr1;
        }
    }

    public enum BuildVersionCodes
    {
        LollipopMr1 = 22, M = 23, P = 28, Q = 29, R = 30, S = 31, UpsideDownCake = 34,
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}
