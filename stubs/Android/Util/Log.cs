// Stand-in for Android.Util.Log (logcat): lines go to the device log.
using Device = AndroidStandIn.Device;

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, $"{msg}\n{tr}");

        static int Write(string level, string tag, string msg)
        {
            Device.Log($"logcat {level}/{tag}: {msg}");
            // Returns the message length, whereas Android's Log methods return the number of bytes
            // written.
            return msg?.Length ?? 0;
        }
    }
}
