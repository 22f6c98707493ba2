using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using MelsaBex.Services;
using MelsaBex.View;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

namespace MelsaBex.Droid.Services;

/// <summary>
/// Hosts a MAUI page inside a native Android Dialog so the QR screen floats over the current
/// activity as a full-screen popup.
/// </summary>
public class QrcodePageService : IQrcodePageService
{
    private Android.Views.View _nativeView;
    private Dialog _dialog;
    private Microsoft.Maui.Controls.Compatibility.Platform.Android.IVisualElementRenderer _renderer;

    public void InitQrcodePage(ContentPage QrcodePage)
    {
        if (QrcodePage == null) return;

        // All work is posted to the main thread because Android views and dialogs may only be
        // created there; the method returns before the dialog exists.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            
            if (activity == null) return;

            // The page gets the main page as parent and an explicit layout with its size, since it
            // is never pushed through MAUI navigation and would otherwise have no size.
            QrcodePage.Parent = Microsoft.Maui.Controls.Application.Current.MainPage;
            QrcodePage.Layout(new Microsoft.Maui.Graphics.Rect(0, 0, Microsoft.Maui.Controls.Application.Current.MainPage.Width, Microsoft.Maui.Controls.Application.Current.MainPage.Height));

            // Each call builds a new renderer and dialog; a dialog still showing from an earlier call is
            // dismissed first.
            _dialog?.Dismiss();
            _renderer = Microsoft.Maui.Controls.Compatibility.Platform.Android.Platform.CreateRendererWithContext(QrcodePage, activity);
            _nativeView = _renderer.View;

            _dialog = new Dialog(activity);
            // The no-title feature is requested before SetContentView, as Android requires
            // features to be requested before content is set.
            _dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            _dialog.SetCancelable(true); // Permite fechar com botão voltar se quiser
            _dialog.SetCanceledOnTouchOutside(true);
            _dialog.SetContentView(_nativeView);
            
            var window = _dialog.Window;
            window?.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Clearing the dim flag and using a transparent background lets the activity show
            // through wherever the page draws nothing.
            window?.ClearFlags(WindowManagerFlags.DimBehind);
            window?.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
        });
    }

    public void ShowQrcodePage(bool isReport)
    {
        // InitQrcodePage posts its own work to the queue, so the dialog is created only after this
        // block ends; Show runs first and acts on the previous dialog or on null.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Cria a página C# (sua View MAUI)
            var qrPage = new QrcodePage(isReport);
            
            // Inicializa o container nativo
            InitQrcodePage(qrPage);
            
            // Mostra o diálogo nativo
            _dialog?.Show();
        });
    }

    public void HideQrcodePage()
    {
        // Dismiss runs only when the dialog is showing, then the references are dropped so the
        // next ShowQrcodePage builds a new dialog.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (_dialog != null)
            {
                if (_dialog.IsShowing)
                    _dialog.Dismiss();
                
                _dialog.Dispose();
                _dialog = null;
            }

            if (_nativeView != null)
            {
                _nativeView = null;
            }

            if (_renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }
        });
    }
}
