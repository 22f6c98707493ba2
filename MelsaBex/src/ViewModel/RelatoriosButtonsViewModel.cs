using System.Globalization;
using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;
using MelsaBex.View.Modals;
using CommunityToolkit.Mvvm.Messaging;
using static MelsaBex.App;
using static MelsaBex.Shared.frame;

namespace MelsaBex.ViewModel;

/// <summary>
/// The reports page: the report chosen, the dates it sends (ReportData), the lotteries of the results, partial and
/// winners reports (ResultadoList; none picked sends none), the winners' ticket (NSU and segment, typed or read from
/// its QR code) with HoldPrize, then the copies (ReportsCopyQtyModal), the report transaction and its preview.
/// </summary>
public class RelatoriosButtonsViewModel : ViewModelBase
{
    // What frame.FrameStepCommSend sends in field 61 of the results, partial and winners reports.
    public static List<LoteriasModel> ResultadoList { get; } = new List<LoteriasModel>();

    private TrnTypeEnum _relatorio;
    private string _copyQtyValue;
    private Command<TrnTypeEnum> _reportCommand;
    private Command<LoteriasModel> _loteriaSelect;
    private Command _processCommand;
    private Command _scanCommand;
    private Command _confirmCopyQtyValue;
    private Command<string> _numericCommand;
    private Command _clearAllCommand;
    private Command _clearCommand;

    /// <summary>The report chosen; its dates and lotteries show on the page.</summary>
    internal TrnTypeEnum Relatorio
    {
        get => _relatorio;
        private set
        {
            _relatorio = value;
            foreach (var name in new[] { nameof(UsaData), nameof(UsaPeriodo), nameof(UsaLoterias), nameof(UsaPule), nameof(UsaQrCode), nameof(Selecionado) })
                OnPropertyChanged(name);
        }
    }

    public bool UsaData => Relatorio is TrnTypeEnum.TRN_TYPE_REPORT_RESULTS or TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME or TrnTypeEnum.TRN_TYPE_REPORT_LEAF
        or TrnTypeEnum.TRN_TYPE_REPORT_GENERAL_TRANS or TrnTypeEnum.TRN_TYPE_REPORT_WINNERS;

    public bool UsaPeriodo => Relatorio == TrnTypeEnum.TRN_TYPE_REPORT_FULL_TRANS;

    public bool UsaLoterias => Relatorio is TrnTypeEnum.TRN_TYPE_REPORT_RESULTS or TrnTypeEnum.TRN_TYPE_PARTIAL_RESUME or TrnTypeEnum.TRN_TYPE_REPORT_WINNERS;

    public bool UsaPule => Relatorio == TrnTypeEnum.TRN_TYPE_REPORT_WINNERS && config.HoldPrize != 0;

    public bool UsaQrCode => UsaPule && config.ShowAltQrCode;

    public bool Selecionado => UsaData || UsaPeriodo;

    /// <summary>The one date of the report: the winners' date, else date14.</summary>
    public DateTime Data
    {
        get => Relatorio == TrnTypeEnum.TRN_TYPE_REPORT_WINNERS ? ReportData.codDateWinners : ReportData.date14;
        set
        {
            if (Relatorio == TrnTypeEnum.TRN_TYPE_REPORT_WINNERS)
                ReportData.codDateWinners = value.Date;
            else
                ReportData.date14 = value.Date;
            OnPropertyChanged();
            if (!UsaLoterias)
                return;
            // A new date offers the lotteries drawn on its weekday, none picked.
            ResultadoList.Clear();
            LoteriasPermitidas = new LoteriasModel().GetAll()
                .Where(l => new[] { l.Sun, l.Mon, l.Tue, l.Wed, l.Thu, l.Fri, l.Sat }[(int)value.DayOfWeek]).ToList();
            WeakReferenceMessenger.Default.Send(new AllowedLots(this));
        }
    }

    public DateTime DataInicial
    {
        get => ReportData.initDate;
        set
        {
            ReportData.initDate = value.Date;
            OnPropertyChanged();
        }
    }

    public DateTime DataFinal
    {
        get => ReportData.finalDate;
        set
        {
            ReportData.finalDate = value.Date;
            OnPropertyChanged();
        }
    }

    public List<LoteriasModel> LoteriasPermitidas { get; private set; } = new();

    /// <summary>The winners' ticket NSU (digits).</summary>
    public string NsuPremiado
    {
        get => ReportData.codNsuWinners;
        set
        {
            ReportData.codNsuWinners = value;
            OnPropertyChanged();
        }
    }

