/*
 * Lets the user pick a draw date and lotteries for a ticket whose bets are already in dados, then
 * sends it as a SALE. Setting DataAposta rebuilds LoteriasPermitidas and clears the picks, so the
 * date must be set before any lottery is picked. ProcessCommand writes the date and picks into
 * dados.Pule. Sell then checks the bets' length, runs the transaction, copies the host's NSU, date
 * and text into the ticket and opens ImprimirPage.
 */
using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;
using CommunityToolkit.Mvvm.Messaging;
using static MelsaBex.App;

namespace MelsaBex.ViewModel;

/// <summary>
/// The draw date and the lotteries of the ticket, then the sale: the lotteries offered are those drawn on the
/// date's weekday and, for today, not drawn yet; at most config.MaxLotteries of them are picked.
/// </summary>
public class LoteriaJogoViewModel : ViewModelBase
{
    private readonly TempStored dados;
    private readonly List<LoteriasModel> selecionadas = new();
    private DateTime _dataAposta;
    private Command<LoteriasModel> _loteriaSelect;
    private Command _processCommand;

    public LoteriaJogoViewModel(TempStored dados)
    {
        this.dados = dados;
    }

    public DateTime MinDataAposta => DateTime.Today;

    public List<LoteriasModel> LoteriasPermitidas { get; private set; } = new();

    /// <summary>
    /// A new date offers its own lotteries, none picked.
    /// </summary>
    public DateTime DataAposta
    {
        get => _dataAposta;
        set
        {
            _dataAposta = value;
            OnPropertyChanged();
            selecionadas.Clear();
            var now = DateTime.Now;
            // A past date offers nothing. Today keeps only lotteries whose Hour:Minute is still
            // ahead, so at 14:30 a 14:00 draw is dropped and a 15:00 draw stays. A later date
            // keeps every lottery drawn on that weekday. Non-numeric Hour or Minute makes
            // int.Parse throw.
            LoteriasPermitidas = value.Date < now.Date ? new() : new LoteriasModel().GetAllByType((int)BetTypeEnum.BET_TYPE_JB)
                .Where(l => DrawnOn(l, value.DayOfWeek)
                    && (value.Date > now.Date || new TimeSpan(int.Parse(l.Hour), int.Parse(l.Minute), 0) > now.TimeOfDay))
                .ToList();
            // The list's setter raises no property change, so the page learns of the new list only
            // through this message.
            WeakReferenceMessenger.Default.Send(new UpdateLots(this));
        }
    }

    /// <summary>
    /// Picks a lottery, or drops it when picked already.
    /// </summary>
    public Command<LoteriasModel> LoteriaSelect => _loteriaSelect ??= new Command<LoteriasModel>(loteria =>
    {
        // A second tap on a picked lottery removes it before the limit is checked, so dropping
        // always works.
        if (selecionadas.Remove(loteria))
            return;
        // With MaxLotteries 3, a fourth pick is refused and the three picks stay.
        if (selecionadas.Count >= frame.config.MaxLotteries)
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_MaxLotteries, 3);
            return;
        }
        selecionadas.Add(loteria);
    });

    /// <summary>
    /// Sends the sale (after a confirmation when config.ConfirmScreen), then shows the ticket.
    /// </summary>
    public Command ProcessCommand => _processCommand ??= new Command(() =>
    {
        if (IsBusy)
            return;
        if (selecionadas.Count == 0)
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.SELECT_LOTERIA)), 3);
            return;
        }
        dados.Pule.DataAposta = DataAposta.Date;
        // Sorting by Id makes the ticket's lottery order independent of the order of taps.
        dados.Pule.Loterias = selecionadas.OrderBy(l => l.Id).ToList();
        if (frame.config.ConfirmScreen)
            DependencyService.Get<IUserDialogs>().AlertBoxWithFunction(DebugMessages.Dialog_Confirm, DebugMessages.Dialog_ConfirmGame, async () => await Sell());
        else
            _ = Sell();
    });

    private async Task Sell()
    {
        var dialogs = DependencyService.Get<IUserDialogs>();
        try
        {
            IsBusy = true;
            // The SALE bet text is built from the whole ticket and refused here when too long,
            // before any transaction is sent.
            if (frame.SaleBets(dados.Pule).Length > Consts.MAX_LEN_BET_FIELD)
            {
                dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.LIMIT_NUM_ATINGIDOS)), 3);
                return;
            }
            var sold = await frame.TrnWithProgress(frame.TrnTypeEnum.TRN_TYPE_SALE, msg.GetValueOrDefault(EnumOf(MSGS.PROCESSANDO)));
            if (!sold)
                return;
            // Fields 38, 62 and 63 of the host's reply become the ticket's NSU, date and host text
            // for printing.
            dados.Pule.NSUHost = frame.MessageRec.getFieldValue(38);
            dados.Pule.DataHora = frame.MessageRec.getFieldValue(62);
            dados.Pule.TextoHost = frame.MessageRec.getFieldValue(63);
            await PushAsync(new ImprimirPage(dados));
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_SendGame);
            dialogs.SnackbarShow(DebugMessages.Error_SendGame, 3);
        }
        finally
        {
            // Reset on every path, including a refusal or a too-long ticket, so the next sale can
            // run.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Saturday is the default arm.
    /// </summary>
    private static bool DrawnOn(LoteriasModel l, DayOfWeek day) => day switch
    {
        DayOfWeek.Sunday => l.Sun,
        DayOfWeek.Monday => l.Mon,
        DayOfWeek.Tuesday => l.Tue,
        DayOfWeek.Wednesday => l.Wed,
        DayOfWeek.Thursday => l.Thu,
        DayOfWeek.Friday => l.Fri,
        _ => l.Sat
    };
}
