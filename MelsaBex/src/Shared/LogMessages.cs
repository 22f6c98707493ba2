using System.Runtime.CompilerServices;
using System.Text;
using static MelsaBex.Model.ConfigModel;
using MelsaBex.Services;
using Microsoft.Maui.Networking;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui;
using Plugin.Firebase.Crashlytics;
using Android.Util;
using MelsaBex.Droid.Services;

namespace MelsaBex.Shared
{
    public static class LogMessages
    {

        /// <summary>
        /// Runs the given reader and returns its value, or a "N/A" text when it is empty or fails.
        /// </summary>
        private static string GetSafeInfo(Func<string?> action, string fieldName)
        {
            // Every field reader runs inside this guard, so one failing device query turns into an
            // "N/A" text and the remaining fields are still collected.
            try
            {
                // A whitespace-only result counts as empty too, so a blank model name comes out as
                // "N/A (Empty DeviceModel)".
                var result = action();
                // If the value is null or empty, return "N/A (Field)" instead of null/empty
                return string.IsNullOrWhiteSpace(result) ? $"N/A (Empty {fieldName})" : result;
            }
            catch (Exception ex)
            {
                // If the device crashes while reading this field, return the error without freezing the app
                return $"N/A (Error retrieving {fieldName}: {ex.Message})";
            }
        }

        /// <summary>
        /// Builds an info log line with the caller's name, file and line.
        /// </summary>
        public static Task WriteInfo(string contextMessage,
                            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            // Backslashes are turned into slashes first, so a caller path written on Windows still
            // gives only the file name when this runs on Android.
            var safeFileName = GetSafeInfo(() => Path.GetFileNameWithoutExtension(file.Replace("\\", "/")), "FileName");

            // The line is built but not written anywhere in this method.
            var logString = $"[INFO] {caller} ({safeFileName}:{line}): {contextMessage}";
            return Task.CompletedTask;
        }

        #region ERROR LOG ====> MAUI CONSOLE

        /// <summary>
        /// Builds a detailed error log with device and app context.
        /// </summary>
        public static Task WriteError(this Exception ex, string message,
                            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            // 1. Collect device and app context
            string? appVer = AppInfo.Current?.VersionString ?? "N/A";
            // These reads are not wrapped in GetSafeInfo, so an exception thrown by a platform API
            // here would escape WriteError.
            string? deviceModel = DeviceInfo.Current?.Model ?? "N/A";
            string? osVer = $"{DeviceInfo.Current?.Platform} {DeviceInfo.Current?.VersionString}";
            string? netStatus = Connectivity.Current?.NetworkAccess.ToString() ?? "N/A";
            string? safeFileName = GetSafeInfo(() => Path.GetFileNameWithoutExtension(file.Replace("\\", "/")), "FileName");

            // Passing false reads the managed heap size without forcing a collection, so logging
            // does not pause the app; native and Java memory are not counted.
            long totalMemoryBytes = GC.GetTotalMemory(false);
            // Integer division rounds down to whole megabytes, so 5,500,000 bytes comes out as "5
            // MB".
            string memory = $"{totalMemoryBytes / 1024 / 1024} MB";
            // 2. Build the log message (StringBuilder is faster for long strings)
            var sb = new StringBuilder();
            sb.AppendLine($"APP VERSION: v{appVer}");
            sb.AppendLine($"DEVICE (OS): {deviceModel} ({osVer})");
            sb.AppendLine($"NETWORK: {netStatus}");
            sb.AppendLine($"MEMORY USED: {memory}");
            sb.AppendLine($"PATH: [<<<{caller}>>> in {Path.GetFileName(safeFileName)}:{line}]");
            sb.AppendLine($"ERROR MESSAGE: {message}");
            sb.AppendLine($"EXCEPTION: {ex.Message}");
            sb.AppendLine($"STACKTRACE: {ex.ToString()}");

            // The text is built but not written anywhere in this method.
            var logMessage = sb.ToString();
            return Task.CompletedTask;
        }

