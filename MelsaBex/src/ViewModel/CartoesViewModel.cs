using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;
using MelsaBex.View.KeyBoards.Card;
using static MelsaBex.App;
using static MelsaBex.Shared.frame;

namespace MelsaBex.ViewModel;

/// <summary>
/// A player's card, one page per mode: "cardNumber", "cardPass", "cardNewPass" (keypad entries) and "cardAmount"
/// (CartaoValorRecargaPage). The action is the cards menu entry; its transaction runs after the last page.
/// </summary>
public class CartoesViewModel : ViewModelBase
{
    // What the pages before the last one took; frame.FrameStepCommSend sends them.
    public static string cardNumber;
    public static string cardPass;
    public static string newCardPass;
    public static int amount;

    private static readonly Dictionary<string, (TrnTypeEnum Type, MSGS Done)> actions = new()
    {
        ["ativarcartao"] = (TrnTypeEnum.TRN_TYPE_ACTIVATE_CARD, MSGS.CARTAO_ATIVADO),
        ["recarregarcartao"] = (TrnTypeEnum.TRN_TYPE_RECHARGE_CARD, MSGS.CARTAO_RECARREGADO),
        ["resgatecartao"] = (TrnTypeEnum.TRN_TYPE_DISCHARGE_CARD, MSGS.DESCARGA_OK),
        ["trocarsenhacartao"] = (TrnTypeEnum.TRN_TYPE_CHANGE_PASS_CARD, MSGS.SENHA_ALTERADA),
    };

    private readonly string mode;
    private readonly string action;
    private string _codigo;
    private Command _confirmCommand;
    private Command<string> _numericCommand;
    private Command _clearAllCommand;
    private Command _clearCommand;
    private Command _saveCommandCardAmount;
    private Command<string> _numericCommandCardAmount;
    private Command _clearAllCommandCardAmount;
    private Command _clearCommandCardAmount;

    public CartoesViewModel(string mode, string action)
    {
        this.mode = mode;
        this.action = action;
    }

    public int MaxLength => mode == "cardNumber" ? 16 : 4;

    public string EntryPlaceholder => msg.GetValueOrDefault(EnumOf(mode switch
    {
        "cardNumber" => MSGS.NUM_CARTAO,
        "cardPass" => MSGS.SENHA_CARTAO,
        _ => MSGS.TROCAR_SENHA,
    }));

    /// <summary>The digits typed on a keypad page: the card number or a password.</summary>
    public string Codigo
    {
        get => _codigo;
        set
        {
            _codigo = value;
            OnPropertyChanged();
        }
    }

    /// <summary>The amount in money text, or empty before the first digit.</summary>
    public string Valor => amount == 0 ? "" : (amount / 100m).ToString("C2");

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(number =>
    {
        if ((Codigo?.Length ?? 0) < MaxLength)
            Codigo += number;
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => Codigo = null);

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(Codigo))
            Codigo = Codigo[..^1];
    });

    public Command ConfirmCommand => _confirmCommand ??= new Command(async () => await Run(Confirm), () => IsNotBusy);

    public Command<string> NumericCommandCardAmount => _numericCommandCardAmount ??= new Command<string>(number =>
    {
        amount = int.Parse(Helper.VerifyMaxLength(amount + number, 8).Item1);
        OnPropertyChanged(nameof(Valor));
    });

    public Command ClearAllCommandCardAmount => _clearAllCommandCardAmount ??= new Command(() =>
    {
        amount = 0;
        OnPropertyChanged(nameof(Valor));
    });

    public Command ClearCommandCardAmount => _clearCommandCardAmount ??= new Command(() =>
    {
        amount /= 10;
        OnPropertyChanged(nameof(Valor));
    });

    public Command SaveCommandCardAmount => _saveCommandCardAmount ??= new Command(async () => await Run(async () =>
    {
        if (amount == 0)
            DependencyService.Get<IUserDialogs>().SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.DIGITE_VALOR_VALIDO)), 3);
        else
            await Process();
    }), () => IsNotBusy);

    private async Task Run(Func<Task> job)
    {
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            ConfirmCommand.ChangeCanExecute();
            SaveCommandCardAmount.ChangeCanExecute();
            await job();
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, action);
            DependencyService.Get<IUserDialogs>().SnackbarShow(ex.Message, 3);
        }
        finally
        {
            IsBusy = false;
            ConfirmCommand.ChangeCanExecute();
            SaveCommandCardAmount.ChangeCanExecute();
        }
    }

    /// <summary>
    /// Keeps what the keypad page took and goes on: number → password → the amount (recharge, redemption) or
    /// the new password (change), else the transaction. A password has 4 digits.
    /// </summary>
    private async Task Confirm()
    {
        if (string.IsNullOrEmpty(Codigo))
            return;
        if (mode != "cardNumber" && Codigo.Length != 4)
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.SENHA_4_DIGIT)), 3);
            return;
        }
        if (mode == "cardNumber")
        {
            cardNumber = Codigo;
            await PushAsync(new CartaoPage("cardPass", action));
        }
        else if (mode == "cardNewPass")
        {
            newCardPass = Codigo;
            await Process();
        }
        else
        {
            cardPass = Codigo;
            amount = 0;
            if (action == "recarregarcartao" || action == "resgatecartao")
                await PushAsync(new CartaoValorRecargaPage(action));
            else if (action == "trocarsenhacartao")
                await PushAsync(new CartaoPage("cardNewPass", action));
            else
                await Process();
        }
        Codigo = null;
    }

    /// <summary>
    /// The action's transaction; when the host takes it, its message (with the balance the host returns in
    /// field 4) and back to the cards menu. A refusal shows its own text and stays.
    /// </summary>
    private async Task Process()
    {
        var (type, done) = actions[action];
        var ok = await frame.TrnWithProgress(type, Consts.CONNECTIONSERVER);
        if (!ok)
            return;
        var text = msg.GetValueOrDefault(EnumOf(done));
        var balance = MessageRec.getFieldValue(4);
        if (balance.Length > 0)
            text += $" - {msg.GetValueOrDefault(EnumOf(MSGS.SALDO_ATUAL))}: {long.Parse(balance) / 100m:C2}";
        DependencyService.Get<IUserDialogs>().SnackbarShow(text, 1);
        amount = 0;
        var nav = Application.Current.MainPage.Navigation;
        foreach (var page in nav.NavigationStack.SkipWhile(p => p is not CartoesMenuPage).Skip(1).SkipLast(1).ToList())
            nav.RemovePage(page);
        await nav.PopAsync();
    }
}
