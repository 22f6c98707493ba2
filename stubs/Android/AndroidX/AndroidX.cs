// Stand-in for the AndroidX pieces the app uses: AppCompatDelegate (night mode) and FileProvider.
namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>A content:// uri that lets another app read the file (root-path form).</summary>
        public static global::Android.Net.Uri GetUriForFile(global::Android.Content.Context context, string authority, Java.IO.File file) =>
            global::Android.Net.Uri.Parse($"content://{authority}/root{file.AbsolutePath}");
    }
}
