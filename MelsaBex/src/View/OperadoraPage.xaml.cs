/*
 * Page whose button shows the App.msgErr message for ErrMSGS.CONEXAO in a snackbar, then navigates
 * back.
 */
using MelsaBex.Services;
using MelsaBex.Shared;

namespace MelsaBex.View;

public partial class OperadoraPage : ContentPage, IDisposable
{
    public OperadoraPage()
	{
		InitializeComponent();
    }
    /// <summary>
    /// The finalizer only calls Dispose, which just suppresses finalization and frees nothing.
    /// </summary>
    ~OperadoraPage()
        => Dispose();
    private void Button_Clicked(object sender, EventArgs e)
    {
        DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.CONEXAO)), 2, 0);
        SafeNavigation.PopAsync(true);
    }
    public void Dispose() => GC.SuppressFinalize(this);
}