    /// <summary>The winners' ticket segment.</summary>
    public string SegPremiado
    {
        get => ReportData.codSegWinners;
        set
        {
            ReportData.codSegWinners = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Chooses a report: its dates start at today, no lottery picked. A report that sends no date goes on to the copies.
    /// </summary>
    internal Command<TrnTypeEnum> ReportCommand => _reportCommand ??= new Command<TrnTypeEnum>(async report =>
    {
        ReportData.date14 = ReportData.initDate = ReportData.finalDate = ReportData.codDateWinners = DateTime.Today;
        ReportData.codNsuWinners = ReportData.codSegWinners = ReportData.codSegField = null;
        ResultadoList.Clear();
        Relatorio = report;
        foreach (var name in new[] { nameof(Data), nameof(DataInicial), nameof(DataFinal), nameof(NsuPremiado), nameof(SegPremiado) })
            OnPropertyChanged(name);
        Data = DateTime.Today;
        if (!Selecionado)
            await AskCopies();
    });

    /// <summary>Picks a lottery, or drops it when picked already.</summary>
    public Command<LoteriasModel> LoteriaSelect => _loteriaSelect ??= new Command<LoteriasModel>(loteria =>
    {
        if (!ResultadoList.Remove(loteria))
            ResultadoList.Add(loteria);
    });

    /// <summary>The dates and lotteries are chosen: the copies. The winners report with HoldPrize needs the ticket's NSU.</summary>
    public Command ProcessCommand => _processCommand ??= new Command(async () =>
    {
        if (UsaPule && !int.TryParse(NsuPremiado, out _))
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.NSU_INVALIDO)), 3);
            return;
        }
        await AskCopies();
    });

    /// <summary>Opens the scanner for the winners' ticket (ScanQRCodeExec).</summary>
    public Command ScanCommand => _scanCommand ??= new Command(() => DependencyService.Get<IQrcodePageService>().ShowQrcodePage(true));

    // The copies modal: 1..config.ResultsMaxQty.
    public string CopyQtyValue
    {
        get => _copyQtyValue;
        set
        {
            _copyQtyValue = value;
            OnPropertyChanged();
        }
    }

    /// <summary>The digits of the most copies.</summary>
    public int MaxCopyQty => config.ResultsMaxQty.ToString().Length;

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(number =>
    {
        if ((CopyQtyValue?.Length ?? 0) < MaxCopyQty)
            CopyQtyValue += number;
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => CopyQtyValue = null);

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(CopyQtyValue))
            CopyQtyValue = CopyQtyValue[..^1];
    });

    public Command ConfirmCopyQtyValue => _confirmCopyQtyValue ??= new Command(async () =>
    {
        var dialogs = DependencyService.Get<IUserDialogs>();
        if (!int.TryParse(CopyQtyValue, out var copias) || copias < 1)
            dialogs.SnackbarShow(DebugMessages.Dialog_CheckQty, 3);
        else if (copias > config.ResultsMaxQty)
            dialogs.SnackbarShow(DebugMessages.Dialog_MaxCopy, 3);
        else
            await Run(copias);
    }, () => IsNotBusy);

    /// <summary>
    /// The winners' ticket from its QR code (ImprimirPage.QrCode; a fresh instance: QrcodePage makes one): its NSU,
    /// draw date and segment (the TerminalId that sold it and the sale's date and time), then the copies of the
    /// winners report, with the lotteries chosen on the page.
    /// </summary>
    public async Task ScanQRCodeExec(string qr)
    {
        var link = config.LinkQrCode;
        if (!string.IsNullOrEmpty(link) && qr.StartsWith(link))
            qr = qr[link.Length..];
        if (qr.Length != Consts.QRCODE_LENGTH || !qr.All(char.IsAsciiDigit)
            || !DateTime.TryParseExact(qr[41..47], "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var draw))
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.NSU_INVALIDO)), 3);
            return;
        }
        Relatorio = TrnTypeEnum.TRN_TYPE_REPORT_WINNERS;
        ReportData.codDateWinners = draw;
        ReportData.codNsuWinners = qr[12..18];
        ReportData.codSegField = qr[18..26];
        ReportData.codSegWinners = qr[..12];
        await AskCopies();
    }

    private async Task AskCopies()
    {
        CopyQtyValue = null;
        await MainThread.InvokeOnMainThreadAsync(() =>
            Application.Current.MainPage.Navigation.PushModalAsync(new ReportsCopyQtyModal { BindingContext = this }));
    }

    /// <summary>
    /// The report transaction (its text, in one or several parts, in frame.Buffer), then its preview, printed the
    /// copies chosen or shared. A refusal shows its own text; a report with no text says so.
    /// </summary>
    private async Task Run(int copias)
    {
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            ConfirmCopyQtyValue.ChangeCanExecute();
            await Application.Current.MainPage.Navigation.PopModalAsync();
            var ok = await frame.TrnWithProgress(Relatorio, msg.GetValueOrDefault(EnumOf(MSGS.PROCESSANDO)));
            if (!ok)
                return;
            if (string.IsNullOrWhiteSpace(frame.Buffer))
                DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.SEM_DADOS_IMPRESSAO)), 3);
            else
                await PushAsync(new ImprimirPage(Utils.PreviewTypeEnum.PREVIEW_REPORTS, frame.Buffer, copias));
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_Reports);
            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Error_Reports, 3);
        }
        finally
        {
            IsBusy = false;
            ConfirmCopyQtyValue.ChangeCanExecute();
        }
    }
}
