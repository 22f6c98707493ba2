using System.Globalization;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;
using static MelsaBex.App;
using static MelsaBex.Shared.frame;

namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// The cash entry: amount in cents, cash type and, on a collector terminal, the seller's code.
/// </summary>
public class ValorCaixaViewModel : ViewModelBase
{
    public static string valorCaixaAux;
    public static int currentCashType;
    public static string vendText;

    private readonly string mode;
    private Command<string> _numericCommand;
    private Command _clearAllCommand;
    private Command _clearCommand;
    private Command _saveCommand;

    public ValorCaixaViewModel(int cashType, string mode)
    {
        this.mode = mode;
        currentCashType = cashType;
        valorCaixaAux = "";
    }

    /// <summary>The cash type's name.</summary>
    public string Tipo => CaixaMenuPage.TypeName(currentCashType);

    /// <summary>The amount in money text, or empty before the first digit.</summary>
    public string Valor => valorCaixaAux.Length == 0 ? "" : Helper.VerifyMaxLength(valorCaixaAux, 8).Item2;

    /// <summary>On a collector terminal, the collector's code and the seller's code typed before.</summary>
    public string Codigos => string.Join("\n", Receipt(false));

    /// <summary>The amount is the page's only field, so the arrows stay off.</summary>
    public bool ProxBtn => false;
    public bool AntBtn => false;
    public Command ChangeField { get; } = new(() => { }, () => false);

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(number =>
    {
        valorCaixaAux = Helper.VerifyMaxLength(valorCaixaAux + number, 8).Item1;
        OnPropertyChanged(nameof(Valor));
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() =>
    {
        valorCaixaAux = "";
        OnPropertyChanged(nameof(Valor));
    });

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (valorCaixaAux.Length > 0)
            valorCaixaAux = valorCaixaAux[..^1];
        OnPropertyChanged(nameof(Valor));
    });

    /// <summary>
    /// RELEASE_CASH with the amount; when the host takes it, the cash receipt. An empty amount is refused.
    /// </summary>
    public Command SaveCommand => _saveCommand ??= new Command(async () =>
    {
        if (IsBusy) return;
        if (valorCaixaAux.Length == 0 || int.Parse(valorCaixaAux) == 0)
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msg.GetValueOrDefault(EnumOf(MSGS.DIGITE_VALOR_VALIDO)), 3);
            return;
        }
        try
        {
            IsBusy = true;
            SaveCommand.ChangeCanExecute();
            var ok = await frame.TrnWithProgress(TrnTypeEnum.TRN_TYPE_RELEASE_CASH, Consts.CONNECTIONSERVER);
            if (ok)
                await PushAsync(new ImprimirPage(Utils.PreviewTypeEnum.PREVIEW_LANC, string.Join("\n", Receipt(true))));
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, mode);
            DependencyService.Get<IUserDialogs>().SnackbarShow(ex.Message, 3);
        }
        finally
        {
            IsBusy = false;
            SaveCommand.ChangeCanExecute();
        }
    }, () => IsNotBusy);

    /// <summary>
    /// The receipt's lines: type and amount, the collector's and the seller's codes (collector terminal), the
    /// host's NSU and the movement's date. Without the movement, only the codes.
    /// </summary>
    private IEnumerable<string> Receipt(bool movement)
    {
        if (movement)
        {
            yield return Tipo;
            yield return $"{msg.GetValueOrDefault(EnumOf(MSGS.VALOR))}: {Valor}";
        }
        if (config.Collector)
        {
            yield return $"{msg.GetValueOrDefault(EnumOf(MSGS.COD_COBRADOR))}: {config.CollectorCode}";
            if (config.CashReadSellerCode)
                yield return $"{msg.GetValueOrDefault(EnumOf(MSGS.COD_VEND))}: {vendText}";
        }
        if (movement)
        {
            yield return $"{msg.GetValueOrDefault(EnumOf(MSGS.NSU))}: {MessageRec.getFieldValue(38)}";
            if (DateTime.TryParseExact(MessageRec.getFieldValue(62), "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var when))
                yield return $"{msg.GetValueOrDefault(EnumOf(MSGS.DATA))}: {when:dd/MM/yyyy HH:mm:ss}";
        }
    }
}
