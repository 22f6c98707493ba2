/*
 * Drives a logged-in terminal with a connected printer through what can follow a sale: repeating a
 * ticket by NSU or by a scanned QR code, resending one whose confirmation was left pending,
 * cancelling and reprinting. Each test starts a LotteryHost and reads its output lines to see
 * which requests and sales reached it. It also counts the PNG files the printer leaves in the data
 * directory. The helpers chain: GamesMenu logs in and opens the games menu, Preview builds a
 * one-bet ticket and picks tomorrow's draw through Lottery, and Sell prints it and returns the NSU
 * from the host's newest SALE line.
 */
using System.Text.RegularExpressions;
using AndroidHost;
using SkiaSharp;
using ZXing;
using ZXing.QrCode;

namespace MelsaBex.Tests;

/// <summary>After the sale: a ticket repeated (by NSU or by its QR code), resent, cancelled and reprinted.</summary>
[Collection("device")]
public class AfterSaleTests
{
    /// <summary>
    /// Computed once per run, so the date typed into the picker and the draw date expected in the
    /// host's SALE line always come from the same value.
    /// </summary>
    static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

    /// <summary>A set-up terminal, logged in, with the ESC/POS printer connected, on the games menu.</summary>
    static AndroidDevice GamesMenu(string dir)
    {
        var device = DeviceScreen.WithPrinter(dir);
        Assert.Contains("== JogosMenuPage", device.Tap("[button] JOGOS"));
        return device;
    }

    /// <summary>The draw date set and a lottery picked on LoteriaJogoPage; the ticket's preview.</summary>
    static string Lottery(AndroidDevice device, string lottery)
    {
        // The multiline regex takes the first screen line whose element begins with [date] and
        // keeps its number, e.g. "  7 [date] ..." gives "7", which the date command then
        // addresses.
        var picker = Regex.Match(device.Screen(), @"^\s*(\d+) \[date\]", RegexOptions.Multiline).Groups[1].Value;
        device.Input($"date {picker} {Tomorrow:yyyy-MM-dd}");
        device.Tap($"[button] {lottery}");
        return device.Tap("[button] CONCLUIR");
    }

    /// <summary>From the games menu: MILHAR 1P on 1234 for R$ 1,00 at PT, sold; its preview.</summary>
    static void Preview(AndroidDevice device)
    {
        device.Tap("[button] EMISSAO DE PULE");
        device.Tap("[button] MILHAR");
        // KeyIn types this single digit and confirms it with OK, while the bet digits below are
        // tapped one by one and confirmed by a separate OK.
        device.KeyIn("1");
        foreach (var d in "1234")
            device.Tap($"[button] {d}");
        device.Tap("[button] OK");
        // The amount is in cents: 100 is R$ 1,00 and reaches the host as total 000000000100.
        device.KeyIn("100");
        device.Tap("[button] CONCLUIR");
        Assert.Contains("== ImprimirPage", Lottery(device, "PT 14:20"));
    }

    /// <summary>The ticket of Preview sold and printed; back on the games menu. Its NSU.</summary>
    static string Sell(AndroidDevice device, LotteryHost host)
    {
        Preview(device);
        Assert.Contains("== JogosMenuPage", device.Tap("[button] IMPRIMIR"));
        // The newest SALE NSU line in the host's output is this sale; the six digits after it are
        // the NSU used by repeat, cancel and the QR code.
        return Regex.Match(host.Lines().Last(l => l.StartsWith("SALE NSU")), @"SALE NSU (\d{6})").Groups[1].Value;
    }

    /// <summary>
    /// Each printout leaves one escpos-*.png under printer, so counting files counts printouts: 2
    /// after a sale and a resend or reprint, and 3 after a sale and a cancellation's two receipts.
    /// </summary>
    static string[] Printed(string dir) => Directory.GetFiles(Path.Combine(dir, "printer"), "escpos-*.png");

