/*
 * Reads the colocação of one game or vale. The keypad fills Colocacao with up to three digits,
 * each change redraws the info label, and the EMD buttons toggle one choice of letters. Confirm
 * turns the digits into a first and last position and checks them against the lotteries' highest
 * MaxPlace. It then either stores a vale on dados and opens its value page, or starts the game
 * through ModalidadePage.StartGame.
 */
using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View.Controls;
using MelsaBex.View.KeyBoards;
using static MelsaBex.App;

namespace MelsaBex.View;

/// <summary>
/// The colocação of a game (or vale) of a modality with no colocação of its own, typed as the first position
/// followed by the last ("15" is 1ao5, "3" is 3P, up to the lotteries' highest MaxPlace), and the EMD letters
/// if the seller picks them. The page is the keypad's binding context.
/// </summary>
public class ColocacaoPage : ContentPage
{
    private readonly TempStored dados;
    private readonly ModalidadesModel mod;
    private readonly bool vale;
    private readonly Label info;
    private string _colocacao;
    private EmdType emd;

    public ColocacaoPage(TempStored dados, ModalidadesModel mod, bool vale)
    {
        this.dados = dados;
        this.mod = mod;
        this.vale = vale;
        Title = msg.GetValueOrDefault(EnumOf(MSGS.COLOCACAO));
        info = new Label { FontAttributes = FontAttributes.Bold, FontSize = 18, Text = mod.Abrev };
        var letters = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap };
        foreach (var (text, type) in new[]
                 {
                     (StringMessages.Btn_emdE, EmdType.EMD_LEFT), (StringMessages.Btn_emdM, EmdType.EMD_MIDDLE),
                     (StringMessages.Btn_emdED, EmdType.EMD_LEFT_RIGHT), (StringMessages.Btn_emdEM, EmdType.EMD_LEFT_MIDDLE),
                     (StringMessages.Btn_emdMD, EmdType.EMD_MIDDLE_RIGHT), (StringMessages.Btn_emd, EmdType.EMD_ALL),
                 })
        {
            var button = new Button { Text = text, Margin = 2 };
            button.Clicked += (s, e) =>
            {
                // Tapping the button of the letters already picked clears the choice, and another
                // button replaces it, so at most one choice is kept.
                emd = emd == type ? EmdType.EMD_NONE : type;
                ShowInfo();
            };
            letters.Add(button);
        }
        var keypad = new EntryWithKeyboard
        {
            EntryPlaceholder = msg.GetValueOrDefault(EnumOf(MSGS.PREENCH_COLOCACAO)),
            EntryConfirm = new Command(Confirm),
        };
        // EntryText is TwoWay by default, so this binding keeps the keypad's text and Colocacao in
        // step.
        keypad.SetBinding(EntryWithKeyboard.EntryTextProperty, nameof(Colocacao));
        Content = new ScrollView { Content = new VerticalStackLayout { Padding = 15, Spacing = 8, Children = { info, letters, keypad } } };
        BindingContext = this;
    }

    public string Colocacao
    {
        get => _colocacao;
        set
        {
            _colocacao = value;
            OnPropertyChanged();
            ShowInfo();
        }
    }

    public Command<string> NumericCommand => new(digit =>
    {
        // Three digits at most: one for the first position and up to two for the last.
        if ((Colocacao?.Length ?? 0) < 3)
            Colocacao += digit;
    });

    public Command ClearCommand => new(() =>
    {
        if (!string.IsNullOrEmpty(Colocacao))
            Colocacao = Colocacao[..^1];
    });

    /// <summary>
    /// Clearing leaves null, not an empty string; every reader checks with IsNullOrEmpty or ?.
    /// </summary>
    public Command ClearAllCommand => new(() => Colocacao = null);

    /// <summary>
    /// First and last position of what is typed, (0, 0) when nothing is.
    /// </summary>
    private (int ini, int fin) Range() => string.IsNullOrEmpty(Colocacao) ? (0, 0)
        : (Colocacao[0] - '0', Colocacao.Length > 1 ? int.Parse(Colocacao[1..]) : Colocacao[0] - '0');

    /// <summary>
    /// Range takes the first digit as the first position and the rest as one number for the last.
    /// "15" gives (1, 5), shown as 1ao5; "3" gives (3, 3), shown as 3P; "110" gives (1, 10).
    /// </summary>
    private static string Text((int ini, int fin) col) => col.ini == col.fin ? $"{col.ini}P" : $"{col.ini}ao{col.fin}";

    private void ShowInfo() =>
        info.Text = Helper.Words(vale ? "V -" : null, mod.Abrev, string.IsNullOrEmpty(Colocacao) ? null : Text(Range()), Utils.GetEmd(emd));

    private async void Confirm()
    {
        var dialogs = DependencyService.Get<IUserDialogs>();
        if (string.IsNullOrEmpty(Colocacao))
        {
            dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.SELEC_COLOCACAO)), 3);
            return;
        }
        var (ini, fin) = Range();
        // With no lotteries the maximum is 0, so every colocação is refused.
        var maxPlace = new LoteriasModel().GetAll().Select(l => l.MaxPlace).DefaultIfEmpty(0).Max();
        // A zero first digit, a last position below the first (as in "51") or one beyond the
        // highest MaxPlace is refused, and the entry is cleared.
        if (ini < 1 || fin < ini || fin > maxPlace)
        {
            dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.COLOC_INVALIDA)), 3);
            Colocacao = null;
            return;
        }
        try
        {
            // A vale is stored on dados with the current game's id and goes on to its value; a
            // game starts with a special modality that carries this range.
            if (vale)
            {
                dados.Vale = new ValesTempStored
                {
                    JogoId = dados.Jogo.JogoId, ValeMod = mod, ColIni = ini, ColFin = fin, ValeColocacao = Text((ini, fin)), Emd = emd,
                };
                await Navigation.PushAsync(new ValorValePage(dados));
            }
            else
                await ModalidadePage.StartGame(dados, mod, new SpecialModModel { ModId = mod.Id, ColIni = ini, ColFin = fin }, Text((ini, fin)), emd);
        }
        catch (Exception ex)
        {
            // Failures are only logged, and the page stays with its input.
            LogMessages.WriteError(ex, vale ? DebugMessages.Error_ValeMod : DebugMessages.Error_SetEMD);
        }
    }
}
