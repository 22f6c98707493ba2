using MelsaBex.Resources.Strings;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The main menu, shown after the login; its entries follow the config flags that name them.
/// </summary>
public class MainMenu : ContentPage
{
    public MainMenu(bool fromLogin)
    {
        Title = StringMessages.Title_Menu;
        NavigationPage.SetHasBackButton(this, false);
        var list = new List<(string texto, string icone, string parametro)>();
        if (frame.config.MenuGame)
            list.Add((msg.GetValueOrDefault(EnumOf(MSGS.JOGOS)), "jogosIcon.png", "jogos"));
        if (frame.config.PouleShortcut != "no")
            list.Add((msg.GetValueOrDefault(EnumOf(MSGS.EMISSAO_PULE)), "emissaoIcon.png", "emissaodepule"));
        list.Add((msg.GetValueOrDefault(EnumOf(MSGS.RELATORIOS)), "relatorioIcon.png", "relatorios"));
        if (frame.config.MenuCash)
            list.Add((msg.GetValueOrDefault(EnumOf(MSGS.CAIXA)), "lancamentoCaixaIcon.png", "caixa"));
        list.Add((msg.GetValueOrDefault(EnumOf(MSGS.CARTOES)), "cartoesIcon.png", "cartoes"));
        list.Add((msg.GetValueOrDefault(EnumOf(MSGS.MANUTENCAO)), "configIcon.png", "manutencao"));
        list.Add((msg.GetValueOrDefault(EnumOf(MSGS.SAIR)), "sairIcon.png", "sair"));
        Content = new Helper().CreateButton(list, true);
        BindingContext = new ViewModelBase();
    }

    /// <summary>
    /// Back from a transaction: the operation the host asked for (force digit of field 3) runs here.
    /// </summary>
    protected override async void OnAppearing()
    {
        Content.IsEnabled = true;
        base.OnAppearing();
        // Not disposed here: an offered table refresh runs on this frame after the alert is answered.
        await new frame().TrnCheckAutomaticInit();
    }
}
