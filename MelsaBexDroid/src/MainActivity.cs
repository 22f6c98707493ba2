/*
 * Hosts the Xamarin.Forms app in a portrait-only Android activity and sets up the platform
 * plugins, a Serilog file and logcat logger, and a one-minute inactivity session before loading
 * App. User touches extend the session. When it expires while the app is visible, open popups are
 * closed and the navigation stack is reset to a password page. Request codes from activity results
 * are turned into MessagingCenter messages or navigation, and the back button is blocked while a
 * preview is shown.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MelsaBex.Droid.Services;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.Shared.New;
using MelsaBex.View.KeyBoards;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using FormsControls.Droid;
using Java.Interop;
using Rg.Plugins.Popup;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Exceptions;
using Serilog.Sinks.File;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Android;
using ILogger = Serilog.ILogger;
using Path = System.IO.Path;
using Platform = Xamarin.Essentials.Platform;
using ZXing.Mobile;
using Plugin.CurrentActivity;
using System.Text;
using SkiaSharp;
using FFImageLoading.Forms.Platform;
using MelsaBex.View;
using System.Collections.Generic;

namespace MelsaBex.Droid
{
    [Activity(Label = "MelsaBex", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher =false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Request codes matched in OnActivityResult; any other code is ignored there.
        /// </summary>
        const int LIST_PRINTERS = 1;
        const int PRINT = 2;
        const int REPRINT = 3;
        const int REPORTS = 5;
        /// <summary>
        /// Set only at the end of a successful OnCreate, so it stays null if setup throws.
        /// </summary>
        public static MainActivity Instance = null;
        /// <summary>
        /// Kept so OnDestroy can unregister the same receiver instance that OnCreate registered.
        /// </summary>
        showInstallOption installReceiver;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                CachedImageRenderer.Init(true);
                MobileBarcodeScanner.Initialize(Application);
                CrossCurrentActivity.Current.Init(this.Application);
                // Flags must be set before Forms.Init for Xamarin.Forms to apply them.
                Forms.SetFlags(new string[] { "Disable_Accessibility_Experimental" });
                Platform.Init(this, savedInstanceState);
                Forms.Init(this, savedInstanceState);

                // Every user interaction extends this window through OnUserInteraction, so expiry
                // needs one minute without a touch.
                SessionManager.Instance.SessionDuration = TimeSpan.FromMinutes(1);
                SessionManager.Instance.OnSessionExpired = HandleSessionExpired;

                Popup.Init(this);
       
                Main.Init(this);
                // Writes Information and above to Documents/DorsanorLog.txt and to logcat. The
                // file rolls both daily and whenever it reaches 10000 bytes.
                Log.Logger = new LoggerConfiguration()
              .Enrich.WithExceptionDetails()
                .WriteTo.File(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath, "DorsanorLog.txt"), restrictedToMinimumLevel: LogEventLevel.Information, outputTemplate: "{Timestamp:dd-MM-yyyy HH:mm:ss.fff} [{Level}] [{SourceContext}] {Message}{NewLine}{Exception} {Properties:j}", fileSizeLimitBytes: 10000, rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true, encoding: Encoding.UTF8)
                .WriteTo.AndroidLog()
                .CreateLogger();

                // An empty builder gives a VM policy with no checks enabled.
                StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
                LoadApplication(new App());

                showInstallOption showInstallOption = new showInstallOption();
                // DownloadManager broadcasts this action when a download finishes, and the
                // registered receiver handles it.
                RegisterReceiver(showInstallOption, new IntentFilter("android.intent.action.DOWNLOAD_COMPLETE"));
                installReceiver = showInstallOption;
                if ((int)Build.VERSION.SdkInt >= 23)
                {

                    // The light status bar flag needs API 23; it gives dark icons on a light bar.
                    //light status bar with dark icons
                    Xamarin.Essentials.Platform.CurrentActivity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                }
                // Instance is set only after setup succeeds; any exception above leaves it null
                // and is reported.
                Instance = this;
            }
            catch (Exception e)
            {
                LogMessages.ReportError(e, MelsaBex.Resources.Strings.DebugMessages.Error_MainActivity, nameof(OnCreate));
            }
        }
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();

            // User interaction detected, extend the session
            SessionManager.Instance.ExtendSession();
        }

        /// <summary>
        /// async void because it runs as a session callback; exceptions after an await are not
        /// returned to the caller.
        /// </summary>
        private async void HandleSessionExpired(object sender, EventArgs e)
        {
            // Does nothing in the background, so the reset only happens while the app is visible.
            if (this.IsForegrounded())
            {
                //Close Popups      
                await SafeNavigation.PopPopupAsync();
                var navigation = Xamarin.Forms.Application.Current.MainPage.Navigation;
                // Putting the password page in front of the current root and then popping to root
                // leaves it as the only page on the stack.
                navigation.InsertPageBefore(new PasswordKeyboardPage(false), navigation.NavigationStack[0]);
                await navigation.PopToRootAsync();
            }
        }
        public bool IsForegrounded()
        {
            // GetMyMemoryState fills this object with the state of the current process. Visible
            // also counts, so a partly covered activity is still treated as foregrounded.
            ActivityManager.RunningAppProcessInfo appProcessInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(appProcessInfo);
            return appProcessInfo.Importance == Importance.Foreground || appProcessInfo.Importance == Importance.Visible;
        }

        public override Resources Resources
        {
            get
            {
                // Forcing FontScale to 1 keeps the system font-size setting from scaling the UI. A
                // new configuration context is built on every access.
                Configuration configuration = base.Resources.Configuration;
                if(configuration == null)
                {
                    configuration = new Configuration();
                }
                configuration.FontScale = 1;
                return CreateConfigurationContext(configuration).Resources;
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Both Xamarin.Essentials and the app's PermissionsHandler receive each result, so
            // permission requests from either side can complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        { 
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case LIST_PRINTERS:
                    // The result code is sent on to Forms subscribers, and the printer version is
                    // read only when the returned intent carries extras.
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "LISTPRINTERS", resultCode);
                    if (data != null)
                    {
                        DependencyService.Get<IDeviceInfoService>().GetDorsanorPrinterVersion(data.GetStringExtra("isUpdated"));
                    }
                    break;
                case PRINT:
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "CONFIRM_GAME", resultCode);
                    break;
                case REPRINT:
                    // A reprint result of any kind closes the loading page that was opened before
                    // the reprint started.
                    DependencyService.Get<ILoadingPageService>().HideLoadingPage();
                    break;
                case REPORTS:
                    // Returning from reports sends the Forms stack back to its root page.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync();
                    break;
            }
        }

        public override void OnBackPressed()
        {
            // While a preview is open, back is swallowed and a hint is shown for 2 units. If
            // BtnEnabled matches none of the three values, the press is ignored silently.
            if (Utils.IsPreview)
            {
                switch (Utils.BtnEnabled)
                {
                    case "printer":
                        DependencyService.Get<IUserDialogs>().SnackbarShow(App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.CANT_GO_BACK_PRINT_ONLY)), 2);
                        break;
                    case "whatsapp":
                        DependencyService.Get<IUserDialogs>().SnackbarShow(App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.CANT_GO_BACK_SEND_ONLY)), 2);
                        break;
                    case "both":
                        DependencyService.Get<IUserDialogs>().SnackbarShow(App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.CANT_GO_BACK_PRINT_SEND)), 2);
                        break;
                }
            }
            else
            {
                    // Open popups get the press first; the default back action runs only if no
                    // popup handles it.
                    Popup.SendBackPressed(() => base.OnBackPressed());
        
            }
        }

        protected override void OnDestroy()
        {
            // Unregisters the receiver before base teardown. The logger is flushed last so
            // messages written during destruction still reach the file.
            if (installReceiver != null)
                UnregisterReceiver(installReceiver);
            base.OnDestroy();
            Log.CloseAndFlush();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
        }
    }
}
