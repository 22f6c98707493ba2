/*
 * Device queries answered by the platform: serial number, ICCID, app version, build time, current
 * page, navigation stack, Bluetooth state and printer version.
 */
namespace MelsaBex.Services;

public interface IDeviceInfoService
{
    string GetSerialN();
    DateTime GetLinkerTime();
    string GetIccid();
    string GetVersion();
    string GetCurrentPageName();
    string GetNavigationStackInfo();
    string GetBluetoothStatus();
    string GetBluetoothPermissionStatus();
    string GetPrinterVersion(string packageName);
}
