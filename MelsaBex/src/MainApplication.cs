/*
 * Defines the Android application class that builds the MAUI app through
 * MauiProgram.CreateMauiApp. It also logs native unhandled exceptions through LogMessages without
 * stopping the normal crash.
 */
using Android.App;
using Android.Runtime;
using MelsaBex.Shared;
using MelsaBex.Resources.Strings;
using Microsoft.Maui.Hosting;
using static MelsaBex.Shared.SafeNavigation;

namespace MelsaBex
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
        
        public override void OnCreate() 
        {
            base.OnCreate();
            // The handler is attached after base.OnCreate, so it only covers exceptions raised
            // after this point.
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            LogMessages.ReportError(
                e.Exception,
                "Android Native Unhandled Exception",
                nameof(AndroidEnvironment_UnhandledExceptionRaiser)
            );

            // Leaving Handled false lets the runtime carry on with its normal crash after logging.
            e.Handled = false;
        }
    }
}
