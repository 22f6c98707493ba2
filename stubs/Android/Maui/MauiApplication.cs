// Stand-in for MAUI's Android-only hosting types: MauiApplication (builds the MauiApp when the process
// starts) and MauiAppCompatActivity (runs the Android lifecycle events the app registered).
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        /// <summary>The running application (set by OnCreate).</summary>
        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; private set; }
        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>Builds the MauiApp and creates the MAUI Application from it, as MAUI does on Android.</summary>
        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    public class MauiAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Runs the AndroidLifecycle.OnCreate handlers registered with ConfigureLifecycleEvents.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MauiApplication.Current?.Services?.GetService<ILifecycleEventService>()
                ?.InvokeEvents<AndroidLifecycle.OnCreate>(nameof(AndroidLifecycle.OnCreate), d => d(this, savedInstanceState));
        }

        /// <summary>MAUI gets the back press first (modal, then navigation); with nothing to pop the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var window = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault();
            if (window is IWindow w && w.BackButtonClicked()) return;
            base.OnBackPressed();
        }
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public interface IAndroidLifecycleBuilder : ILifecycleBuilder { }

    public static class AndroidLifecycle
    {
        public delegate void OnCreate(global::Android.App.Activity activity, Bundle savedInstanceState);
    }

    public static class AndroidLifecycleExtensions
    {
        public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<IAndroidLifecycleBuilder> configureDelegate)
        {
            configureDelegate?.Invoke(new AndroidLifecycleBuilder(builder));
            return builder;
        }

        public static IAndroidLifecycleBuilder OnCreate(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnCreate del)
        {
            lifecycle.AddEvent(nameof(AndroidLifecycle.OnCreate), del);
            return lifecycle;
        }

        sealed class AndroidLifecycleBuilder : IAndroidLifecycleBuilder
        {
            readonly ILifecycleBuilder builder;
            public AndroidLifecycleBuilder(ILifecycleBuilder builder) { this.builder = builder; }
            public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate => builder.AddEvent(eventName, action);
        }
    }
}
