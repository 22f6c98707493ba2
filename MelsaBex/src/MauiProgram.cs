/*
 * Builds the MAUI app. It registers App, the UI plugins (compatibility, image loading, barcode
 * reading, community toolkit, SkiaSharp and popups), three bundled fonts and Firebase startup.
 * Platform services go into DependencyService, which is where App looks up IUserDialogs,
 * IPingService and IPrinterService. The ESC/POS driver and Firebase auth go into the MAUI service
 * container. All registrations run before Build.
 */
using MelsaBex.DAO;
using MelsaBex.Services;
using MelsaBex.Services.MockServices;
using Plugin.Firebase.Auth;
using SkiaSharp.Views.Maui.Controls.Hosting;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using ZXing.Net.Maui.Controls;
using ZXing.Net.Maui;
using ZXing.Common;
using ZXing;
using ZXing.SkiaSharp;
using System.Runtime.CompilerServices;
using Microsoft.Maui.LifecycleEvents;
using Mopups.Hosting;
using Plugin.Firebase.Core.Platforms.Android;
using Plugin.Firebase.Core;

namespace MelsaBex
{

    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();

            builder
                .UseMauiApp<App>()
                .UseMauiCompatibility()
                .UseFFImageLoading()
                .UseBarcodeReader()
                .UseMauiCommunityToolkit()
                .UseMauiCommunityToolkitCore()
                .UseSkiaSharp()
                .ConfigureMopups()
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that FontFamily settings refer to; the
                    // first names the bundled font file.
                    fonts.AddFont("NK57.ttf", "NK57");
                    fonts.AddFont("NK57BD.ttf", "NK57Bold");
                    fonts.AddFont("Roboto.ttf", "Roboto");
                }).RegisterFirebaseService()
                .ConfigureMopups();

            // Registrar serviços
            DependencyService.Register<IDeviceInfoService, Droid.Services.DeviceInfoService>();
            // Each registration maps an interface to its Android implementation, which
            // DependencyService.Get resolves on first request.
            DependencyService.Register<IDynamicAlertService, Platforms.Android.Services.DynamicAlertService>();
            DependencyService.Register<IFileConfigManager, Droid.Services.FileConfigManager>();
            DependencyService.Register<IQrcodePageService, Droid.Services.QrcodePageService>();
            DependencyService.Register<IPrinterService, Droid.Services.PrinterService>();
            DependencyService.Register<ISQLiteDatabaseService, Droid.Services.SQLiteDatabaseService>();
            DependencyService.Register<IUserDialogs, Droid.Services.UserDialogs>();
            DependencyService.Register<IPingService, Droid.Services.PingService>();
            // Registered in the MAUI container rather than DependencyService, so it is obtained
            // through dependency injection, and one instance is shared.
            builder.Services.AddSingleton<Droid.Services.Printers.EscPosGenericDriver>();

            return builder.Build();
        }

        /// <summary>
        /// Hooks Firebase into Android activity creation. Each OnCreate initializes Firebase for
        /// that activity and turns Crashlytics collection on, so reporting starts only once an
        /// activity exists.
        /// </summary>
        private static MauiAppBuilder RegisterFirebaseService(this MauiAppBuilder builder)
        {
             builder.ConfigureLifecycleEvents(events =>
             {
                events.AddAndroid(android =>
                {
                    android.OnCreate((activity, bundle) =>
                    {
                        CrossFirebase.Initialize(activity); 
                        Plugin.Firebase.Crashlytics.CrossFirebaseCrashlytics.Current.SetCrashlyticsCollectionEnabled(true);
                    });
                });
             });

            // Auth resolves to the plugin's shared current instance rather than to a newly built
            // object.
            builder.Services.AddSingleton<IFirebaseAuth>((_) => CrossFirebaseAuth.Current);
            return builder;
        }

    }
}
