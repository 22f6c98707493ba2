// Stand-in for Android.Content.Intent: a request to another app or component (here it is recorded).
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionViewDownloads = "android.intent.action.VIEW_DOWNLOADS";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";

        readonly Bundle extras = new();
        readonly List<string> categories = new();

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; private set; }
        public string Package { get; private set; }
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras => extras.Count == 0 ? null : extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Android.Net.Uri value) { extras.Put(name, value); return this; }

        /// <summary>"ACTION data type flags", then package, categories and extras when present.</summary>
        public override string ToString()
        {
            // Android's Intent prints as "Intent { act=... }" instead.
            var s = $"{Action} {Data?.ToString() ?? "-"} {Type ?? "-"} {Flags}";
            if (Package != null) s += " package=" + Package;
            if (categories.Count > 0) s += " categories=" + string.Join(",", categories);
            if (extras.Count > 0) s += " extras={" + extras + "}";
            return s;
        }
    }
}
