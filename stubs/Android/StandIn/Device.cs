// Stand-in for the Android device behind the app: its storage folder, its log, and what it shows
// on the screen outside MAUI's pages (snackbars, dialogs, alert dialogs). The AndroidHost reads these.
using System.Collections.Concurrent;

namespace AndroidStandIn;

/// <summary>A window that Android shows over the app: a Dialog with MAUI content, or an AlertDialog.</summary>
public class ShownDialog
{
    /// <summary>MAUI content (a Page or View) hosted in the dialog, or null for an alert.</summary>
    public object Content { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    /// <summary>Buttons by their text, in order; answering one runs its action and closes the dialog.</summary>
    public List<(string Text, Action Action)> Buttons { get; } = new();

    /// <summary>What the back key does to the dialog (it closes a cancelable one); null when back does not close it.</summary>
    public Action Cancel { get; set; }
}

public static class Device
{
    static string dataDir = Path.Combine(Path.GetTempPath(), "melsabex-device");

    /// <summary>The device's storage; a new folder is a device on its first run.</summary>
    public static string DataDir
    {
        get => dataDir;
        set { dataDir = Path.GetFullPath(value); Directory.CreateDirectory(dataDir); }
    }

    public static string Dir(string name)
    {
        var path = Path.Combine(DataDir, name);
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Lines for the screen: snackbars, prints and other things shown since the last look.</summary>
    public static ConcurrentQueue<string> Notices { get; } = new();

    /// <summary>Dialogs open now, the newest last.</summary>
    public static List<ShownDialog> Dialogs { get; } = new();

    static readonly object logLock = new();

    /// <summary>Appends a line to the device's log (device.log in the data folder).</summary>
    public static void Log(string line)
    {
        lock (logLock)
            File.AppendAllText(Path.Combine(DataDir, "device.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
    }

    public static void Notice(string line)
    {
        Notices.Enqueue(line);
        Log(line);
    }

    /// <summary>The activity in front (set by Activity.OnCreate and Platform.Init).</summary>
    public static Android.App.Activity CurrentActivity { get; set; }

    static bool paperOut;

    /// <summary>
    /// The printer is off or out of paper (set here, or by a file printer/paper-out in the data folder): the
    /// Bluetooth printer's connect and writes fail, the vendor classes throw, the xcheng service reports it.
    /// </summary>
    public static bool PaperOut
    {
        get => paperOut || File.Exists(Path.Combine(DataDir, "printer", "paper-out"));
        set => paperOut = value;
    }

    /// <summary>Raised after a dialog opens (the AndroidHost notes it, since it may close before the next look).</summary>
    public static event Action<ShownDialog> Opened;

    public static void Open(ShownDialog dialog)
    {
        lock (Dialogs) { Dialogs.Remove(dialog); Dialogs.Add(dialog); }
        Opened?.Invoke(dialog);
    }

    public static void Close(ShownDialog dialog)
    {
        lock (Dialogs) Dialogs.Remove(dialog);
    }
}
