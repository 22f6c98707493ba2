using System.Diagnostics;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Telephony;
using Android.OS;
using Android.Provider;
using Application = Android.App.Application;
using Environment = System.Environment;
using File = System.IO.File;
using PackageInfo = Android.Content.PM.PackageInfo;
using String = System.String;
using Uri = Android.Net.Uri;

namespace MelsaBex.Droid.Services;

/// <summary>
/// Serviço responsável por obter informações do dispositivo.
/// </summary>
internal class DeviceInfoService : IDeviceInfoService
{
    /// <summary>
    /// Método que retorna o número de série do dispositivo.
    /// </summary>
    /// <returns>Número de série do dispositivo.</returns>
    public string GetSerialN()
    {
        try
        {
            LogMessages.WriteInfo(DebugMessages.Process_Begin, nameof(GetSerialN));

            string serial;

            // The serial source depends on the API level. Up to 25, Build.Serial is read directly.
            // From 26 to 28, Build.GetSerial throws SecurityException without READ_PHONE_STATE,
            // and that lands in the catch. From 29, ordinary apps cannot read the serial, so
            // ANDROID_ID is used instead.
            if ((int)Build.VERSION.SdkInt <= 25)
            {
                serial = Build.Serial.ToUpper();
            }
            else if ((int)Build.VERSION.SdkInt >= 26 && (int)Build.VERSION.SdkInt < 29)
            {
                serial = Build.GetSerial().ToUpper();
            }
            else
            {
                serial = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId)
                    .ToUpper();
            }
            
            // The result is always exactly 10 characters. Longer values keep their last 10, and
            // shorter ones are left-padded with zeros, e.g. "AB12" becomes "000000AB12".
            return serial.Length >= 10
                ? serial[^10..]
                : serial.PadLeft(10, '0');
        }
        catch (Exception e)
        {
            // Any failure gives an empty string, never null.
            LogMessages.ReportError(e, DebugMessages.Error_GetSerial, nameof(GetSerialN));
            return string.Empty;
        }
    }

    /// <summary>
    /// Método que retorna a data da última compilação do aplicativo.
    /// </summary>
    /// <returns>Data da última compilação do aplicativo.</returns>
    public DateTime GetLinkerTime()
    {
        try
        {
            // The package name is fixed here, so if no package has that name, the fallback below
            // is used. FirstInstallTime is in milliseconds since the Unix epoch, e.g. 86400000 is
            // one day after it.
            var installedDate = Application.Context.PackageManager
                .GetPackageInfo("dorsanor.dorsanor", 0).FirstInstallTime;

            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // This returns a Utc DateTime, while the fallback returns the file time in local time.
            return epoch.AddMilliseconds(installedDate);
        }
        catch
        {
            try
            {
                // The fallback is the creation time of the executing assembly's file.
                // DateTime.MinValue is returned when this also fails.
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                var fileInfo = new System.IO.FileInfo(versionInfo.FileName);
                return fileInfo.CreationTime;
            }
            catch (Exception e)
            {
                LogMessages.ReportError(e, DebugMessages.Error_GetSerial, nameof(GetLinkerTime));
                return DateTime.MinValue;
            }
        }
    }


    /// <summary>
    /// Método para obter o número do ICCID.
    /// </summary>
    /// <returns>ICCID.</returns>
    public string GetIccid()
    {
        try
        {
            LogMessages.WriteInfo(DebugMessages.Process_Begin, nameof(GetIccid));
            var phone = (Android.Telephony.TelephonyManager)Application.Context.ApplicationContext.GetSystemService(Context.TelephonyService);
            // A null SIM serial becomes "" so callers never receive null.
            return phone.SimSerialNumber ?? "";
        }
        catch (Exception e)
        {
            LogMessages.WriteError(e, DebugMessages.Error_GetSerial, nameof(GetIccid));
            return "";
        }
    }

    /// <summary>
    /// Método para obter a versão do app.
    /// </summary>
    /// <returns>Versão do aplicativo.</returns>
    public string GetVersion()
    {
        try
        {
            PackageInfo? pInfo =
                Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(
                    Android.App.Application.Context.ApplicationContext.PackageName, 0);
            return pInfo.VersionName;
        }
        catch (Exception e)
        {
            LogMessages.ReportError(e, DebugMessages.Error_GetSerial, nameof(GetVersion));
            return string.Empty;
        }
    }
    
    
    /// <summary>
    /// Retorna o nome da página atual navegando pela hierarquia de Maui.
    /// </summary>
    public string GetCurrentPageName()
    {
        // This unwraps NavigationPage and modal layers, and returns the fixed text when no page is
        // resolved.
        var current = GetCurrentPage(Microsoft.Maui.Controls.Application.Current.MainPage);
        return current?.GetType().Name ?? "Página Não Encontrada";
    }

    /// <summary>
    /// Retorna a lista de páginas na pilha de navegação.
    /// </summary>
    public string GetNavigationStackInfo()
    {
        // Output lists modal pages first, each as "[M] Name". After the header comes one "[N]
        // Name" per navigation entry, or a single "[R] Name" for a root that is not a
        // NavigationPage.
        var stackInfo = new System.Text.StringBuilder();
        var mainPage = Microsoft.Maui.Controls.Application.Current.MainPage;

        // Verifica Modais (páginas sobre outras páginas)
        if (mainPage.Navigation != null && mainPage.Navigation.ModalStack.Count > 0)
        {
            stackInfo.AppendLine("--- MODAL STACK ---");
            foreach (var modalPage in mainPage.Navigation.ModalStack)
            {
                stackInfo.AppendLine($"[M] {modalPage.GetType().Name}");
            }
        }

        stackInfo.AppendLine("--- NAVIGATION STACK ---");
        
        // Se o MainPage for um NavigationPage, podemos inspecionar a pilha de navegação
        if (mainPage is Microsoft.Maui.Controls.NavigationPage navPage)
        {
            foreach (var page in navPage.Navigation.NavigationStack)
            {
                stackInfo.AppendLine($"[N] {page.GetType().Name}");
            }
        }
        else
        {
            // Caso contrário, apenas a página raiz
             stackInfo.AppendLine($"[R] {mainPage?.GetType().Name}");
        }

        return stackInfo.ToString();
    }

    /// <summary>
    /// Método auxiliar recursivo para resolver a página visível.
    /// </summary>
    private Microsoft.Maui.Controls.Page GetCurrentPage(Microsoft.Maui.Controls.Page page)
    {
        // A NavigationPage resolves to its CurrentPage, and modals are then checked from that
        // page.
        if (page is Microsoft.Maui.Controls.NavigationPage navPage)
        {
            return GetCurrentPage(navPage.CurrentPage);
        }
        // The comparison with page stops the recursion when the topmost modal is the page itself.
        // Without it the method would call itself with the same argument forever.
        if (page?.Navigation?.ModalStack.Count > 0 && page.Navigation.ModalStack.Last() != page)
        {
            return GetCurrentPage(page.Navigation.ModalStack.Last());
        }
        return page;
    }
    
    /// <summary>
    /// Verifica se o Bluetooth está ativo. 
    /// Captura permissões negadas.
    /// </summary>
    public string GetBluetoothStatus()
    {
        try
        {
            var context = Android.App.Application.Context;
            bool hasPermission = false;

            // 1. Verificação de Permissão (Android 12+)
            if ((int)Build.VERSION.SdkInt >= 31) // S (31)
            {
                // Verifica BLUETOOTH_CONNECT
                hasPermission = context.CheckSelfPermission("android.permission.BLUETOOTH_CONNECT") == Permission.Granted;
            }
            else
            {
                // Android antigo verifica permissão comum
                hasPermission = context.CheckSelfPermission("android.permission.BLUETOOTH") == Permission.Granted;
            }

            // Permission is checked before touching the adapter because reading IsEnabled on API
            // 31+ requires BLUETOOTH_CONNECT. A SecurityException thrown anyway is caught below.
            if (!hasPermission)
            {
                return "N/A (Permissão negada)";
            }

            // 2. Verificação Nativa
            var adapter = BluetoothAdapter.DefaultAdapter;

            // Se o aparelho não tem bluetooth (tablet antigo/TV box)
            if (adapter == null)
            {
                return "N/A (Adaptador Bluetooth não disponível)";
            }

            return adapter.IsEnabled ? "ON (Ativo)" : "OFF (Desativado)";
        }
        catch (Java.Lang.SecurityException)
        {
            // Captura o erro "Need android.permission.BLUETOOTH_CONNECT" se passar batido
            return "Permission Missing";
        }
        catch (Exception ex)
        {
            return "Erro ao obter status de permissão " + ex.Message;
        }
    }
    
    public string GetBluetoothPermissionStatus()
    {
        try
        {
            PermissionStatus permissionStatus;

            // Android 12 is API 31, where Bluetooth got its own runtime permission, and older
            // versions report the location permission instead. GetResult blocks the calling thread
            // until the check finishes.
            if (DeviceInfo.Version.Major >= 12)
            {
                permissionStatus = Permissions.CheckStatusAsync<Permissions.Bluetooth>().GetAwaiter().GetResult();
            }
            else
            {
                permissionStatus = Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().GetAwaiter().GetResult();
            }

            return permissionStatus.ToString();
        }
        catch (Exception e)
        {
            return "Erro ao obter status de permissão " + e.Message;
        }
    }
    
    /// <summary>
    /// Verifica a versão de um pacote instalado
    /// </summary>
    public string GetPrinterVersion(string packageName)
        {
            // A null or empty name returns "N/A" without querying the package manager.
            if (string.IsNullOrEmpty(packageName)) return "N/A";

            try
            {
                var context = Android.App.Application.Context;
                var info = context.PackageManager.GetPackageInfo(packageName, 0);
                
                // Compatibilidade com Android Pie (API 28+)
                long versionCode;
                // LongVersionCode exists from API 28 and also carries the high version bits. Older
                // versions only have the int VersionCode, whose obsolescence warning is
                // suppressed. A typical result is "2.1.0 (Build: 37)".
                if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                {
                    versionCode = info.LongVersionCode;
                }
                else
                {
                    #pragma warning disable CA1422
                    versionCode = info.VersionCode;
                    #pragma warning restore CA1422
                }

                return $"{info.VersionName} (Build: {versionCode})";
            }
            catch (PackageManager.NameNotFoundException)
            {
                // This keeps "not installed" apart from other lookup failures.
                return "Não instalado";
            }
            catch (Exception)
            {
                return "Erro ao obter versão";
            }
        }
}
