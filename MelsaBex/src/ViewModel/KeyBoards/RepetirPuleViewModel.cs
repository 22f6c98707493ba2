using System.Globalization;
using MelsaBex.Config;
using MelsaBex.Model;
using MelsaBex.Resources.Strings;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.View;
using static MelsaBex.App;

namespace MelsaBex.ViewModel.KeyBoards;

/// <summary>
/// Repeats a sold ticket found by its date and NSU, typed or read from the ticket's QR code: REPEAT_SALE brings
/// its bets back as the ticket being sold, whose date and lotteries are chosen again (ChangePouleOnRepeat), or
/// kept, and the sale goes on from there. A new instance does it all (QrcodePage makes one per code read).
/// </summary>
public class RepetirPuleViewModel : ViewModelBase
{
    /// <summary>The ticket REPEAT_SALE asks for: its NSU (6 digits) and the date it was sold.</summary>
    public static string repeatNsu;
    public static DateTime repeatDate;

    private DateTime _codDate = DateTime.Today;
    private string _codNsu;
    private Command _saveCommand;
    private Command<string> _numericCommand;
    private Command _clearCommand, _clearAllCommand;

    public int MaxLength => 6;

    public DateTime CodDate
    {
        get => _codDate;
        set
        {
            _codDate = value;
            OnPropertyChanged();
        }
    }

    public string CodNsu
    {
        get => _codNsu;
        set
        {
            _codNsu = value;
            OnPropertyChanged();
        }
    }

    public Command<string> NumericCommand => _numericCommand ??= new Command<string>(digit =>
    {
        if ((CodNsu?.Length ?? 0) < MaxLength)
            CodNsu += digit;
    });

    public Command ClearCommand => _clearCommand ??= new Command(() =>
    {
        if (!string.IsNullOrEmpty(CodNsu))
            CodNsu = CodNsu[..^1];
    });

    public Command ClearAllCommand => _clearAllCommand ??= new Command(() => CodNsu = null);

    public Command SaveCommand => _saveCommand ??= new Command(async () => await Repeat(CodDate, CodNsu), () => IsNotBusy);

    /// <summary>
    /// A ticket's QR code: config.LinkQrCode (when set) followed by Consts.QRCODE_LENGTH digits, the first six
    /// the date of the sale (yyMMdd), then its time (HHmmss) and NSU (6), as ImprimirPage.QrCode writes them.
    /// </summary>
    public Task ScanQRCodeExec(string qr)
    {
        var link = frame.config.LinkQrCode;
        if (!string.IsNullOrEmpty(link) && qr.StartsWith(link))
            qr = qr[link.Length..];
        if (qr.Length != Consts.QRCODE_LENGTH || !qr.All(char.IsAsciiDigit)
            || !DateTime.TryParseExact(qr[..6], "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.NSU_INVALIDO)), 3);
            return Task.CompletedTask;
        }
        return Repeat(date, qr[12..18]);
    }

    private async Task Repeat(DateTime date, string nsu)
    {
        var dialogs = DependencyService.Get<IUserDialogs>();
        if (!int.TryParse(nsu, out var number) || number == 0)
        {
            dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(ErrMSGS.NSU_INVALIDO)), 3);
            return;
        }
        try
        {
            IsBusy = true;
            repeatNsu = number.ToString("D6");
            repeatDate = date;
            var found = await frame.TrnWithProgress(frame.TrnTypeEnum.TRN_TYPE_REPEAT_SALE, msg.GetValueOrDefault(EnumOf(MSGS.PROCESSANDO)));
            if (!found)
                return;
            var dados = JogosMenuPage.DadosTempStored;
            JogosMenuPage.ResetData();
            if (ReadBets(dados.Pule, frame.Buffer) is { } error)
            {
                JogosMenuPage.ResetData();
                dialogs.SnackbarShow(msgErr.GetValueOrDefault(ErrEnumOf(error)), 3);
                return;
            }
            if (frame.config.ChangePouleOnRepeat)
            {
                await PushAsync(new LoteriaJogoPage(dados));
                return;
            }
            // The same lotteries, on the same draw date when it is still ahead, else today.
            var draw = DateTime.ParseExact(frame.MessageRec.getFieldValue(62), "yyMMdd", CultureInfo.InvariantCulture);
            var lotteries = frame.MessageRec.getFieldValue(61).Chunk(2).Select(c => int.Parse(c)).ToList();
            var sale = new LoteriaJogoViewModel(dados) { DataAposta = draw < DateTime.Today ? DateTime.Today : draw };
            foreach (var loteria in sale.LoteriasPermitidas.Where(l => lotteries.Contains(l.Id)))
                sale.LoteriaSelect.Execute(loteria);
            sale.ProcessCommand.Execute(null);
        }
        catch (Exception ex)
        {
            LogMessages.ReportError(ex, DebugMessages.Error_RepeatGame);
            dialogs.SnackbarShow(DebugMessages.Error_RepeatGame, 3);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The games and vales of the ticket from bets in SALE's field 63 format (frame.SaleBets); null, or the error:
    /// JOGO_NAO_ENCONTRADO for a modality this terminal does not have, RECEB_PARA_REPETIR for bets it cannot read.
    /// </summary>
    private static ErrMSGS? ReadBets(PuleTempStored pule, string bets)
    {
        var emds = Enum.GetValues<EmdType>().ToDictionary(e => Utils.GetEmd(e));
        foreach (var bet in (bets ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(b => b.Split('/')))
        {
            if (bet.Length < 7 || !int.TryParse(bet[1], out var modId) || !int.TryParse(bet[2], out var ini)
                || !int.TryParse(bet[3], out var fin) || !int.TryParse(bet[4], out var ext)
                || !emds.TryGetValue(bet[5], out var emd) || !int.TryParse(bet[6], out var valor))
                return ErrMSGS.RECEB_PARA_REPETIR;
            if (new ModalidadesModel().Get(modId) is not { } mod)
                return ErrMSGS.JOGO_NAO_ENCONTRADO;
            var colocacao = ini != fin ? $"{ini}ao{fin}" : $"{ini}P";
            if (bet[0] == "J" && bet.Length == 8)
            {
                var id = pule.Jogos.Count + 1;
                pule.Jogos.Add(new JogoTempStored
                {
                    JogoId = id,
                    JogoN = $"{msg.GetValueOrDefault(EnumOf(MSGS.JOGO))} {id}",
                    Modalidade = mod,
                    SpecialMod = new SpecialModModel { ModId = mod.Id, ColIni = ini, ColFin = fin, ColExt = ext },
                    Colocacao = colocacao,
                    Emd = emd,
                    NumberOnGrid = bet[7].Split(',').ToList(),
                    Valor = valor,
                });
            }
            else if (bet[0] == "V" && bet.Length == 7 && pule.Jogos.Count > 0)
                pule.Jogos[^1].Vales.Add(new ValesTempStored
                {
                    JogoId = pule.Jogos.Count, ValeMod = mod, ColIni = ini, ColFin = fin, ColExt = ext, ValeColocacao = colocacao, Emd = emd, Valor = valor,
                });
            else
                return ErrMSGS.RECEB_PARA_REPETIR;
        }
        return pule.Jogos.Count > 0 ? null : ErrMSGS.RECEB_PARA_REPETIR;
    }
}
