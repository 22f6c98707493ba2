using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View.KeyBoards;
using static MelsaBex.Shared.frame;

namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// The collector's login before a cash entry on a collector terminal: his code (the terminal's collector) and his
/// password, which the cash movement carries for the host to check. The arrows move between the two fields.
/// </summary>
public class LancamentoCaixaViewModel : ViewModelBase
{
    private string _codCobrador;
    private string _senhaCobrador;
    private bool senha;
    private Command<string> _numericCommand;
    private Command<string> _changeField;
    private Command _clearAllCommand;
    private Command _clearCommand;
    private Command _saveCommand;

    public string CodCobrador
    {
        get => _codCobrador;
        set
        {
            _codCobrador = value;
            OnPropertyChanged();
        }
    }

    public string SenhaCobrador
    {
        get => _senhaCobrador;
        set
        {
            _senhaCobrador = value;
            OnPropertyChanged();
        }
    }

    public bool ProxBtn => !senha;
    public bool AntBtn => senha;

    /// <summary>The field the keys type into: the code (6 digits) or the password (4, as the movement sends it).</summary>
    private string Field
    {
        get => senha ? SenhaCobrador : CodCobrador;
        set
        {
            if (senha) SenhaCobrador = value;
            else CodCobrador = value;
        }
    }

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(number =>
    {
        if ((Field?.Length ?? 0) < (senha ? 4 : 6))
            Field += number;
    });

    public Command<string> ChangeField => _changeField ??= new Command<string>(to =>
    {
        senha = to == "prox";
        OnPropertyChanged(nameof(ProxBtn));
        OnPropertyChanged(nameof(AntBtn));
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => Field = null);

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(Field))
            Field = Field[..^1];
    });

    /// <summary>
    /// The code must be the terminal's collector and a password typed; then the seller's code (when the terminal
    /// reads it) or the amount.
    /// </summary>
    public Command SaveCommand => _saveCommand ??= new Command(async () =>
    {
        if (string.IsNullOrEmpty(CodCobrador) || string.IsNullOrEmpty(SenhaCobrador) ||
            CodCobrador.TrimStart('0') != config.CollectorCode?.TrimStart('0'))
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(Consts.INCORRECTCOBRADORPASSWORD, 3);
            return;
        }
        config.CollectorPass = SenhaCobrador;
        await PushAsync(config.CashReadSellerCode
            ? new ConfigCollectorPage("lancCollector")
            : new ConfigLancPage(ValorCaixaViewModel.currentCashType));
    });
}
