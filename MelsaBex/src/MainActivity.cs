/*
 * Hosts the single portrait activity that starts the app and ties it to several app-wide services.
 * OnCreate runs the setup steps in order and publishes the activity as Instance last, and
 * OnDestroy undoes that registration. Each user interaction extends the shared session, and when
 * the session expires the navigation stack is replaced by the password page. Back presses go
 * through Mopups, and permission results go to MAUI Essentials.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using MelsaBex.Droid.Services;
using MelsaBex.Platforms.Android.Services;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.Resources.Strings;
using Java.Lang;
using static MelsaBex.Shared.SafeNavigation;
using MelsaBex.View.KeyBoards;

namespace MelsaBex
{
    [Activity(
        Theme = "@style/Maui.SplashTheme",
        MainLauncher = true,
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode |
                               ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        /// <summary>
        /// Set only at the end of a successful OnCreate and cleared in OnDestroy, so it can be
        /// null.
        /// </summary>
        public static MainActivity Instance;
        /// <summary>The download receiver this activity registered; released when it is destroyed.</summary>
        private showInstallOption installReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This runs before base.OnCreate so the light mode is already in place when the
            // activity's theme is applied.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            base.OnCreate(savedInstanceState);

            // Any failure here is logged and skips the remaining steps, so Instance and
            // installReceiver may stay unset.
            try
            {
                DependencyService.Get<IPrinterService>().CheckPermissions();
                DynamicAlertService.CurrentActivity = this;
                Platform.Init(this, savedInstanceState);
                Resources.Configuration.FontScale = 1.0f;
                // Gives the session a one-minute timeout, which OnUserInteraction extends.
                SessionManager.Instance.SessionDuration = TimeSpan.FromMinutes(1);
                SessionManager.Instance.OnSessionExpired = HandleSessionExpired;
               
                var receiver = new showInstallOption();
                var filter = new Android.Content.IntentFilter(Android.App.DownloadManager.ActionDownloadComplete);

                //for api 33 or above to adhered to Android security standards 
                if ((int)Build.VERSION.SdkInt >= 33)
                {
                    RegisterReceiver(receiver, filter, Android.Content.ReceiverFlags.Exported);
                }
                else
                {
                    RegisterReceiver(receiver, filter);
                }
                // Stored only after registration succeeds, so OnDestroy never unregisters a
                // receiver that was not registered.
                installReceiver = receiver;
         
                Instance = this;
            }
            catch (System.Exception e)
            {
                LogMessages.ReportError(
                    e,
                    DebugMessages.Error_MainActivity,
                    nameof(OnCreate)
                );
            }
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Every touch or key event reaches this override, so any activity keeps the session
            // alive.
            SessionManager.Instance.ExtendSession();
        }
        
        /// <summary>
        /// Being async void, any exception thrown after the first await is not returned to
        /// SessionManager.
        /// </summary>
        private async void HandleSessionExpired(object sender, EventArgs e)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var nav = Microsoft.Maui.Controls.Application.Current.MainPage.Navigation;
                // The session is the logged-in seller's: on the set-up and password pages there is none.
                if (nav.NavigationStack.LastOrDefault() is InitialCodePage or PasswordKeyboardPage) return;
                // Runs before the push so the password page is not pushed while a popup is still
                // open.
                await PopPopupAsync();
        
                // The push comes before the removals so the stack is never left empty.
                await nav.PushAsync(new PasswordKeyboardPage());
        
                // ToList copies the stack first, because RemovePage changes it while the loop
                // runs.
                var pagesToRemove = nav.NavigationStack
                    .Where(p => p.GetType() != typeof(PasswordKeyboardPage))
                    .ToList();
        
                foreach (var page in pagesToRemove)
                {
                    nav.RemovePage(page);
                }
            });
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // MAUI Essentials gets the result before the base handler.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // Mopups receives the press first, and the activity's own back handling runs only
            // through the callback.
            Mopups.Droid.Implementation.AndroidMopups.SendBackPressed(() => base.OnBackPressed());
        }

        protected override void OnDestroy()
        {
            // Checking identity first means a newer activity that already replaced Instance is not
            // cleared.
            if (Instance == this)
            {
                Instance = null;
            }
            DynamicAlertService.CurrentActivity = null;
            if (installReceiver != null)
                UnregisterReceiver(installReceiver);
            base.OnDestroy();
        }
    }
}
