// Stand-in for Android's start of the app and the device screen: starts the app as Android does
// (application, activity, window) on one UI thread, then takes the user's input and shows the screen as text.
using System.Globalization;
using System.Reflection;
using System.Text;
using Bundle = Android.OS.Bundle;
using Android.Runtime;
using Mopups.Services;
using ZXing.Net.Maui.Controls;
using Device = AndroidStandIn.Device;
using ShownDialog = AndroidStandIn.ShownDialog;

namespace AndroidHost;

/// <summary>The device with the app running on it. Commands: tap N, type N TEXT, date N YYYY-MM-DD,
/// answer TEXT, scan FILE, back, wait SECONDS.</summary>
public sealed class AndroidDevice : IDisposable
{
    public const string DefaultUpdateUrl = "http://127.0.0.1:5801/";
    static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(250), MaxWait = TimeSpan.FromSeconds(30);

    readonly UiLoop loop = new();
    readonly Dictionary<ShownDialog, string> dialogTexts = new();
    MelsaBex.MainActivity activity;
    Window window;
    Screen shown;

    /// <summary>Starts the app on a device whose storage is <paramref name="dataDir"/> (a new folder is a first run).</summary>
    public AndroidDevice(string dataDir, string updateUrl = DefaultUpdateUrl)
    {
        Device.DataDir = dataDir;
        var files = Device.Dir("files");
        // MyDocuments and the app's files folder are the same private folder, as on Android.
        Environment.SetEnvironmentVariable("HOME", files);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(files, ".config"));
        Essentials.Install(loop, files, Device.Dir("cache"), Path.Combine(Device.DataDir, "preferences.json"));
        // This machine's ping target and update server (the LotteryHost), unless set already.
        if (!Preferences.ContainsKey("PingAddress")) Preferences.Set("PingAddress", "127.0.0.1");
        if (!Preferences.ContainsKey("UpdateBaseUrl")) Preferences.Set("UpdateBaseUrl", updateUrl);

        Device.Notices.Clear();
        lock (Device.Dialogs) Device.Dialogs.Clear();
        while (MopupService.Instance.PopupStack.Count > 0) MopupService.Instance.PopAsync();
        Device.Opened += OnDialogOpened;
        loop.AfterWork = WatchDialogs;
        loop.Crashed = e =>
        {
            Device.Notice($"crash: {e.GetType().Name}: {e.Message}");
            Device.Log(e.ToString());
        };

