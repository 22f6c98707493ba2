// Stand-in for the window's platform part that MAUI gives on Android: the window's handler and its MauiContext,
// whose services add the alert that Page.DisplayAlert opens (a device dialog, answered with `answer TEXT`).
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Device = AndroidStandIn.Device;
using ShownDialog = AndroidStandIn.ShownDialog;

namespace AndroidHost;

sealed class WindowPlatform : ElementHandler<IWindow, object>
{
    /// <summary>The key under which MAUI 10 takes the alert from the window's services.</summary>
    const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";

    WindowPlatform() : base(new PropertyMapper<IWindow, WindowPlatform>()) { }

    protected override object CreatePlatformElement() => new();

    /// <summary>Gives <paramref name="window"/> its handler, with the app's services plus the alert, as Android's activity does.</summary>
    public static void Attach(Window window, IServiceProvider appServices, IDispatcher ui)
    {
        var handler = new WindowPlatform();
        handler.SetMauiContext(new MauiContext(new Services(appServices)));
        window.Handler = handler;
        PageShown(window);
        // The window drops its alert subscription when its page changes (after this event): the new page subscribes again.
        window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) ui.Dispatch(() => PageShown(window)); };
    }

    /// <summary>What MAUI does when the window's page gets its platform view: the page is shown and the alerts are subscribed.</summary>
    static void PageShown(Window window)
    {
        if (window.Page != null) window.Page.IsPlatformEnabled = true;
        var alerts = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window)!;
        alerts.GetType().GetMethod("Subscribe")!.Invoke(alerts, null);
    }

    /// <summary>An alert as Android shows it: its title, message and buttons; back cancels it.</summary>
    static Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        var answered = new TaskCompletionSource<bool>();
        var dialog = new ShownDialog { Title = alert.Title, Message = alert.Message };
        void Answer(bool accepted) { Device.Close(dialog); answered.TrySetResult(accepted); }
        if (alert.Accept != null) dialog.Buttons.Add((alert.Accept, () => Answer(true)));
        dialog.Buttons.Add((alert.Cancel, () => Answer(false)));
        dialog.Cancel = () => Answer(false);
        Device.Open(dialog);
        return answered.Task;
    }

    /// <summary>The app's services, plus the alert under its key.</summary>
    sealed class Services(IServiceProvider app) : IKeyedServiceProvider
    {
        static readonly Func<Page, AlertArguments, Task<bool>> alert = ShowAlert;

        public object GetService(Type type) => app.GetService(type);

        public object GetKeyedService(Type type, object key) =>
            Equals(key, AlertKey) && type == alert.GetType() ? alert : (app as IKeyedServiceProvider)?.GetKeyedService(type, key);

        public object GetRequiredKeyedService(Type type, object key) =>
            GetKeyedService(type, key) ?? throw new InvalidOperationException($"no {type} service under {key}");
    }
}
