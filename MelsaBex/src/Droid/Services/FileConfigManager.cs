/*
 * Android implementation of an app file and update service: it opens a bundled asset, stores one
 * JSON text in the documents folder, runs a self-update flow and hides the soft keyboard.
 * UpdateApp checks the active network and requires Wi-Fi. It then runs IsLastVersionInstalled on a
 * background thread and switches on its three-string result. On "no" it downloads an APK, removes
 * older .apk files, writes the new one and hands it to the package installer through a view
 * intent. One shared dialog field shows progress, and the download branch dismisses each dialog
 * before showing the next.
 */
using System.Net;
using System.Text;
using System.Xml;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views.InputMethods;
using MelsaBex.Resources;
using MelsaBex.Shared;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Dispatching;
using Environment = System.Environment;

namespace MelsaBex.Droid.Services;

internal class FileConfigManager : MelsaBex.Services.IFileConfigManager, IDisposable
{
    /// <summary>
    /// Used only to re-encode the version XML before parsing; Dispose sets it to null.
    /// </summary>
    Encoding ascii = Encoding.ASCII;
    /// <summary>
    /// Resolved once when the object is constructed, so every step of UpdateApp shows and dismisses
    /// the same dialog instance.
    /// </summary>
    private MelsaBex.Services.IDynamicAlertService Dialog = DependencyService.Get<MelsaBex.Services.IDynamicAlertService>();

    public Stream GetFileConfig()
    {
        // The caller owns the returned stream and must dispose it.
        return global::Android.App.Application.Context.Assets.Open("config.dat");
    }

