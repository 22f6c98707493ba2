// Stand-in for MAUI's Android-only Microsoft.Maui.ApplicationModel.Platform members. This file is compiled
// into the app (not into the stand-in), where it shadows the member-less Essentials class of that name.
namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        /// <summary>The activity in front (kept by the stand-in device).</summary>
        public static global::Android.App.Activity CurrentActivity => global::AndroidStandIn.Device.CurrentActivity;

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) =>
            global::AndroidStandIn.Device.CurrentActivity = activity;

        /// <summary>Every permission is granted at install on this device: nothing waits for a result.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
    }
}
