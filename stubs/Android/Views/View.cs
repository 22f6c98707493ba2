// Stand-in for Android.Views.View: a native view; here it carries the MAUI element it renders.
namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { Context = context; }
        public Android.Content.Context Context { get; }

        /// <summary>The MAUI element (Page or View) this native view shows, if any.</summary>
        public object Element { get; set; }

        /// <summary>The colour last set with SetBackgroundColor (null when none).</summary>
        public Android.Graphics.Color? BackgroundColor { get; private set; }

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
        public void ClearFocus() { }

        /// <summary>The window token: none, the view is not attached to a native window.</summary>
        public Android.OS.IBinder WindowToken => null;
    }
}
