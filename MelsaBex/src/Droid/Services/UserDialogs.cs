/*
 * Implements the app's dialog service on Android: coloured snackbars, a cache wipe, a one-button
 * MAUI alert and a native two-button alert dialog. Every SnackbarShow overload funnels into the
 * numeric one, mapping success to 1 (green), errors to 3 (red) and everything else to 2 (grey).
 * The fields only hold the latest snackbar's objects and are overwritten on each call. None of
 * these methods switch to the main thread themselves.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using MelsaBex.Services;
using MelsaBex.Shared;
using Google.Android.Material.Snackbar;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace MelsaBex.Droid.Services
{
    class UserDialogs : IUserDialogs
    {
        private Snackbar snackbar;
        private Activity activity;
        private Android.Views.View view;
        private Android.Views.View snackbarView;

        public void SnackbarShow(string message, int backgroundColor = 2, int length = Snackbar.LengthLong)
        {
            // Anchors the snackbar to the current activity's root content view; it throws if there
            // is no current activity.
            activity = Platform.CurrentActivity;
            view = activity.FindViewById(Android.Resource.Id.Content);

            snackbar = Snackbar.Make(view, Html.FromHtml($"<span style=color:#F8F8FF><b>{message}</b></span>")!, length);

            snackbarView = snackbar.View;

            // The message shows bold in near-white; a code other than 1, 2 or 3 keeps the
            // Snackbar's default background.
            if (backgroundColor == 1)
            {
                snackbarView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#008100"));
            }

            if (backgroundColor == 2)
            {
                snackbarView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#494949"));
            }

            if (backgroundColor == 3)
            {
                snackbarView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#C00000"));
            }

            snackbar.Show();
        }

        public void SnackbarShow(string message, MelsaBex.Audio.AnuncioType type) =>
            SnackbarShow(message, type == MelsaBex.Audio.AnuncioType.Sucesso ? 1 : 3);

        public void SnackbarShow(string message, AppearanceEnum appearance) =>
            SnackbarShow(message, appearance == AppearanceEnum.Error ? 3 : 2);

        /// <summary>
        /// Position and duration are ignored, so this shows the default grey, long-duration
        /// snackbar.
        /// </summary>
        public void SnackbarShow(string message, MelsaBex.Shared.Models.ToastPosition position, MelsaBex.Shared.Models.ToastDuration duration) =>
            SnackbarShow(message);

        public async Task ClearCacheAsync()
        {
            try
            {
                // Deletes the whole app data directory, the directory itself included, on a worker
                // thread. Failures are only logged, so the caller cannot tell a partial wipe from
                // a full one.
                await Task.Run(() =>
                {
                    DeleteDir(FileSystem.AppDataDirectory);
                });
            }
            catch (Exception ex)
            {
                LogMessages.ReportError(ex, MelsaBex.Resources.Strings.DebugMessages.Error_ClearCache);
            }
        }

        /// <summary>
        /// Works depth-first: each subdirectory is removed before its parent's recursive Delete,
        /// which then removes the parent and its files.
        /// </summary>
        private static void DeleteDir(string dir)
        {
            foreach (var d in Directory.GetDirectories(dir))
            {
                DeleteDir(d);
            }
            Directory.Delete(dir, true);
        }
        
        public async void MessageSuccess(string title, string message, System.Action voidFunction = null)
        {
            // With a null accept button only OK appears, and as the cancel button it returns
            // false, so voidFunction runs after OK is tapped. Being async void, this method never
            // returns its exceptions to the caller.
            var result = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(title, message, null, "OK");

            if (result == false)
            {
                voidFunction?.Invoke();
            }
        }

        public void AlertBoxWithFunction(string title, string question, Action positiveFunc, Action negativeFunc = null, string first = "Sim", string last = "Não")
        {
            var alert = new AlertDialog.Builder(Platform.CurrentActivity, MelsaBex.Resource.Style.AlertDialogCustomTheme);
            
            alert.SetTitle(title);
            alert.SetMessage(question);
          
            // Both button labels are wrapped in a black font tag.
            alert.SetPositiveButton(Html.FromHtml($"<font color='#000000'>{first}</font>"), (c, ev) => { positiveFunc(); });
            
            if (negativeFunc != null)
            {
                alert.SetNegativeButton(Html.FromHtml($"<font color='#000000'>{last}</font>"), (c, ev) => { negativeFunc(); });
            }
            else
            {
                // The negative button always appears; without negativeFunc it only closes the
                // dialog.
                alert.SetNegativeButton(Html.FromHtml($"<font color='#000000'>{last}</font>"), (c,ev) => {});
            }

            alert.Create();
            alert.Show();
        }
    }
}
