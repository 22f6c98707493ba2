// Stand-in for Android.Net: Uri, and the connectivity service (the device is on Wi-Fi).
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);

        sealed class StringUri : Uri
        {
            readonly string text;
            public StringUri(string text) { this.text = text; }
            public override string ToString() => text;
        }
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public sealed class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always a connected Wi-Fi network here; on Android this reports the live network, or null
        /// when there is none.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo { get; } = new();
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnectedOrConnecting => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }
}