    public string GetLastPoule()
    {
        LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_Begin);

        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Last_poule.json");
        // Returns an empty string rather than null when nothing has been saved yet, so callers
        // should test for empty.
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    public void SavePoule(string jsonText)
    {
        LogMessages.WriteInfo(Resources.Strings.DebugMessages.Process_Begin);

        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "Last_poule.json");
        // Replaces the whole file on each call; GetLastPoule reads back the same path.
        File.WriteAllText(path, jsonText);
    }

    public async Task UpdateApp()
    {
        var connectivityManager =
            (ConnectivityManager)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
        var networkInfo = connectivityManager.ActiveNetworkInfo;

        // A null ActiveNetworkInfo means there is no active network at all.
        if (networkInfo == null)
        {
            DependencyService.Get<MelsaBex.Services.IUserDialogs>().SnackbarShow(
                App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.CONEXAO)), Status: 3);
            return;
        }

        if (networkInfo.IsConnectedOrConnecting)
        {
            // The download runs only over Wi-Fi; any other connected type shows an error snackbar
            // and stops.
            if (networkInfo.Type != ConnectivityType.Wifi)
            {
                DependencyService.Get<MelsaBex.Services.IUserDialogs>().SnackbarShow(
                    App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.DOWNLOAD_WIFI)), Status: 3);
                return;
            }

            await Dialog.Show(Resources.Strings.DebugMessages.Dialog_VerifyVersion);
            await Task.Delay(100);

            // IsLastVersionInstalled makes a blocking request with a 5 second timeout, so Task.Run
            // keeps it off the calling thread.
            var ret = await Task.Run(IsLastVersionInstalled);
            switch (ret)
            {
                case "yes":
                    DependencyService.Get<MelsaBex.Services.IUserDialogs>()
                        .SnackbarShow(Resources.Strings.DebugMessages.Dialog_UpdatedVersion);
                    Dialog.Dismiss();
                    break;
                case "error":
                    DependencyService.Get<MelsaBex.Services.IUserDialogs>()
                        .SnackbarShow(Resources.Strings.DebugMessages.Dialog_ConnectionError, Status: 3);
                    Dialog.Dismiss();
                    break;
                case "no":
                    try
                    {
                        Dialog.Dismiss();
                        await Dialog.Show(Resources.Strings.DebugMessages.Dialog_DownloadApp);
                        var MyApp = Android.App.Application.Context.ApplicationContext;
                        var response = await new HttpClient().GetAsync(Preferences.Get("UpdateBaseUrl", "https://updates.example/") + "admaui.apk");
                        response.EnsureSuccessStatusCode();
                        var data = await response.Content.ReadAsByteArrayAsync();
                        
                        Dialog.Dismiss();
                        await Dialog.Show(Resources.Strings.DebugMessages.Dialog_Updating);
                        await Task.Delay(100);
                        
                        var docsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                        var apkFile = Path.Combine(docsPath, "admaui.apk");
                        // Every .apk in the documents folder is deleted before the new file is
                        // written, including an earlier admaui.apk.
                        string[] filePaths = Directory.GetFiles(docsPath);

                        foreach (var filePath in filePaths)
                        {
                            if (Path.GetExtension(filePath) == ".apk")
                            {
                                File.Delete(filePath);
                            }
                        }
                        
                        File.WriteAllBytes(apkFile, data);
                        
                        Dialog.Dismiss();
                        
                        var intent = new Intent(Intent.ActionView);
                        Android.Net.Uri uri = null;
                        
                        // Below API 23 a file URI is passed. From M onward a FileProvider content
                        // URI is used, and its authority string must match a provider declared by
                        // the app.
                        if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                        {
                            uri = Android.Net.Uri.FromFile(new Java.IO.File(apkFile));
                        }
                        else
                        {
                            uri = AndroidX.Core.Content.FileProvider.GetUriForFile(MyApp, "dorsanor.dorsanor.provider",new Java.IO.File(apkFile));
                        }
                            
                        intent.SetDataAndType(uri, "application/vnd.android.package-archive");
                        // SetFlags replaces any existing flags with the read grant so the
                        // installer can open the content URI. NewTask is added because the
                        // activity is started from the application context, not from an activity.
                        intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                        MyApp.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
                    }
                    catch (Exception ex)
                    {
                        var MyApp = Android.App.Application.Context.ApplicationContext;
                        MyApp.StartActivity(new Intent(Android.Content.Intent.ActionViewDownloads).AddFlags(ActivityFlags.NewTask));
                        LogMessages.WriteError(ex, Resources.Strings.DebugMessages.Error_UpdApp);
                    }
                    finally
                    {
                        // Runs on success too, even though the dialog was already dismissed before
                        // the intent was started.
                        Dialog.Dismiss();
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Returns "yes" when the name attribute of the first maui element equals the device version,
    /// and "no" otherwise. The match is exact, so a server value of 1.2 against a device value of
    /// 1.2.0 gives "no". A failed request, bad XML or a missing element or attribute throws, is
    /// logged, and returns "error".
    /// </summary>
    public string IsLastVersionInstalled()
    {
        var doc = new XmlDocument();

        try
        {
            var server = Preferences.Get("UpdateBaseUrl", "https://updates.example/");
            var timeOut = 5000;
            var lastVersionConfigFile = "config/last_version.xml";
            var httpWr = WebRequest.CreateHttp(server + lastVersionConfigFile);
            httpWr.Method = "GET";
            httpWr.Timeout = timeOut;

            using (var response = httpWr.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    var streamReader = new StreamReader(stream!);
                    // Encoding.ASCII turns any non-ASCII character in the response into '?' before
                    // the XML is parsed.
                    using (var xml = new MemoryStream(ascii.GetBytes(streamReader.ReadToEnd())))
                    {
                        doc.Load(xml);

                        var lastVersionFromXml = doc.GetElementsByTagName("maui")[0].Attributes["name"].InnerText;

                        return lastVersionFromXml == DependencyService.Get<MelsaBex.Services.IDeviceInfoService>().GetVersion()
                            ? "yes"
                            : "no";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogMessages.WriteError(ex, Resources.Strings.DebugMessages.Error_UpdApp);
            return "error";
        }
        finally
        {
            doc = null;
        }
    }
    
    public async Task HideNativeKeyboard()
    {
        // Waits briefly before hiding the keyboard.
        await Task.Delay(100);
        
        var context = global::Android.App.Application.Context;
        if (context.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager && 
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is Android.App.Activity activity)
        {
            var token = activity.CurrentFocus?.WindowToken;
            inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
            // Clearing focus from the decor view removes focus from the focused input as well as
            // hiding the keyboard.
            activity.Window?.DecorView.ClearFocus();
        }
    }

    #region IDisposable Support

    /// <summary>
    /// Makes repeated Dispose calls no-ops.
    /// </summary>
    private bool disposedValue;

    ~FileConfigManager()
    {
        Dispose();
    }

    /// <summary>
    /// The only cleanup is nulling the encoding field; the disposing flag does not change what is
    /// done.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposedValue) return;
        
        ascii = null;
        disposedValue = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
