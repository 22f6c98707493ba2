/*
 * Builds the cards menu as four buttons, each a localized label, an icon and a parameter string,
 * and hands them to Helper.CreateButton for layout; the binding context is a plain ViewModelBase.
 */
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The cards menu: activate a player's card, recharge it, redeem from it, change its password.
/// </summary>
public class CartoesMenuPage : ContentPage
{
    public CartoesMenuPage()
    {
        Title = msg.GetValueOrDefault(EnumOf(MSGS.CARTOES));
        var list = new List<(string texto, string icone, string parametro)>
        {
            (msg.GetValueOrDefault(EnumOf(MSGS.ATIVAR_CARTAO)), "ativarCartaoIcon.png", "ativarcartao"),
            (msg.GetValueOrDefault(EnumOf(MSGS.RECARG_CARTAO)), "recarregarCartaoIcon.png", "recarregarcartao"),
            (msg.GetValueOrDefault(EnumOf(MSGS.RESGATE)), "resgateCartaoIcon.png", "resgatecartao"),
            (msg.GetValueOrDefault(EnumOf(MSGS.TROCAR_SENHA)), "trocarSenhaCartaoIcon.png", "trocarsenhacartao"),
        };
        Content = new Helper().CreateButton(list, true);
        BindingContext = new ViewModelBase();
    }

    protected override void OnAppearing()
    {
        // Re-enabled each time the page appears, so content that was disabled while this page was
        // covered takes taps again on return.
        Content.IsEnabled = true;
        base.OnAppearing();
    }
}
