// Stand-in for Android.Views.Window and its flags: the frame of an activity or dialog.
namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public Window(Android.Content.Context context) { DecorView = new View(context); }
        public View DecorView { get; }
        /// <summary>
        /// These three do nothing here, while on Android they resize the window, clear its flags
        /// and set its background.
        /// </summary>
        public void SetLayout(int width, int height) { }
        public void ClearFlags(WindowManagerFlags flags) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
    }

    [Flags]
    public enum WindowManagerFlags { DimBehind = 2 }

    public enum WindowFeatures { NoTitle = 1 }

    public class ViewGroup : View
    {
        public ViewGroup(Android.Content.Context context) : base(context) { }
        public class LayoutParams
        {
            public const int MatchParent = -1;
        }
    }
}