    /// <summary>A PNG of a ticket's QR code as the ticket prints it: its date and time, NSU, then the other digits.</summary>
    static string QrImage(string dataHora, string nsu)
    {
        // Encodes the date and time, then the NSU, then 38 zero digits into a 300x300 QR code as
        // raw pixels; the zeros fill the digits that follow the NSU.
        var qr = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new QrCodeEncodingOptions { Width = 300, Height = 300 } }
            .Write(dataHora + nsu + new string('0', 38));
        // The raw bytes are copied straight into a Bgra8888 bitmap, which matches the 4-byte BGRA
        // pixels BarcodeWriterPixelData yields; the PNG goes to a fresh directory for the device's
        // scan command.
        using var bmp = new SKBitmap(new SKImageInfo(qr.Width, qr.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        System.Runtime.InteropServices.Marshal.Copy(qr.Pixels, 0, bmp.GetPixels(), qr.Pixels.Length);
        var file = Path.Combine(Repo.NewDataDir(), "qr.png");
        using (var png = File.Create(file))
            bmp.Encode(png, SKEncodedImageFormat.Png, 100);
        return file;
    }

    [Fact]
    public void RepeatByNsuSellsTheSameBetsAgainOnTheLotteriesChosen()
    {
        using var host = new LotteryHost();
        using var device = GamesMenu(Repo.NewDataDir());
        var nsu = Sell(device, host);
        Assert.Contains("== RepetirPulePage", device.Tap("[button] REPETIR PULE"));
        // Typing the NSU and OK sends a REPEAT request for it and moves straight on to choosing
        // lotteries.
        Assert.Contains("== LoteriaJogoPage", device.KeyIn(nsu));
        Assert.Contains($"REPEAT NSU {nsu}", host.Lines());
        Assert.Contains("== ImprimirPage", Lottery(device, "PTV 16:20"));
        Assert.Contains("== JogosMenuPage", device.Tap("[button] IMPRIMIR"));
        var sales = host.Lines().Where(l => l.StartsWith("SALE NSU")).ToArray();
        Assert.Equal(2, sales.Length);
        // sales[1] is the repeat: it keeps the bet and total, but picking PTV 16:20 gives
        // lotteries 04, where PT 14:20 gives 03 as the linked-QR test shows.
        Assert.Contains($"draw {Tomorrow:yyMMdd} lotteries 04 total 000000000100 bets J/1/1/1/0//100/1234;", sales[1]);
    }

    [Fact]
    public void RepeatByTheTicketsQrCodeReadByTheCamera()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        using var device = GamesMenu(dir);
        var nsu = Sell(device, host);
        // DataHora is read as the 12 digits stored in the app's Last_poule.json; these are the
        // digits the QR payload starts with.
        var dataHora = Regex.Match(File.ReadAllText(Path.Combine(dir, "files", "Last_poule.json")), "\"DataHora\":\"(\\d{12})\"").Groups[1].Value;
        device.Tap("[button] REPETIR PULE");
        Assert.Contains("== dialog QrcodePage", device.Tap("[button] QR CODE"));
        // The scan command feeds the PNG to the QR page as if the camera had read it.
        var screen = device.Input("scan " + QrImage(dataHora, nsu));
        Assert.Contains("== LoteriaJogoPage", screen);
        // The lines are joined so that one Contains call can find a REQ line with 3=220000
        // anywhere; the trailing space stops it from matching a longer value.
        Assert.Contains($"REQ 0200 3=220000 ", string.Join("\n", host.Lines()));
        Assert.Contains($"REPEAT NSU {nsu}", host.Lines());
        Assert.Contains("== ImprimirPage", Lottery(device, "PT 14:20"));
    }

    [Fact]
    public void WithoutChangePouleOnRepeatALinkedQrCodeIsSoldAgainOnTheSameLotteries()
    {
        const string link = "https://apps.ticket-service.example/pule?c=";
        var tables = Path.Combine(Repo.NewDataDir(), "tables.txt");
        // The host gets a copy of the shipped tables with ChangePouleOnRepeat switched from 1 to 0
        // and a LinkQrCode row appended.
        File.WriteAllText(tables, File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"))
            .Replace("pos_config|ChangePouleOnRepeat|1", "pos_config|ChangePouleOnRepeat|0") + $"pos_config|LinkQrCode|{link}\n");
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost("--tables", tables);
        using var device = GamesMenu(dir);
        var nsu = Sell(device, host);
        var dataHora = Regex.Match(File.ReadAllText(Path.Combine(dir, "files", "Last_poule.json")), "\"DataHora\":\"(\\d{12})\"").Groups[1].Value;
        device.Tap("[button] REPETIR PULE");
        device.Tap("[button] QR CODE");
        // With the link prefixed to the QR text and ChangePouleOnRepeat off, the scan goes
        // straight to printing with no lottery choice. The repeat is then sold on the first sale's
        // lotteries, 03.
        Assert.Contains("== ImprimirPage", device.Input("scan " + QrImage(link + dataHora, nsu)));
        var sales = host.Lines().Where(l => l.StartsWith("SALE NSU")).ToArray();
        Assert.Equal(2, sales.Length);
        Assert.Contains($"draw {Tomorrow:yyMMdd} lotteries 03 total 000000000100 bets J/1/1/1/0//100/1234;", sales[1]);
    }