        // Create a simple error log.
        // Use: WriteError("Cannot Find Model by Id");
        public static Task WriteError(string message, [CallerMemberName] string caller = "",
                             [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            // Wrap the message in an exception
            Exception ex = new Exception(message);
            // The message is passed both as the context and as the exception text, so it shows up
            // in both lines of the log.
            WriteError(ex, message, caller, file, line);
            return Task.CompletedTask;
        }

        #endregion


        #region ERROR LOG ====> CRASHLYTICS

        /// <summary>
        /// Collects device and app context, attaches it to the exception and sends it to Crashlytics.
        /// </summary>
        public static Task ReportError(this Exception ex, string contextMessage,
                                 [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {

            // A new service is created on each call instead of taking one from dependency
            // injection.
            IDeviceInfoService deviceService = new DeviceInfoService();
            // 1. Collect device and app context
            var lastPing = GetSafeInfo(() =>
            {
                var service = DependencyService.Get<IPingService>();
                // A missing ping service gives a readable text instead of a null reference inside
                // the reader.
                if (service == null) return "Service Not Found";
                long ping = service.LastPing;
                // -1 and -999 are read as a timeout and an error of the ping service; any other
                // value is shown as milliseconds, so 42 becomes "42ms".
                if (ping == -1) return "TimeOut";
                if (ping == -999) return "Error";
                return $"{ping}ms";
            }, "LastPing");

            var appVer = GetSafeInfo(() => AppInfo.Current?.VersionString, "AppVersion");
            var deviceModel = GetSafeInfo(() => DeviceInfo.Current?.Model, "DeviceModel");
            var osVer = GetSafeInfo(() => $"{DeviceInfo.Current?.Platform} {DeviceInfo.Current?.VersionString}", "OSVersion");
            var netStatus = GetSafeInfo(() => Connectivity.Current?.NetworkAccess.ToString(), "Network");
            var safeFileName = GetSafeInfo(() => Path.GetFileNameWithoutExtension(file.Replace("\\", "/")), "FileName");
            // device battery info
            var battery = GetSafeInfo(() =>
            {
                // ChargeLevel runs from 0.0 to 1.0 and the cast drops the fraction, so 0.876 is
                // shown as 87%.
                int batteryLevel = (int)(Battery.Default.ChargeLevel * 100);
                return $"{batteryLevel}% ({Battery.Default.State})";
            }, "Battery");

            // memory use so far
            var memory = GetSafeInfo(() =>
            {
                long totalMemoryBytes = GC.GetTotalMemory(false);
                return $"{totalMemoryBytes / 1024 / 1024} MB";
            }, "Memory");

            var sessionTime = GetSafeInfo(() =>
            {
                // Whole hours, days included: a session of 1 day 2 hours is shown as "26h ...".
                TimeSpan timeRunning = DateTime.UtcNow - App.AppStart;
                return $"{(int)timeRunning.TotalHours}h {timeRunning.Minutes}m {timeRunning.Seconds}s";
            }, "SessionTime");

            var currentPage = GetSafeInfo(() => deviceService?.GetCurrentPageName(), "CurrentPage");

            // navigation stack info
            var navigationStack = GetSafeInfo(() => deviceService?.GetNavigationStackInfo(), "NavigationStack");
            // bluetooth status and permission status
            var bluetoothStatus = GetSafeInfo(() => deviceService?.GetBluetoothStatus(), "BluetoothStatus");
            // Bluetooth state and permission are collected separately, so a report can tell a
            // radio that is turned off from a permission that was denied.
            var bluetoothPermission = GetSafeInfo(() => deviceService?.GetBluetoothPermissionStatus(), "BluetoothPermission");
            // 2. Build the log message (StringBuilder is faster for long strings)
            var sb = new StringBuilder();
            sb.AppendLine($"APP VERSION: v{appVer}");
            sb.AppendLine($"DEVICE (OS): {deviceModel} ({osVer})");
            sb.AppendLine($"BLUETOOTH: {bluetoothStatus} | PERMISSION: {bluetoothPermission}");
            sb.AppendLine($"BATTERY: {battery}");
            sb.AppendLine($"NETWORK: {netStatus}");
            sb.AppendLine($"PING (LAST): {lastPing}");
            sb.AppendLine($"SESSION TIME: {sessionTime}");
            sb.AppendLine($"MEMORY USED: {memory}");
            sb.AppendLine($"VISIBLE PAGE: {currentPage}");
            sb.AppendLine($"PATH: [<<<{caller}>>> in {safeFileName}:{line}]");
            sb.AppendLine($"ERROR MESSAGE: {contextMessage}");
            sb.AppendLine($"EXCEPTION: {ex.Message}");
            sb.AppendLine("--------------------------------");
            // The navigation stack goes last, after the separator, because it can span many lines.
            sb.AppendLine($"{navigationStack}");

            var logMessage = sb.ToString();

            // ex.Data keeps the context on the exception itself, so it stays with this report and
            // is not shared with other reports the way SetCustomKey values are.
            ex.Data["ContextMessage"] = contextMessage;
            ex.Data["CallerLocation"] = $"{safeFileName}:{line} ({caller})";
            ex.Data["AppVersion"] = appVer;
            ex.Data["LastPing"] = lastPing;
            ex.Data["DeviceModel"] = deviceModel;
            ex.Data["OSVersion"] = osVer;
            ex.Data["Network"] = netStatus;
            ex.Data["Battery"] = battery;
            ex.Data["BT_Status"] = bluetoothStatus;
            ex.Data["BT_Permission"] = bluetoothPermission;
            ex.Data["Memory"] = memory;
            ex.Data["SessionTime"] = sessionTime;
            ex.Data["CurrentPage"] = currentPage;

            // 3. Send to Crashlytics
            // Log(string) is used to write breadcrumbs or comments
            CrossFirebaseCrashlytics.Current.Log(logMessage);

            // RecordError is used to submit the exception log to Firebase
            CrossFirebaseCrashlytics.Current.RecordException(ex);
            return Task.CompletedTask;
        }

        // Create a simple error log.
        // Use: ReportError("Cannot Find Model by Id");
        public static Task ReportError(string message, [CallerMemberName] string caller = "",
                             [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            // Wrap the message in an exception
            Exception ex = new Exception(message);
            // The message becomes both the exception text and the context, the same as in
            // WriteError.
            ReportError(ex, message, caller, file, line);
            return Task.CompletedTask;
        }
        #endregion

        #region PRINTER REPORT ERROR

        /// <summary>
        /// Specialized method to log hardware printer failures natively to Android Studio 
        /// and safely to Firebase Crashlytics.
        /// </summary>
        public static void ReportPrinterError(this Exception ex,
            PrinterModelDevice printerModel,[CallerMemberName] string caller = "",
            [CallerFilePath] string file = "",[CallerLineNumber] int line = 0)
        {
            IDeviceInfoService deviceService = new DeviceInfoService();

            // 1. Gather essential Android hardware and app context
            var appVer = GetSafeInfo(() => AppInfo.Current?.VersionString, "AppVersion");
            var deviceModel = GetSafeInfo(() => DeviceInfo.Current?.Model, "DeviceModel");
            var osVer = GetSafeInfo(() => $"{DeviceInfo.Current?.Platform} {DeviceInfo.Current?.VersionString}", "OSVersion");
            // The battery value is computed the same way as in ReportError: the charge level is
            // truncated to a whole percent.
            var battery = GetSafeInfo(() => $"{(int)(Battery.Default.ChargeLevel * 100)}% ({Battery.Default.State})", "Battery");
            var bluetoothStatus = GetSafeInfo(() => deviceService?.GetBluetoothStatus(), "BluetoothStatus");
            var bluetoothPermission = GetSafeInfo(() => deviceService?.GetBluetoothPermissionStatus(), "BluetoothPermission");
            var safeFileName = GetSafeInfo(() => Path.GetFileNameWithoutExtension(file.Replace("\\", "/")), "FileName");
            // InitialCode is read inside GetSafeInfo, so a missing or failing configuration only
            // gives an "N/A" text in the report and never stops the printer error from being sent.
            var clientCode = GetSafeInfo(() => frame.config.InitialCode, "InitialCode");

            // 2. NATIVE ANDROID LOG (Studio Logcat)
            // The calling file's name is used as the TAG.
            string androidLogTag = safeFileName ?? "DorsanorPrinterLog";
            string androidLogMessage = $"[{caller} -> Printer: {printerModel} | Error: {ex.Message}]";

            // Use the exception as a Java Throwable, converting it when needed, for the native Android Log.Error method
            Java.Lang.Throwable throwable = ex as Java.Lang.Throwable ?? Java.Lang.Throwable.FromException(ex);
            // Passing the throwable makes Logcat print the full native stack under the caller's
            // file name as tag, so printer failures can be filtered there without going through
            // Crashlytics.
            Android.Util.Log.Error(androidLogTag, throwable, androidLogMessage);

            // 3. BUILD FIREBASE CRASHLYTICS MESSAGE
            var sb = new StringBuilder();
            sb.AppendLine("================ PRINTER ERROR ==================");
            sb.AppendLine($"HARDWARE PRINTER: {printerModel}");
            sb.AppendLine($"FAILED METHOD: {caller}");
            sb.AppendLine($"CLIENT COD: {clientCode}");
            sb.AppendLine($"APP VERSION: v{appVer}");
            sb.AppendLine($"DEVICE: {deviceModel} ({osVer})");
            sb.AppendLine($"BLUETOOTH: {bluetoothStatus} | PERMISSION: {bluetoothPermission}");
            sb.AppendLine($"PATH: [{caller} in {safeFileName}:{line}]");
            sb.AppendLine($"ERROR MESSAGE: {ex.Message}");
            // On Android, ToString also includes the stack frames of an exception that came from
            // Java code.
            sb.AppendLine("=== STACK TRACE (JNI NATIVE) ===");
            sb.AppendLine($"{ex.ToString()}");
            sb.AppendLine("=================================================");

            var logMessage = sb.ToString();

            // 4. ATTACH CUSTOM KEYS DIRECTLY TO THE EXCEPTION OBJECT (Data Dictionary)
            // Using ex.Data is the safest way to attach context directly to the specific exception
            ex.Data["CallerLocation"] = $"{caller} -> {safeFileName}:{line}";
            ex.Data["ClientCode"] = clientCode;
            ex.Data["PrinterModel"] = printerModel.ToString();
            ex.Data["FailedMethod"] = caller;
            ex.Data["AppVersion"] = appVer;
            ex.Data["DeviceModel"] = deviceModel;
            ex.Data["OSVersion"] = osVer;
            ex.Data["BT_Status"] = bluetoothStatus;
            ex.Data["BT_Permission"] = bluetoothPermission;

            // 5. SEND TO FIREBASE CRASHLYTICS

            // Record the detailed breadcrumb
            CrossFirebaseCrashlytics.Current.Log(logMessage);

            // Inject key-value pairs for Firebase Dashboard filtering
            CrossFirebaseCrashlytics.Current.SetCustomKey("ErrorType", "Hardware_Printer");
            // Custom keys are set on the Crashlytics instance rather than on this exception, so
            // ErrorType and TargetPrinter stay on every later report until they are set again.
            CrossFirebaseCrashlytics.Current.SetCustomKey("TargetPrinter", printerModel.ToString());

            // Submit the non-fatal exception
            CrossFirebaseCrashlytics.Current.RecordException(ex);
        }

        #endregion

    }
}
