/*
 * Builds the page's XAML-defined interface, then binds it to a newly created view model.
 */
namespace MelsaBex.View;

using MelsaBex.ViewModel;
using CommunityToolkit.Maui.Converters;


public partial class ManutencaoCollectorPage : ContentPage
{
	public ManutencaoCollectorPage()
	{
		InitializeComponent();
		BindingContext = new ManutencaoCollectorViewModel();
	}
}
