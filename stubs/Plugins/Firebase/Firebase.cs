// Stand-in for Plugin.Firebase (Core, Crashlytics, Auth): what the app reports goes to crashlytics.log in the device's data folder.
using System.Collections;
using System.Text;

namespace Plugin.Firebase.Core.Platforms.Android
{
    public static class CrossFirebase
    {
        public static void Initialize(global::Android.App.Activity activity) =>
            Crashlytics.CrossFirebaseCrashlytics.Current.Write($"firebase initialized ({activity?.GetType().Name})");
    }
}

namespace Plugin.Firebase.Crashlytics
{
    public static class CrossFirebaseCrashlytics
    {
        public static FirebaseCrashlytics Current { get; } = new();
    }

    public class FirebaseCrashlytics
    {
        readonly object gate = new();
        // Custom keys stay on the instance and go with every later exception, as in Crashlytics.
        readonly Dictionary<string, string> keys = new();

        public void SetCrashlyticsCollectionEnabled(bool enabled) => Write($"collection enabled: {enabled}");
        public void Log(string message) => Write($"log: {message}");

        public void SetCustomKey(string key, string value)
        {
            lock (gate) keys[key] = value;
            Write($"key: {key}={value}");
        }

        public void RecordException(Exception exception)
        {
            var line = new StringBuilder($"exception: {exception.GetType().FullName}: {exception.Message}");
            foreach (DictionaryEntry entry in exception.Data) line.Append($" | {entry.Key}={entry.Value}");
            lock (gate) foreach (var kv in keys) line.Append($" | key {kv.Key}={kv.Value}");
            Write(line.ToString());
        }

        /// <summary>One line per call; line breaks inside the text become " / ".</summary>
        internal void Write(string text)
        {
            var flat = string.Join(" / ", text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')));
            lock (gate)
                File.AppendAllText(Path.Combine(AndroidStandIn.Device.DataDir, "crashlytics.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {flat}{Environment.NewLine}");
        }
    }
}

namespace Plugin.Firebase.Auth
{
    public interface IFirebaseAuth { }

    public static class CrossFirebaseAuth
    {
        // The app only registers the instance; nothing signs in.
        public static IFirebaseAuth Current { get; } = new FirebaseAuth();

        class FirebaseAuth : IFirebaseAuth { }
    }
}
