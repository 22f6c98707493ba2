/*
 * Opens the downloaded update for installation when a download finishes. On a download-complete
 * broadcast it looks up the download by its id in the DownloadManager and reads its status. On
 * success it builds a URI for app.apk in the app's external Downloads folder and starts a view
 * intent on it, so the system can offer to install it. On failure it shows a snackbar. Any
 * exception shows an error snackbar, is logged and closes the loading indicator, and the cursor is
 * closed in every case.
 */
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using Android.App;
using Android.Content;
using Application = Android.App.Application;

namespace MelsaBex.Droid.Services;

/// <summary>
/// Receiver que abre a instalação do aplicativo após o término do download da atualização.
/// </summary>
[BroadcastReceiver(Exported = true, Permission = "android.permission.SEND_DOWNLOAD_COMPLETED_INTENTS")]
[IntentFilter(new[] { "android.intent.action.DOWNLOAD_COMPLETE" })]
public class showInstallOption : BroadcastReceiver
{
    /// <summary>
    /// Trata o aviso de download concluído.
    /// </summary>
    /// <param name="context">Contexto recebido.</param>
    /// <param name="intent">Intent do download.</param>
    public override void OnReceive(Context context, Intent intent)
    {
        // Declared outside the try so the finally block can close it. It stays null if an
        // exception comes before the query, hence the null check when closing.
        Android.Database.ICursor cursor = null;
        try
        {
            var action = intent.Action;
            // Other actions, or a broadcast without extras, fall through and do nothing.
            if ("android.intent.action.DOWNLOAD_COMPLETE".Equals(action) && intent.Extras != null)
            {
                var extras = intent.Extras;
                var query = new DownloadManager.Query();
                var downloadId = extras.GetLong(DownloadManager.ExtraDownloadId);
                query.SetFilterById(downloadId);
                cursor = ((DownloadManager)context.GetSystemService(Context.DownloadService)).InvokeQuery(query);
                // MoveToFirst is false when no row matches the id. In that case no install is
                // offered and no message is shown.
                if (cursor.MoveToFirst())
                {
                    var status = cursor.GetInt(cursor.GetColumnIndex(DownloadManager.ColumnStatus));
                    // Only Successful and Failed are handled. Any other status is ignored.
                    if (status == (int)DownloadStatus.Successful)
                    {
                        var downloadPath = Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                        // The file name is fixed and not read from the cursor, so the download
                        // must have been saved under this name in this folder.
                        var apkPath = Path.Combine(downloadPath, "app.apk");
                        // From API 23 another app reads the file through the app's FileProvider, as in
                        // FileConfigManager.UpdateApp.
                        var apkUri = Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M
                            ? Android.Net.Uri.Parse("file://" + apkPath)
                            : AndroidX.Core.Content.FileProvider.GetUriForFile(context, "dorsanor.dorsanor.provider", new Java.IO.File(apkPath));
                        var downloadManager = (DownloadManager)Application.Context.GetSystemService(Context.DownloadService);
                        var installIntent = new Intent(Intent.ActionView);
                        intent.AddCategory(Intent.CategoryOpenable);
                        // SetFlags replaces all flags, so it must come before the AddFlags calls.
                        // NewTask is needed to start an activity from a receiver's context.
                        installIntent.SetFlags(ActivityFlags.ClearTop);
                        installIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        installIntent.AddFlags(ActivityFlags.NewTask);
                        // The MIME type comes from the DownloadManager entry for this same
                        // download id.
                        installIntent.SetDataAndType(apkUri, downloadManager.GetMimeTypeForDownloadedFile(downloadId));
                        context.StartActivity(installIntent);
                    }
                    else if (status == (int)DownloadStatus.Failed)
                    {
                        DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_DownloadError, 3, 0);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Dismissing here closes the loading indicator, so it does not stay on screen after an
            // error.
            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_UpdError, 3, 0);
            LogMessages.WriteError(e, DebugMessages.Error_UpdApp, nameof(OnReceive));
            DependencyService.Get<IDynamicAlertService>().Dismiss();
        }
        finally
        {
            cursor?.Close();
        }
    }
}
