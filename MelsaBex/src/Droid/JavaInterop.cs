/*
 * Prints through a static Java Print method called over JNI. GetPrinterClass maps the printer
 * model to a Java class name. Print packs the Bluetooth device, the socket, the copy count, the
 * context and the file name into JNI values and calls that class's static Print with a matching
 * signature. It returns true when the call returns, and false after any Java or .NET exception,
 * including an unknown model; the failure is reported together with the model.
 */
using static MelsaBex.Model.ConfigModel;
using MelsaBex.Model;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Bluetooth;
using Android.Runtime;
using MelsaBex.Droid;
using MelsaBex.Shared;
using Java.Lang;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using SkiaSharp.Views.Maui;
using Exception = System.Exception;

namespace MelsaBex.Droid
{
    public static class JavaInterop
    {
        // Método estático para chamar a função em Java
        public static bool Print(BluetoothDevice device, BluetoothSocket socket, int quantity, Context context, PrinterModelDevice modelDevice, string fileName)
        {
            try
            {
                string className = GetPrinterClass(modelDevice);

                // The order here must match the descriptor below: BluetoothDevice,
                // BluetoothSocket, int, Context, String, with a void return. The file name is
                // wrapped as a Java String so JNI receives a string object.
                var methodParams = new JValue[]{
                    new JValue(device),
                    new JValue(socket),
                    new JValue(quantity),
                    new JValue(context),
                    new JValue(new Java.Lang.String(fileName))
                };

                var methodDescriptor =
                    "(Landroid/bluetooth/BluetoothDevice;Landroid/bluetooth/BluetoothSocket;ILandroid/content/Context;Ljava/lang/String;)V";

                // Class names use JNI slash form, so the Java package segments are separated by
                // '/' rather than '.'.
                // FindClass gives a global reference, which is deleted once the call is done.
                IntPtr classRef = JNIEnv.FindClass($"dorsanor/dorsanor/{className}");
                try
                {
                    // A missing method or a signature mismatch throws here; the exception is
                    // caught below and reported as a print failure.
                    IntPtr methodId = JNIEnv.GetStaticMethodID(classRef, "Print", methodDescriptor);

                    // Chama o método Java
                    JNIEnv.CallStaticVoidMethod(classRef, methodId, methodParams);
                }
                finally
                {
                    JNIEnv.DeleteGlobalRef(classRef);
                }
                // The call is synchronous, so true only means the Java method returned without
                // throwing.
                return true;
            }
            catch (Java.Lang.Exception jex)
            {
                LogMessages.ReportPrinterError(jex, modelDevice);
            }
            catch (System.Exception ex)
            {
                LogMessages.ReportPrinterError(ex, modelDevice);
            }
            return false;
        }

        /// <summary>
        /// ARNY and O1 share one class. An unlisted model throws, and Print catches that exception
        /// and returns false.
        /// </summary>
        private static string GetPrinterClass(PrinterModelDevice modelDevice)
        {
            return modelDevice switch
            {
                PrinterModelDevice.ARNY or PrinterModelDevice.O1 => "ArnyMainActivity",
                PrinterModelDevice.X1_S30 => $"S30MainActivity",
                PrinterModelDevice.PAX => $"PaxMainActivity",
                PrinterModelDevice.NEWLAND_N910 => $"NewlandMainActivity",
                _ => throw new ArgumentOutOfRangeException($"GetPrinterClass não implementado, o valor é: {modelDevice}"),
            };
        }


    }
}
