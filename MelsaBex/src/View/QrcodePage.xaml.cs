/*
 * Scans one QR code with the rear camera and passes its text to one of two view models, chosen by
 * the flag given to the constructor. On the first usable detection the page stops detecting, then
 * on the main thread hides itself through a dependency service and awaits processing, logging any
 * exception.
 */
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using MelsaBex.ViewModel.KeyBoards;
using Microsoft.Maui.ApplicationModel;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace MelsaBex.View;

public partial class QrcodePage : ContentPage
{
    private readonly bool isReport;
    private bool _isProcessing;

    public QrcodePage(bool isReport)
    {
        InitializeComponent();
        
        // Configurar el lector de códigos de barras con las opciones necesarias
        reader.CameraLocation = CameraLocation.Rear;
        reader.Options = new BarcodeReaderOptions
        {
            AutoRotate = false,
            TryHarder = true,
            Multiple = false,
            Formats = BarcodeFormat.QrCode
        };
        
        this.isReport = isReport;
    }

    private void reader_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        // The flag drops any event that fires before detection switches off, so only the first
        // code is handled.
        if (_isProcessing || e.Results == null || e.Results.Length == 0) return;
        
        _isProcessing = true;
        
        reader.IsDetecting = false;
        
        // Only the first result's text is captured for the lambda below.
        var qrCodeResult = e.Results[0].Value;
        
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                DependencyService.Get<IQrcodePageService>().HideQrcodePage();
                // True sends the code to RelatoriosButtonsViewModel, false to
                // RepetirPuleViewModel, each a fresh instance.
                if (isReport)
                {
                    await new RelatoriosButtonsViewModel().ScanQRCodeExec(qrCodeResult);
                }
                else
                {
                    await new RepetirPuleViewModel().ScanQRCodeExec(qrCodeResult);
                }
            }
            catch (Exception exception)
            {
                LogMessages.ReportError(exception, DebugMessages.Error_ScanQrCode);
            }
        });
    }
}
