/*
 * Shows a page bound to a ValorCaixaViewModel built from the given cash type and the fixed key
 * "lancCollector".
 */
using MelsaBex.ViewModel.KeyBoards;
using Microsoft.Maui.Controls.Xaml;

namespace MelsaBex.View.KeyBoards;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConfigLancPage : ContentPage, IDisposable
{
    public ConfigLancPage(int cashType)
    {
        InitializeComponent();
        BindingContext = new ValorCaixaViewModel(cashType, "lancCollector");
    }

    ~ConfigLancPage()
    {
        Dispose();
        // Finalizers run off the UI thread, so the binding reset is posted to the main thread.
        MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
    }

    public void Dispose() { GC.SuppressFinalize(this); }
}
