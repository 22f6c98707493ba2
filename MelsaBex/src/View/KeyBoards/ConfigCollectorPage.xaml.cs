/*
 * Builds a page whose label shows a message-table lookup and whose bindings use a view model made
 * from pageToGo.
 */
using MelsaBex.ViewModel.KeyBoards;
namespace MelsaBex.View.KeyBoards;

public partial class ConfigCollectorPage : ContentPage, IDisposable
{
    public ConfigCollectorPage(string pageToGo)
    {
        InitializeComponent();
        sellerLbl.Text = App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.COD_VEND));
        BindingContext = new ConfigCollectorViewModel(pageToGo);

    }
    ~ConfigCollectorPage()
    {
        Dispose();
        // Finalizers run off the UI thread, so clearing the binding context is queued on the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
    }

    public void Dispose() => GC.SuppressFinalize(this);
}
