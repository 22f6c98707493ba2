using MelsaBex.Shared;
using MelsaBex.View.KeyBoards;
using MelsaBex.ViewModel;
using MelsaBex.ViewModel.KeyBoards;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The cash types (MainMenu CAIXA) that config.cashOptions allows: one flag a type, '1' shown, in the order of
/// their codes 1 ENTRADA, 2 SAIDA, 3 COBRANCA, 4 PAGAMENTO, 5 PAGTO_HAVER, 6 COBRANCA_DEVE.
/// </summary>
public class CaixaMenuPage : ContentPage
{
    /// <summary>Each type's name and menu parameter, by code - 1.</summary>
    private static readonly (MSGS Name, string Parametro)[] types =
    {
        (MSGS.ENTRADA, "entrada"), (MSGS.SAIDA, "saida"), (MSGS.COBRANCA, "cobranca"),
        (MSGS.PAGAMENTO, "pagamento"), (MSGS.PAGTO_HAVER, "pagtohaver"), (MSGS.COBRANCA_DEVE, "cobrancadeve"),
    };

    public CaixaMenuPage()
    {
        Title = msg.GetValueOrDefault(EnumOf(MSGS.CAIXA));
        var options = frame.config.cashOptions ?? "";
        var list = types.Where((t, i) => i < options.Length && options[i] == '1')
            .Select(t => (msg.GetValueOrDefault(EnumOf(t.Name)), "lancamentoCaixaIcon.png", t.Parametro)).ToList();
        Content = new Helper().CreateButton(list, true);
        BindingContext = new ViewModelBase();
    }

    protected override void OnAppearing()
    {
        Content.IsEnabled = true;
        base.OnAppearing();
    }

    public static string TypeName(int type) => msg.GetValueOrDefault(EnumOf(types[type - 1].Name));

    /// <summary>
    /// After the type: on a collector terminal the collector's code and password first, else the amount.
    /// </summary>
    public static Page Next(int type)
    {
        ValorCaixaViewModel.currentCashType = type;
        return frame.config.Collector ? new LancamentoCaixaPage() : new ConfigLancPage(type);
    }
}
