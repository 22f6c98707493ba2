/*
 * Shows the game held in dados.Jogo with its numbers, stake and vales, and offers the next steps.
 * The game is added to dados.Pule.Jogos only when "+ JOGO" or CONCLUIR is tapped, so it can sit on
 * this page before it is on the ticket. Each button runs through Action, which disables the page
 * until it shows again or the step fails.
 */
using MelsaBex.Config;
using MelsaBex.Resources.Strings;
using MelsaBex.Shared;
using MelsaBex.ViewModel;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The game just entered and its vales. "+ VALES" adds a vale (its modality, colocação and value), "+ JOGO" puts
/// the game on the ticket and starts another one (while config.MaxGames allows), CONCLUIR puts it on the ticket
/// and goes on to the date and lotteries.
/// </summary>
public class ValesPage : ContentPage
{
    private readonly TempStored dados;

    public ValesPage(TempStored dados)
    {
        this.dados = dados;
        var jogo = dados.Jogo;
        Title = StringMessages.Lbl_Vales;
        var page = new VerticalStackLayout { Padding = 15, Spacing = 6 };
        page.Add(Bold(Helper.Words(jogo.JogoN + ":", jogo.Modalidade.Abrev, jogo.Colocacao, Utils.GetEmd(jogo.Emd))));
        page.Add(new Label { Text = string.Join(", ", jogo.NumberOnGrid) });
        // Valor is read as cents, so 1250 shows as 12.50 in the device's currency format.
        page.Add(new Label { Text = (jogo.Valor / 100m).ToString("C2") });
        page.Add(Bold(StringMessages.Lbl_Vales));
        if (jogo.Vales.Count == 0)
            page.Add(new Label { Text = StringMessages.Lbl_SemVales });
        foreach (var v in jogo.Vales)
            page.Add(new Label { Text = Helper.Words("V -", v.ValeMod.Abrev, v.ValeColocacao, Utils.GetEmd(v.Emd), (v.Valor / 100m).ToString("C2")) });
        page.Add(Action("+ " + StringMessages.Lbl_Vales, () => Navigation.PushAsync(new ModalidadePage(dados, vale: true))));
        // Counts the other games plus this one, so the current game counts once whether or not it
        // is already on the ticket. With MaxGames 3 and two other games, games is 3 and "+ JOGO"
        // is not offered; MaxGames 0 sets no limit.
        var games = dados.Pule.Jogos.Count(j => j != jogo) + 1;
        if (frame.config.MaxGames == 0 || games < frame.config.MaxGames)
            page.Add(Action("+ " + msg.GetValueOrDefault(EnumOf(MSGS.JOGO)), NextGame));
        page.Add(Action(StringMessages.Btn_Concluir, () =>
        {
            AddGame();
            return Navigation.PushAsync(new LoteriaJogoPage(dados));
        }));
        Content = new ScrollView { Content = page };
        BindingContext = new ViewModelBase();
    }

    private void AddGame()
    {
        // This page can be reached again after a game was added, so the check keeps the game on
        // the ticket only once.
        if (!dados.Pule.Jogos.Contains(dados.Jogo))
            dados.Pule.Jogos.Add(dados.Jogo);
    }

    /// <summary>
    /// Back to the modality page of the sale, for the next game.
    /// </summary>
    private async Task NextGame()
    {
        AddGame();
        var stack = Navigation.NavigationStack.ToList();
        // Removes the pages between the first ModalidadePage and this page, keeping this one, so
        // the pop below lands on the modality page.
        foreach (var page in stack.Skip(stack.FindIndex(p => p is ModalidadePage) + 1).SkipLast(1))
            Navigation.RemovePage(page);
        await Navigation.PopAsync();
    }

    private static Label Bold(string text) => new() { Text = text, FontAttributes = FontAttributes.Bold, FontSize = 18 };

    private Button Action(string text, Func<Task> run)
    {
        var button = new Button { Text = text, Style = (Style)Application.Current.Resources["btnMenu"] };
        button.Clicked += async (s, e) =>
        {
            // Stays disabled after a successful step; OnAppearing enables it again.
            Content.IsEnabled = false;
            try
            {
                await run();
            }
            catch (Exception ex)
            {
                LogMessages.WriteError(ex, DebugMessages.Error_ProcessVales);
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
