// Stand-in for Android.Runtime.JNIEnv/JValue: calls into the vendor Java print classes that the
// device has installed (dorsanor/dorsanor/{Arny,S30,Pax,Newland}MainActivity.Print).
using Device = AndroidStandIn.Device;

namespace Android.Runtime
{
    public readonly struct JValue
    {
        public JValue(IJavaObject value) { Value = value; }
        public JValue(int value) { Value = value; }
        public object Value { get; }
    }

    public static class JNIEnv
    {
        const string PrintSignature =
            "(Landroid/bluetooth/BluetoothDevice;Landroid/bluetooth/BluetoothSocket;ILandroid/content/Context;Ljava/lang/String;)V";

        // The vendor classes on the device, by JNI name; the handle is the index + 1.
        static readonly string[] classes =
        {
            "dorsanor/dorsanor/ArnyMainActivity", "dorsanor/dorsanor/S30MainActivity",
            "dorsanor/dorsanor/PaxMainActivity", "dorsanor/dorsanor/NewlandMainActivity",
        };

        public static IntPtr FindClass(string name)
        {
            var i = Array.IndexOf(classes, name);
            if (i < 0) throw new Java.Lang.Exception("java.lang.ClassNotFoundException: " + name);
            return i + 1;
        }

        /// <summary>The stand-in keeps no references: nothing to release.</summary>
        public static void DeleteGlobalRef(IntPtr jobject) { }

        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string signature)
        {
            if (name != "Print" || signature != PrintSignature)
                throw new Java.Lang.Exception($"java.lang.NoSuchMethodError: {name}{signature}");
            return jclass;
        }

        /// <summary>Runs a vendor Print(device, socket, qty, context, fileName): the printer prints the
        /// ticket PNG qty times (each copy is written to the device's printer folder).</summary>
        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] args)
        {
            var vendor = classes[(int)jclass - 1].Split('/')[^1];
            var device = (Android.Bluetooth.BluetoothDevice)args[0].Value;
            var socket = (Android.Bluetooth.BluetoothSocket)args[1].Value;
            var qty = (int)args[2].Value;
            var file = args[4].Value?.ToString();
            if (socket == null || !socket.IsConnected) throw new Java.IO.IOException("bt socket closed");
            if (Device.PaperOut) throw new Java.IO.IOException("printer out of paper");
            if (!File.Exists(file)) throw new Java.IO.IOException(file + ": open failed: ENOENT");
            var stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
            for (var copy = 1; copy <= qty; copy++)
            {
                var target = Path.Combine(Device.Dir("printer"), $"{vendor}-{stamp}-{copy}.png");
                File.Copy(file, target, true);
                Device.Notice($"print: {vendor} on {device?.Name} ({device?.Address}) copy {copy}/{qty} -> printer/{Path.GetFileName(target)}");
            }
        }
    }
}
