using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Shared;
using MelsaBex.View.KeyBoards;
using MelsaBex.ViewModel;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The first step of a game, or of a vale: the modality. A special modality (specialmod) brings its own
/// colocação; any other modality asks for it on ColocacaoPage. A tap disables the page until it shows again.
/// </summary>
public class ModalidadePage : ContentPage
{
    public ModalidadePage(TempStored dados, bool vale = false)
    {
        Title = vale ? StringMessages.Lbl_Vales : msg.GetValueOrDefault(EnumOf(MSGS.MODALIDADES));
        var list = new VerticalStackLayout { Padding = 8, Spacing = 4 };
        if (!vale)
            foreach (var special in new SpecialModModel().GetAll())
                list.Add(Choice(special.Desc, () =>
                {
                    var col = special.ColIni != special.ColFin ? $"{special.ColIni}ao{special.ColFin}" : $"{special.ColIni}P";
                    return StartGame(dados, new ModalidadesModel().Get(special.ModId), special, col, EmdType.EMD_NONE);
                }));
        foreach (var mod in new ModalidadesModel().GetAll())
            list.Add(Choice(mod.Desc, () => Navigation.PushAsync(new ColocacaoPage(dados, mod, vale))));
        Content = new ScrollView { Content = list };
        BindingContext = new ViewModelBase();
    }

    /// <summary>
    /// A new game on the ticket with this modality and colocação, then its numbers.
    /// </summary>
    public static Task StartGame(TempStored dados, ModalidadesModel mod, SpecialModModel special, string colocacao, EmdType emd)
    {
        var id = dados.Pule.Jogos.Count + 1;
        dados.Jogo = new JogoTempStored
        {
            JogoId = id,
            JogoN = $"{msg.GetValueOrDefault(EnumOf(MSGS.JOGO))} {id}",
            Modalidade = mod,
            SpecialMod = special,
            Colocacao = colocacao,
            Emd = emd,
        };
        dados.Vale = null;
        return Application.Current.MainPage.Navigation.PushAsync(new NumerosPage(dados));
    }

    private Button Choice(string text, Func<Task> open)
    {
        var button = new Button { Text = text, Style = (Style)Application.Current.Resources["btnMenu"] };
        button.Clicked += async (s, e) =>
        {
            Content.IsEnabled = false;
            try
            {
                await open();
            }
            catch (Exception ex)
            {
                LogMessages.WriteError(ex, DebugMessages.Error_ModSelect);
                Content.IsEnabled = true;
            }
        };
        return button;
    }

    protected override void OnAppearing()
    {
        Content.IsEnabled = true;
        base.OnAppearing();
    }
}
