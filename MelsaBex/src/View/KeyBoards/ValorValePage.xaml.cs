/*
 * A MAUI page that binds to a ValorValeViewModel built from the given TempStored; the
 * parameterless constructor sets no binding context.
 */
using MelsaBex.Config;
using MelsaBex.ViewModel.KeyBoards;
using Microsoft.Maui.Controls.Xaml;

namespace MelsaBex.View.KeyBoards;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ValorValePage : ContentPage, IDisposable
{
    public ValorValePage()
    {
        InitializeComponent();
    }

    public ValorValePage(TempStored dadoJogo)
    {
        InitializeComponent();
        BindingContext = new ValorValeViewModel(dadoJogo);
    }

    ~ValorValePage()
    {
        Dispose();
    }

    public void Dispose()
    {
        // Disposing only stops the finalizer from running later; nothing else is released here.
        GC.SuppressFinalize(this);
    }
}
