using MelsaBex.Config;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View.KeyBoards;
using CommunityToolkit.Mvvm.Messaging;

namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// The numbers of a game. The keypad types into Numero; NumerosPage turns a complete number into a button
/// (and into NumberOnGrid), joining the numbers of a group with '.'.
/// </summary>
public class NumerosViewModel : ViewModelBase
{
    /// <summary>
    /// The size of the open group, as the page's counter shows it.
    /// </summary>
    public static string NumbersQty;

    private static readonly Random random = new();
    private string _numero;
    private int _qtdeNumero;
    private bool _keyboardEnable = true;
    private Command<string> _numericCommand;
    private Command _clearCommand;
    private Command _clearAllCommand;
    private Command _ramdomCommand;
    private Command _confirmCommand;

    /// <summary>
    /// False while the confirmation runs: the keypad then types nothing.
    /// </summary>
    public bool isKeyboardEnable = true;

    public NumerosViewModel(TempStored jogo)
    {
        DadoJogo = jogo;
        _qtdeNumero = jogo.Jogo.NumberOnGrid.Count;
    }

    public TempStored DadoJogo { get; set; }

    /// <summary>
    /// The numbers of the open group.
    /// </summary>
    public int TotalOnGroup { get; set; }

    public int QtdeNumero
    {
        get => _qtdeNumero;
        set
        {
            _qtdeNumero = value;
            OnPropertyChanged(nameof(QtdLimite));
        }
    }

    public string Numero
    {
        get => _numero;
        set
        {
            _numero = value;
            OnPropertyChanged();
        }
    }

    public bool KeyboardEnable
    {
        get => _keyboardEnable;
        set
        {
            _keyboardEnable = isKeyboardEnable = value;
            OnPropertyChanged();
        }
    }

    public int MaxLength => DadoJogo.Jogo.Modalidade.MaxLength;
    public int MinLength => DadoJogo.Jogo.Modalidade.MinLength;
    public string Jogo => DadoJogo.Jogo.JogoN;
    public string DetalheJogo => Helper.GetDetalheJogo(DadoJogo);
    public bool PanelEnabled => DadoJogo.Pule.Jogos.Count > 0;
    public string QtdLimite => $"{QtdeNumero}/{DadoJogo.Jogo.Modalidade.MaxBet}";
    public string InfoGame => Helper.Words(DadoJogo.Jogo.Modalidade.Abrev, DadoJogo.Jogo.Colocacao, Utils.GetEmd(DadoJogo.Jogo.Emd));

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(digit =>
    {
        if (isKeyboardEnable && (Numero?.Length ?? 0) < MaxLength)
            Numero += digit;
    });

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(Numero))
            Numero = Numero[..^1];
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => Numero = null);

    /// <summary>
    /// A random number (a whole group of MinGroup numbers, different where repeats are not allowed): the page
    /// adds it when it gets AddNumber.
    /// </summary>
    public Command RamdomCommand => _ramdomCommand ??= new Command(() =>
    {
        var mod = DadoJogo.Jogo.Modalidade;
        var group = new List<string>();
        while (group.Count < int.Parse(mod.MinGroup))
        {
            var number = random.Next((int)Math.Pow(10, MaxLength)).ToString().PadLeft(MaxLength, '0');
            if (mod.AllowRepeat != "no" || !group.Contains(number))
                group.Add(number);
        }
        _numero = string.Join(".", group);
        WeakReferenceMessenger.Default.Send(new AddNumber());
        Numero = null;
    });

    public Command ConfirmCommand => _confirmCommand ??= new Command(async () => await ConfirmExec(), () => IsNotBusy);

    /// <summary>
    /// True when the number has the digits of the modality; otherwise says so when showMessage.
    /// </summary>
    public bool NumberIsValid(string number, bool showMessage)
    {
        var valid = number?.Length >= MinLength && number.All(char.IsDigit);
        if (!valid && showMessage)
            DependencyService.Get<IUserDialogs>().SnackbarShow($"{Consts.NUMBERMUSTHAVE} {MinLength} DÍGITOS", AppearanceEnum.Warning);
        return valid;
    }

    /// <summary>
    /// At least one number and every group complete, then the stake.
    /// </summary>
    private async Task ConfirmExec()
    {
        if (IsBusy)
            return;
        var dialogs = DependencyService.Get<IUserDialogs>();
        var minGroup = int.Parse(DadoJogo.Jogo.Modalidade.MinGroup);
        try
        {
            IsBusy = true;
            ConfirmCommand.ChangeCanExecute();
            if (DadoJogo.Jogo.NumberOnGrid.Count == 0)
            {
                dialogs.SnackbarShow(Consts.ENTERATLEASTONENUMBER, AppearanceEnum.Warning);
                return;
            }
            if (DadoJogo.Jogo.NumberOnGrid.Any(g => g.Split('.').Length < minGroup))
            {
                dialogs.SnackbarShow($"{Consts.MINGROUPSHOULDHAVE} {minGroup} NÚMEROS", AppearanceEnum.Warning);
                return;
            }
            WeakReferenceMessenger.Default.Send(new DisableTouch());
            await PushAsync(new ValorJogoPage(DadoJogo));
        }
        finally
        {
            isKeyboardEnable = KeyboardEnable;
            IsBusy = false;
            ConfirmCommand.ChangeCanExecute();
        }
    }
}
