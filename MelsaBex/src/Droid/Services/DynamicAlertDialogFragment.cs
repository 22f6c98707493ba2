using MelsaBex.View;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Maui;
using Application = Android.App.Application;

namespace MelsaBex.Droid.Services;

/// <summary>
/// Classe que implementa uma loading indicator de forma dinâmica.
/// </summary>
internal class DynamicAlertDialogFragment : DialogFragment
{
    /// <summary>
    /// Variável que armazena o dialog da loading indicator.
    /// </summary>
    private static Dialog? dialog;

    /// <summary>
    /// Variável que armazena a view nativa da loading indicator.
    /// </summary>
    private Android.Views.View _nativeView;
    
    /// <summary>
    /// Método que cria uma instância da loading indicator.
    /// </summary>
    /// <param name="context">Contexto da aplicação.</param>
    /// <param name="message">Mensagem a ser exibida na loading indicator.</param>
    public static DynamicAlertDialogFragment Instance(Context context, string message, bool isMultipleLines = false)
    {
        var fragment = new DynamicAlertDialogFragment();
        var arguments = new Bundle();
        arguments.PutString("message", message);
        arguments.PutBoolean("isMultipleLines", isMultipleLines);

        fragment.Arguments = arguments;

        return fragment;
    }

    /// <summary>
    /// Método que cria o dialog da loading indicator.
    /// </summary>
    /// <param name="savedInstanceState">Estado salvo da instância.</param>
    /// <returns>Dialog da loading indicator.</returns>
    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        Task.Delay(1);

        var message = Arguments?.GetString("message");
        var isMultipleLines = Arguments?.GetBoolean("isMultipleLines");
        var nativeView = new LoadingIndicatorPage(message ?? "", isMultipleLines ?? false);

        if (nativeView != null)
        {
            nativeView.Parent = Microsoft.Maui.Controls.Application.Current.MainPage;
            nativeView.Layout(new Microsoft.Maui.Graphics.Rect(0, 0,
                Microsoft.Maui.Controls.Application.Current.MainPage.Width,
                Microsoft.Maui.Controls.Application.Current.MainPage.Height));
            var renderer = Microsoft.Maui.Controls.Compatibility.Platform.Android.Platform.CreateRendererWithContext(nativeView, Application.Context);
            _nativeView = renderer.View;


            dialog = new Dialog(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.SetContentView(_nativeView);
            
            var window = dialog.Window;
            
            window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            window.ClearFlags(WindowManagerFlags.DimBehind);
            window.SetBackgroundDrawable
                (new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
        }

        return dialog;
    }

    /// <summary>
    /// Metodo para atualizar o text do Loading Indicator
    /// </summary>
    /// <param name="message">Mensage a ser exibida</param>
    public void SetMessage(string message)
    {
        var isMultipleLines = Arguments?.GetBoolean("isMultipleLines");
        var nativeView = new LoadingIndicatorPage(message ?? "", isMultipleLines ?? false);
        Activity?.RunOnUiThread(() =>
        {
            var renderer = Microsoft.Maui.Controls.Compatibility.Platform.Android.Platform.CreateRendererWithContext(nativeView, Application.Context);
            _nativeView = renderer.View;
            dialog?.SetContentView(_nativeView);
        });
    }
}
