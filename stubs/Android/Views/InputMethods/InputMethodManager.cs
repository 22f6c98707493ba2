// Stand-in for Android.Views.InputMethods: the soft keyboard service (there is no native keyboard here).
namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
