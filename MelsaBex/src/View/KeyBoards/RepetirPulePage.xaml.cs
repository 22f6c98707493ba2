using System;
using MelsaBex.Services;
using MelsaBex.ViewModel.KeyBoards;
using Microsoft.Maui.Controls;

namespace MelsaBex.View.KeyBoards;

public partial class RepetirPulePage : ContentPage, IDisposable
{
    public RepetirPulePage()
    {
        InitializeComponent();
        // The QR code stack is visible and enabled only while the shared config flag ShowAltQrCode
        // is set.
        qrCodeStack.IsEnabled = qrCodeStack.IsVisible = MelsaBex.Shared.frame.config.ShowAltQrCode;
        BindingContext = new RepetirPuleViewModel();
    }

    ~RepetirPulePage()
    {
        Dispose();
        // Finalizers run off the UI thread, so clearing the binding context is queued on the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // Resolves the global registered service instance, not a new one per click.
        DependencyService.Get<IQrcodePageService>(DependencyFetchTarget.GlobalInstance).ShowQrcodePage(false);
    }
}
