// Stand-in for Android.Provider: Settings.Secure (ANDROID_ID) and the MediaStore column names.
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            /// <summary>
            /// GetString below answers only this name and gives null for any other setting, where
            /// Android returns the stored value.
            /// </summary>
            public const string AndroidId = "android_id";

            /// <summary>ANDROID_ID: 16 characters ending in the device serial.</summary>
            public static string GetString(ContentResolver resolver, string name) =>
                name == AndroidId ? Android.OS.Build.Serial.PadLeft(16, '0') : null;
        }
    }

    public static class MediaStore
    {
        public interface IMediaColumns
        {
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string DateAdded = "date_added";
        }

        public static class MediaColumns
        {
            public const string Id = "_id";
            public const string IsPending = "is_pending";
        }

        public static class Downloads
        {
            public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/downloads");
        }
    }
}
