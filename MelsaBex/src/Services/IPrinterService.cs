/*
 * Declares the printing, Bluetooth, permission and WhatsApp-sharing operations that the app
 * reaches through DependencyService. MainActivity.OnCreate calls CheckPermissions, and
 * Helper.ResolvePrinterSelection calls ListPrintersAsync.
 */
using Android.Bluetooth;
using MelsaBex.Model;
using Microsoft.Maui.ApplicationModel;
using SkiaSharp;

namespace MelsaBex.Services;

public interface IPrinterService
{
    /// <summary>
    /// Called first in MainActivity.OnCreate's try block, so if it throws, the rest of that set-up
    /// is skipped.
    /// </summary>
    void CheckPermissions();
    void ClearAllCachedTickets();
    bool DeleteTicket();
    Task<bool> ConnectPrinter(BluetoothDevice device, ConfigModel.PrinterModelDevice modelDevice);
    /// <summary>
    /// Helper.ResolvePrinterSelection passes this list to ImpressoraPage for every printer model
    /// other than Positivo, so the user can pick one of the paired devices.
    /// </summary>
    Task<List<BluetoothDevice>> ListPrintersAsync();
    Task<bool> CheckBluetoothPermissions();
    Task<bool> GetSavedBondedDeviceAndConnectAsync(string bondedDeviceAddress);
    bool IsEscPosReady();
    Task<bool> ProcessPrint(SKBitmap bmp, int SKCanvasHeight, int yIndex, int requestCode, int qtd = 1, bool isLargeBmp = false);
    Task ProcessWhatsapp(string typeToSend, float yIndex, SKBitmap bmp, int SKCanvasHeight, string num, SKPaint textPaint = null);
    void SaveWhatsappFile(string fileName, byte[] data, string typeToSend);
    void SendWhatsappFile(string fileName, string type, string num = "");
    void ShareWpp(string num, string type);
    byte[] ConvertBitmapToPdfByteArray(SKBitmap bitmap, float yIndex, SKPaint textPaint);
    Task<PermissionStatus> CheckPermissionWrite();
    Task<PermissionStatus> CheckPermissionRead();
    Task<PermissionStatus> CheckPermissionPhone();
}
