// Stand-in for Android.App.Dialog: a window over the activity; shown through the device's dialog list.
using Android.Content;
using View = Android.Views.View;
using Window = Android.Views.Window;
using Device = AndroidStandIn.Device;
using ShownDialog = AndroidStandIn.ShownDialog;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        /// <summary>What the screen shows for this dialog.</summary>
        protected internal ShownDialog Shown { get; } = new();

        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
            Shown.Cancel = Dismiss;
        }
        public Context Context { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }

        public bool RequestWindowFeature(int featureId) => true;
        public void SetCancelable(bool flag) => Shown.Cancel = flag ? Dismiss : null;
        /// <summary>As on Android, true also makes the dialog cancelable.</summary>
        public void SetCanceledOnTouchOutside(bool cancel) { if (cancel) Shown.Cancel = Dismiss; }

        /// <summary>The MAUI element behind the view becomes the dialog's content.</summary>
        public void SetContentView(View view) => Shown.Content = view?.Element;

        public void Show() { IsShowing = true; Device.Open(Shown); }
        public void Dismiss() { IsShowing = false; Device.Close(Shown); }
        public void Hide() => Dismiss();
    }
}