        loop.Invoke(() =>
        {
            NewProcess();
            var app = new MelsaBex.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            app.OnCreate();                                   // builds the MauiApp and the Application
            activity = new MelsaBex.MainActivity();
            activity.PerformCreate(new Bundle());
            window = (Window)app.Application.CreateWindow(new ActivationState(new MauiContext(app.Services)));
            WindowPlatform.Attach(window, app.Services, loop);
            IWindow w = window;
            w.Created();                                      // Application.OnStart
            w.Activated();
        });
        WaitIdle();
    }

    /// <summary>The page on top: a dialog's page, else the top popup, else the top modal page, else the current page.</summary>
    public Page TopPage => loop.Invoke(() =>
    {
        lock (Device.Dialogs)
            if (Device.Dialogs.LastOrDefault()?.Content is Page dialogPage) return dialogPage;
        var page = window.Page;
        return MopupService.Instance.PopupStack.LastOrDefault()
            ?? page?.Navigation.ModalStack.LastOrDefault()
            ?? (page is NavigationPage nav ? nav.CurrentPage : page);
    });

    /// <summary>The screen now: the top layer as numbered lines, then "* " lines for what happened since the last look.</summary>
    public string Screen()
    {
        shown = loop.Invoke(() => new Screen(window));
        var text = new StringBuilder(shown.ToString());
        while (Device.Notices.TryDequeue(out var notice)) text.Append("\n* ").Append(notice);
        return text.ToString();
    }

    /// <summary>Runs one command, waits until the UI is idle and returns the screen (after a "! error" line if it failed).</summary>
    public string Input(string command)
    {
        string error = null;
        try { Run(command.Trim()); }
        catch (Exception e) { error = "! " + (e is TargetInvocationException { InnerException: { } inner } ? inner : e).Message; }
        WaitIdle();
        return error == null ? Screen() : error + "\n" + Screen();
    }

    void Run(string command)
    {
        var parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var verb = parts.ElementAtOrDefault(0) ?? "";
        var arg = command.Length > verb.Length ? command[verb.Length..].Trim() : "";
        if (verb is not ("tap" or "type" or "date" or "answer" or "scan" or "back" or "wait"))
            throw new InvalidOperationException($"unknown command: {command} (tap N, type N TEXT, date N YYYY-MM-DD, answer TEXT, scan FILE, back, wait SECONDS, quit)");
        // Every touch or key reaches the activity first; the camera and the clock are not touches.
        if (verb is not ("scan" or "wait")) loop.Invoke(() => activity.OnUserInteraction());
        switch (verb)
        {
            case "tap":
                var target = Numbered(parts);
                loop.Invoke(() => Tap(target));
                break;
            case "type":
                if (Numbered(parts).Element is not Entry entry || entry.InputTransparent || !entry.IsEnabled)
                    throw new InvalidOperationException($"{parts[1]} is not an entry that takes typing");
                loop.Invoke(() => entry.Text = parts.ElementAtOrDefault(2) ?? "");
                break;
            case "date":
                if (Numbered(parts).Element is not DatePicker picker || !picker.IsEnabled)
                    throw new InvalidOperationException($"{parts[1]} is not a date picker");
                var date = DateTime.ParseExact(parts.ElementAtOrDefault(2) ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture);
                loop.Invoke(() => picker.Date = date);
                break;
            case "answer":
                ShownDialog dialog;
                lock (Device.Dialogs) dialog = Device.Dialogs.LastOrDefault();
                var button = dialog?.Buttons.FirstOrDefault(b => string.Equals(b.Text, arg, StringComparison.OrdinalIgnoreCase));
                if (button?.Action == null) throw new InvalidOperationException($"no dialog with a button \"{arg}\"");
                loop.Invoke(button.Value.Action);
                break;
            case "scan":
                var camera = loop.Invoke(() => new Screen(window)).Targets.Select(t => t.Element).OfType<CameraBarcodeReaderView>().FirstOrDefault()
                    ?? throw new InvalidOperationException("no camera on the screen");
                if (!File.Exists(arg)) throw new FileNotFoundException($"no file {arg}");
                // The camera delivers its frames off the UI thread, as on Android.
                var results = Task.Run(() => CameraBarcodeReaderView.ShowToCamera(Path.GetFullPath(arg), camera)).GetAwaiter().GetResult();
                Device.Notice(results.Length == 0 ? "camera: no code found" : "camera: read " + string.Join(", ", results.Select(r => $"\"{r.Value}\"")));
                break;
            case "back":
                // An open dialog gets the back key first: a cancelable one closes, the others ignore it.
                ShownDialog top;
                lock (Device.Dialogs) top = Device.Dialogs.LastOrDefault();
                loop.Invoke(top == null ? activity.OnBackPressed : top.Cancel ?? (() => { }));
                break;
            case "wait":
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)));
                break;
        }
    }

    Target Numbered(string[] parts)
    {
        shown ??= loop.Invoke(() => new Screen(window));
        if (!int.TryParse(parts.ElementAtOrDefault(1), out var n) || n < 1 || n > shown.Targets.Count)
            throw new InvalidOperationException($"no line {parts.ElementAtOrDefault(1)} on the screen");
        return shown.Targets[n - 1];
    }

    /// <summary>A finger on the numbered line (on the UI thread).</summary>
    static void Tap(Target target)
    {
        if (target.Press != null) { target.Press(); return; }
        var element = target.Element;
        if (element is VisualElement { IsEnabled: false } || element is MenuItem { IsEnabled: false })
            throw new InvalidOperationException("it is disabled");
        switch (element)
        {
            case Button button: button.SendClicked(); return;        // runs its Command and Clicked
            case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
            case CheckBox box: box.IsChecked = !box.IsChecked; return;
            case ToolbarItem item: ((IMenuItemController)item).Activate(); return;
            case ItemsView when target.Item != null:
                // A tap handler in the item's view takes the touch; otherwise the list selects the item.
                if (target.ItemView != null && Tapped(FirstTappable(target.ItemView))) return;
                if (element is SelectableItemsView { SelectionMode: SelectionMode.Single } single) { single.SelectedItem = target.Item; return; }
                if (element is SelectableItemsView { SelectionMode: SelectionMode.Multiple } multiple) { multiple.SelectedItems.Add(target.Item); return; }
                break;
        }
        if (!Tapped(element)) throw new InvalidOperationException("nothing happens on a tap there");
    }

    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>Runs the tap gesture of the element or of the nearest parent that has one.</summary>
    static bool Tapped(Element element)
    {
        for (var e = element; e != null && e is not Page; e = e.Parent)
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                sendTapped.Invoke(tap, new object[] { view, (Func<IElement, Point?>)(_ => null) });
                return true;
            }
        return false;
    }

    static Element FirstTappable(Element root)
    {
        var queue = new Queue<Element>(new[] { root });
        while (queue.TryDequeue(out var e))
        {
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return e;
            foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) queue.Enqueue(child);
        }
        return null;
    }

    void WaitIdle() => loop.WaitIdle(Quiet, MaxWait, () =>
    {
        // A spinner in an open dialog (the progress overlay) means work is still going on.
        lock (Device.Dialogs)
            return Device.Dialogs.Any(d => d.Content is Element e && AndroidHost.Screen.Of(e).Targets.Any(t => t.Element is ActivityIndicator));
    });

    // Dialogs can open and close between two looks: each one opened, and each change of its text, is a notice.
    void OnDialogOpened(ShownDialog dialog)
    {
        var text = AndroidHost.Screen.DialogText(dialog);
        lock (dialogTexts) dialogTexts[dialog] = text;
        Device.Notice("dialog: " + text);
    }

    void WatchDialogs()
    {
        List<ShownDialog> open;
        lock (Device.Dialogs) open = Device.Dialogs.ToList();
        lock (dialogTexts)
        {
            foreach (var gone in dialogTexts.Keys.Except(open).ToList()) dialogTexts.Remove(gone);
            foreach (var dialog in open)
            {
                var text = AndroidHost.Screen.DialogText(dialog);
                if (dialogTexts.TryGetValue(dialog, out var before) && before != text)
                {
                    dialogTexts[dialog] = text;
                    Device.Notice("dialog: " + text);
                }
            }
        }
    }

    /// <summary>The app goes to the background and its window is destroyed (Application.OnSleep).</summary>
    public void Dispose()
    {
        try
        {
            loop.Invoke(() =>
            {
                IWindow w = window;
                w.Deactivated();
                w.Stopped();
                w.Destroying();
                activity.PerformDestroy();
            });
            WaitIdle();
        }
        finally
        {
            Device.Opened -= OnDialogOpened;
            loop.Dispose();
        }
    }

    /// <summary>
    /// The system's download service ends a download of the app into the device's Download folder and
    /// broadcasts it, as Android does; returns the screen.
    /// </summary>
    public string DownloadComplete(bool successful)
    {
        var folder = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        File.WriteAllText(Path.Combine(folder, "app.apk"), "APK");
        var id = Android.App.DownloadManager.Register(successful ? Android.App.DownloadStatus.Successful : Android.App.DownloadStatus.Failed);
        loop.Invoke(() => Android.Content.Context.SendBroadcast(
            new Android.Content.Intent(Android.App.DownloadManager.ActionDownloadComplete).PutExtra(Android.App.DownloadManager.ExtraDownloadId, id)));
        WaitIdle();
        return Screen();
    }

    /// <summary>
    /// Android starts the app in a new process: the app's process-wide state from an earlier start in this
    /// process (the loaded config and texts) is dropped, as a new process would not have it.
    /// </summary>
    static void NewProcess()
    {
        var frame = typeof(MelsaBex.App).Assembly.GetType("MelsaBex.Shared.frame")!;
        frame.GetField("config")!.SetValue(null, null);
        MelsaBex.App.msg.Clear();
        MelsaBex.App.msgErr.Clear();
    }
}
