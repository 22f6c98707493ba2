/*
 * Collects up to 15 digits on a keypad. On save it hands them to the cash-entry flow through the
 * static ValorCaixaViewModel.vendText, then opens the amount page when pageToGo is
 * "lancCollector". Any other pageToGo stores the code and stays on the page.
 */
using MelsaBex.Services;
using MelsaBex.View.KeyBoards;
using static MelsaBex.App;

namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// The seller's code that a collector terminal sends with a cash movement (field 42), then the page named by
/// pageToGo: "lancCollector" is the cash entry's amount.
/// </summary>
public class ConfigCollectorViewModel : ViewModelBase
{
    private readonly string pageToGo;
    private string _identCode;
    private Command<string> _numericCommand;
    private Command _clearAllCommand;
    private Command _clearCommand;
    private Command _saveCod;

    public ConfigCollectorViewModel(string pageToGo)
    {
        this.pageToGo = pageToGo;
    }

    /// <summary>Field 42's length.</summary>
    public int MaxLength => 15;

    public string IdentCode
    {
        get => _identCode;
        set
        {
            _identCode = value;
            OnPropertyChanged();
        }
    }

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(number =>
    {
        // A null code counts as length zero, so the first key works after a clear; a sixteenth key
        // is ignored.
        if ((IdentCode?.Length ?? 0) < MaxLength)
            IdentCode += number;
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => IdentCode = null);

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(IdentCode))
            IdentCode = IdentCode[..^1];
    });

    public Command SaveCod => _saveCod ??= new Command(async () =>
    {
        if (string.IsNullOrEmpty(IdentCode))
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.VEND_INVALIDO)), 3);
            return;
        }
        // Kept in a static so the later cash movement can find it; an empty code never gets this
        // far.
        ValorCaixaViewModel.vendText = IdentCode;
        if (pageToGo == "lancCollector")
            await PushAsync(new ConfigLancPage(ValorCaixaViewModel.currentCashType));
    });
}
