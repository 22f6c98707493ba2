using Microsoft.Maui;
using MelsaBex.Droid.Services;
using MelsaBex.Services;
using Application = Android.App.Application;

namespace MelsaBex.Platforms.Android.Services;

/// <summary>
/// Serviço responsável por exibir uma loading indicator de forma dinâmica no Android.
/// </summary>
internal class DynamicAlertService : IDynamicAlertService
{
    /// <summary>
    /// Variável que armazena a activity atual do aplicativo.
    /// </summary>
    private static MauiAppCompatActivity currentActivity;


    /// <summary>
    /// Each instance has its own fragment, while the activity is static and shared by all
    /// instances.
    /// </summary>
    DynamicAlertDialogFragment fragment;

    /// <summary>
    /// Propriedade que configura a activity atual do aplicativo.
    /// </summary>
    public static MauiAppCompatActivity CurrentActivity
    {
        set => currentActivity = value;
    }

    /// <summary>
    /// Método que exibe a loading indicator de forma dinâmica.
    /// </summary>
    /// <param name="message">A mensagem a ser exibida na loading indicator.</param>
    public async Task Show(string message, bool isMultipleLines = false)
    {
        // This does nothing until an activity has been assigned through CurrentActivity.
        if (currentActivity != null)
        {
            var fm = currentActivity.FragmentManager;
            var ft = fm.BeginTransaction();
            // Removing any fragment with this tag first keeps at most one dialog open. The tag
            // must match the one passed to Show.
            var prev = fm.FindFragmentByTag("DynamicAlert_Fragment");
            if (prev != null)
                ft.Remove(prev);
            ft.DisallowAddToBackStack();
            ft.Commit();

            fragment = DynamicAlertDialogFragment.Instance(currentActivity, message, isMultipleLines);
            fragment.Show(fm, "DynamicAlert_Fragment");
            await Task.Delay(1);
        }
    }

    /// <summary>
    /// Metodo para atualizar o text do Loading Indicator
    /// </summary>
    /// <param name="message">Mensagem a ser exibida</param>
    public async Task Update(string message)
    {
        // This is a no-op when no dialog has been shown.
        fragment?.SetMessage(message);
        await Task.Delay(1);
    }

    /// <summary>
    /// Método que esconde a loading indicator.
    /// </summary>
    public void Dismiss()
    {
        fragment?.Dismiss();
        fragment?.Dispose();
        // Clearing the field makes further Dismiss calls no-ops.
        fragment = null;
    }
}
