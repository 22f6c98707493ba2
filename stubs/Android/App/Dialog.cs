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

        public Dialog(Context context) { Context = context; Window = new Window(context); }
        public Context Context { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;

        public bool RequestWindowFeature(int featureId) => true;
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) { if (cancel) Cancelable = true; }

        public void SetContentView(View view)
        {
            Window.DecorView.Element = view?.Element;
            Shown.Content = view?.Element;
        }

        public virtual void Show() { IsShowing = true; Device.Open(Shown); }
        public void Dismiss() { IsShowing = false; Device.Close(Shown); }
        public void Hide() => Dismiss();
    }
}
