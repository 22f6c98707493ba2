// Stand-in for Android.Content.Context: the app's access to the device (files, assets, system services,
// packages, activities started, broadcast receivers, bound services).
using Android.Content.PM;
using Android.Content.Res;
using AndroidStandIn;
using Device = AndroidStandIn.Device;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string TelephonyService = "phone";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string DownloadService = "download";

        static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new();
        static readonly ContentResolver contentResolver = new();
        static readonly PackageManager packageManager = new();
        static readonly AssetManager assets = new();
        static readonly Resources resources = new();

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => PackageManager.AppPackage;
        public ContentResolver ContentResolver => contentResolver;
        public PackageManager PackageManager => packageManager;
        public AssetManager Assets => assets;
        public Resources Resources => resources;

        /// <summary>The app's external files folder (external/[type]) inside the device's storage.</summary>
        public Java.IO.File GetExternalFilesDir(string type) =>
            new(type == null ? Device.Dir("external") : Device.Dir(Path.Combine("external", type)));

        public object GetSystemService(string name) => name switch
        {
            TelephonyService => new Android.Telephony.TelephonyManager(),
            ConnectivityService => new Android.Net.ConnectivityManager(),
            DownloadService => new Android.App.DownloadManager(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null,
        };

        /// <summary>The app was installed with every permission it asks for.</summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        /// <summary>Opens another app's screen: recorded, since no other app runs here.</summary>
        public virtual void StartActivity(Intent intent)
        {
            // Here only an intent naming a package that is not installed fails; Android throws
            // ActivityNotFoundException whenever no installed activity can handle the intent,
            // whether a package is set or not.
            if (intent.Package != null && !PackageManager.IsInstalled(intent.Package))
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Device.Notice("intent " + intent);
        }

        public ComponentName StartService(Intent intent)
        {
            Device.Log("start service " + intent);
            return intent.Package == XchengPrinterService.Package ? XchengPrinterService.Component : null;
        }

        /// <summary>Binds a service of the device: only the xcheng printer service exists.</summary>
        public bool BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            Device.Log("bind service " + intent);
            if (intent.Package != XchengPrinterService.Package || intent.Action != XchengPrinterService.Action) return false;
            // OnServiceConnected runs on a thread-pool thread here, while Android calls it on the
            // main thread.
            Task.Run(() => connection.OnServiceConnected(XchengPrinterService.Component, XchengPrinterService.Binder));
            return true;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((this, receiver, filter));
            // Always null here; Android returns the current sticky broadcast matching the filter
            // when there is one.
            return null;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => RegisterReceiver(receiver, filter);

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivers a broadcast to the registered receivers whose filter has its action (used by the AndroidHost).</summary>
        public static void SendBroadcast(Intent intent)
        {
            Device.Log("broadcast " + intent);
            List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> targets;
            lock (receivers) targets = receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList();
            // Receivers run synchronously on the caller's thread, one after another; Android
            // delivers a broadcast asynchronously on the main thread.
            foreach (var (context, receiver, _) in targets) receiver.OnReceive(context, intent);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    public sealed class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Actions.Add(action); }
        public List<string> Actions { get; } = new();
    }

    public enum ReceiverFlags { Exported = 2 }

    [Flags]
    public enum Bind { AutoCreate = 1 }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        public override string ToString() => $"{PackageName}/{ClassName}";
    }

    public interface IServiceConnection : Android.Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, Android.OS.IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}
