/*
 * Loads the MAUI page's XAML layout, then binds it to a new view model.
 */
using MelsaBex.ViewModel;
using MelsaBex.Resources.Strings;
using Microsoft.Maui.Controls;


namespace MelsaBex.View;



public partial class SelecionarImpressoraPage : ContentPage
{

    public SelecionarImpressoraPage()
    {
        InitializeComponent();
        // Each page instance creates its own view model, so pages do not share this binding state.
        BindingContext = new SelecionarImpressoraPageViewModel();
    }
}
