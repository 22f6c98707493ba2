/*
 * Sets up a page bound to a new InitialCodeViewModel, with the navigation bar's back button
 * hidden.
 */
using MelsaBex.ViewModel.KeyBoards;

namespace MelsaBex.View.KeyBoards;

public partial class InitialCodePage : ContentPage, IDisposable
{
    public InitialCodePage()
    {
        InitializeComponent();
        NavigationPage.SetHasBackButton(this, false);
        BindingContext = new InitialCodeViewModel();
    }

    ~InitialCodePage()
    {
        Dispose();
        MainThread.BeginInvokeOnMainThread(() => BindingContext = null);
    }

    public void Dispose() { GC.SuppressFinalize(this); }

    /// <summary>
    /// Returning false leaves the default back handling in place rather than consuming the press.
    /// </summary>
    protected override bool OnBackButtonPressed() { return false; }
}