    [Fact]
    public void ResendConfirmsTheTicketLeftPendingAndPrintsItAgain()
    {
        // Both hosts below get hostDir as their data directory, so the host started later works
        // from the same data as the first.
        string dir = Repo.NewDataDir(), hostDir = Repo.NewDataDir();
        AndroidDevice device;
        using (new LotteryHost("--data", hostDir))
        {
            device = GamesMenu(dir);
            // Before any sale there is nothing to resend.
            Assert.Contains("* snackbar [RED] NENHUM JOGO PARA REENVIAR", device.Tap("[button] REENVIAR PULE"));
            // Preview ends on the printing page while the first host is still up; leaving the
            // using block stops that host before IMPRIMIR is tapped.
            Preview(device);
        }
        using (device)
        {
            // The host is gone when the ticket is printed: its confirmation is left pending.
            var screen = device.Tap("[button] IMPRIMIR");
            Assert.Contains("* snackbar [RED] EXISTE PULE PENDENTE", screen);
            Assert.Contains("== JogosMenuPage", screen);
            using var host = new LotteryHost("--data", hostDir);
            screen = device.Tap("[button] REENVIAR PULE");
            Assert.Contains("* snackbar [GREEN] JOGO GRAVADO COM SUCESSO", screen);
            Assert.Contains("== ImprimirPage", screen);
            Assert.Contains("== JogosMenuPage", device.Tap("[button] IMPRIMIR"));
            // Exactly one CONFIRM reaches the restarted host, and together with the first print
            // that makes two PNGs.
            Assert.Single(host.Lines(), l => l.StartsWith("CONFIRM NSU"));
            Assert.Equal(2, Printed(dir).Length);
        }
    }

    [Fact]
    public void CancelPrintsTwoReceiptsAndTheTicketCannotBeCancelledRepeatedOrResentAgain()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        using var device = GamesMenu(dir);
        var nsu = Sell(device, host);
        Assert.Contains("== EstornoPulePage", device.Tap("[button] ESTORNO DE PULE"));
        var screen = device.KeyIn(nsu);
        Assert.Contains($"EXCLUIR PULE", screen);
        Assert.Contains("== ImprimirPage", device.Input("answer Sim"));
        Assert.Contains($"CANCEL NSU {nsu}", host.Lines());
        Assert.Contains("== JogosMenuPage", device.Tap("[button] IMPRIMIR"));
        // One PNG for the sale and two receipts for the cancellation.
        Assert.Equal(3, Printed(dir).Length);

        // Every later attempt on the cancelled ticket (cancel, repeat, resend) is refused with
        // PULE JA CANCELADA and prints nothing, so the count stays at 3.
        device.Tap("[button] ESTORNO DE PULE");
        device.KeyIn(nsu);
        screen = device.Input("answer Sim");
        Assert.Contains("* snackbar [RED] PULE JA CANCELADA", screen);
        Assert.Contains("== EstornoPulePage", screen);
        device.Input("back");
        device.Tap("[button] REPETIR PULE");
        screen = device.KeyIn(nsu);
        Assert.Contains("* snackbar [RED] PULE JA CANCELADA", screen);
        Assert.Contains("== RepetirPulePage", screen);
        device.Input("back");
        screen = device.Tap("[button] REENVIAR PULE");
        Assert.Contains("* snackbar [RED] PULE JA CANCELADA", screen);
        Assert.Equal(3, Printed(dir).Length);
    }

    [Fact]
    public void ReprintPrintsTheLastTicketWithNoTransaction()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        using var device = GamesMenu(dir);
        Sell(device, host);
        // The REQ count taken after the sale must be unchanged after the reprint, which shows the
        // reprint sends nothing to the host.
        var requests = host.Lines().Count(l => l.StartsWith("REQ"));
        Assert.Contains("== ImprimirPage", device.Tap("[button] REIMPRESSAO"));
        Assert.Contains("== JogosMenuPage", device.Tap("[button] IMPRIMIR"));
        Assert.Equal(2, Printed(dir).Length);
        Assert.Equal(requests, host.Lines().Count(l => l.StartsWith("REQ")));
    }
}
