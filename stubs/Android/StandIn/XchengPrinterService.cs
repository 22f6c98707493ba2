// Stand-in for the terminal's built-in printer service (package com.xcheng.printerservice), reached by
// binding to it: its binder takes the AIDL calls the app makes; each bitmap printed goes to printer/ as a PNG.
using Android.Content;
using Android.OS;
using SkiaSharp;

namespace AndroidStandIn;

internal static class XchengPrinterService
{
    public const string Package = "com.xcheng.printerservice";
    public const string Action = "com.xcheng.printerservice.IPrinterService";
    public static readonly ComponentName Component = new(Package, "com.xcheng.printerservice.PrinterService");
    public static readonly IBinder Binder = new ServiceBinder();

    sealed class ServiceBinder : Binder
    {
        const string Descriptor = "com.xcheng.printerservice.IPrinterService";
        const string CallbackDescriptor = "com.xcheng.printerservice.IPrinterCallback";
        int printed;

        protected override bool OnTransact(int code, Parcel data, Parcel reply, int flags)
        {
            switch (code)
            {
                case 4: // printerInit(callback)
                    data.EnforceInterface(Descriptor);
                    var cb = data.ReadStrongBinder();
                    Device.Log("xcheng: printerInit");
                    reply.WriteNoException();
                    Complete(cb);
                    return true;
                case 11: // printBitmapWithAttributes(bitmap, attributes, callback)
                    data.EnforceInterface(Descriptor);
                    var bitmap = data.ReadInt() != 0 ? (Android.Graphics.Bitmap)Android.Graphics.Bitmap.Creator.CreateFromParcel(data) : null;
                    var attributes = data.ReadHashMap(null);
                    var callback = data.ReadStrongBinder();
                    reply.WriteNoException();
                    PrintBitmap(bitmap, attributes, callback);
                    return true;
                case 1598968902: // INTERFACE_TRANSACTION
                    reply.WriteString(Descriptor);
                    return true;
                default:
                    Device.Log($"xcheng: call {code} not served");
                    return false;
            }
        }

        void PrintBitmap(Android.Graphics.Bitmap bitmap, System.Collections.IDictionary attributes, IBinder callback)
        {
            if (Device.PaperOut)
            {
                Device.Notice("print: xcheng printer out of paper");
                Fail(callback, 3, "Out of paper");
                return;
            }
            if (bitmap == null) { Fail(callback, 1, "bitmap is null"); return; }
            var attrs = attributes == null ? "" : string.Join(",", attributes.Keys.Cast<object>().Select(k => $"{k}={attributes[k]}"));
            var name = $"xcheng-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref printed)}.png";
            using (var file = File.Create(Path.Combine(Device.Dir("printer"), name)))
                bitmap.SKBitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            var line = $"print: xcheng bitmap {bitmap.Width}x{bitmap.Height} [{attrs}] -> printer/{name}";
            // a blank bitmap is the paper feed the app sends after a ticket: only logged
            if (bitmap.SKBitmap.Pixels.Any(p => p.Alpha > 0 && p.Red + p.Green + p.Blue < 3 * 128)) Device.Notice(line);
            else Device.Log(line);
            bitmap.Dispose();
            Complete(callback);
        }

        static void Complete(IBinder callback)
        {
            if (callback == null) return;
            var p = Parcel.Obtain();
            p.WriteInterfaceToken(CallbackDescriptor);
            // Flag 1 is FLAG_ONEWAY, yet this in-process Transact runs the callback at once on the
            // calling thread; Android would queue a oneway call and return without waiting for it.
            callback.Transact(4, p, null, 1); // onComplete (oneway)
        }

        static void Fail(IBinder callback, int code, string message)
        {
            if (callback == null) return;
            var p = Parcel.Obtain();
            p.WriteInterfaceToken(CallbackDescriptor);
            p.WriteInt(code);
            p.WriteString(message);
            callback.Transact(1, p, null, 1); // onException (oneway)
        }
    }
}
