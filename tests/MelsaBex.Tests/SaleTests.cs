/*
 * Sells tickets through the terminal's screens against a LotteryHost and checks what reaches the
 * host, the printer folder and the app's files. SalePage logs in and opens a new sale. Numbers,
 * Digits and SetDate type a modality, its colocação, the numbers and the draw date on the keypad
 * and picker. OneGameOnPt runs a one-game sale up to the lottery page's CONCLUIR. Several tests
 * start the host with an edited copy of its tables.txt to change one rule, then read host.Lines()
 * for what was sent or not sent. Amounts are typed in cents throughout.
 */
using System.Text.RegularExpressions;
using AndroidHost;

namespace MelsaBex.Tests;

/// <summary>Selling a ticket: from the games menu to the printed ticket and the confirmed sale.</summary>
[Collection("device")]
public class SaleTests
{
    /// <summary>The next date after today that falls on this weekday.</summary>
    static DateTime Next(DayOfWeek day)
    {
        // The search starts at tomorrow, so the date is never today, even when today is the wanted
        // weekday.
        var date = DateTime.Today.AddDays(1);
        while (date.DayOfWeek != day) date = date.AddDays(1);
        return date;
    }

    /// <summary>A set-up terminal, logged in, on the modality page of a new sale.</summary>
    static AndroidDevice SalePage(string dir)
    {
        var device = DeviceScreen.SetUp(dir);
        device.KeyIn("1234");
        device.Tap("[button] JOGOS");
        Assert.Contains("== ModalidadePage", device.Tap("[button] EMISSAO DE PULE"));
        return device;
    }

    /// <summary>Taps digits on the page's keypad (no OK).</summary>
    static string Digits(AndroidDevice device, string digits)
    {
        // Each character is tapped as its own keypad button, and the screen after the last tap is
        // returned.
        var screen = "";
        foreach (var d in digits)
            screen = device.Tap($"[button] {d}");
        return screen;
    }

    /// <summary>Modality, colocação and numbers of a game, typed; the numbers' page.</summary>
    static string Numbers(AndroidDevice device, string modality, string colocacao, params string[] numbers)
    {
        device.Tap($"[button] {modality}");
        // The colocação is typed on the keypad: 15 stands for 1ao5 and 1 for 1P, as the game lines
        // in these tests show.
        var screen = device.KeyIn(colocacao);
        foreach (var number in numbers)
            screen = Digits(device, number);
        return screen;
    }

    /// <summary>The date picker set to this date; the lotteries' page.</summary>
    static string SetDate(AndroidDevice device, DateTime date)
    {
        var picker = Regex.Match(device.Screen(), @"^\s*(\d+) \[date\]", RegexOptions.Multiline).Groups[1].Value;
        return device.Input($"date {picker} {date:yyyy-MM-dd}");
    }

    /// <summary>One MILHAR 1P game on 1234, R$ 1,00, for next Wednesday's PT 14:20; the screen after CONCLUIR.</summary>
    static string OneGameOnPt(AndroidDevice device)
    {
        Numbers(device, "MILHAR", "1", "1234");
        device.Tap("[button] OK");
        // 100 cents is R$ 1,00.
        device.KeyIn("100");
        device.Tap("[button] CONCLUIR");
        SetDate(device, Next(DayOfWeek.Wednesday));
        device.Tap("[button] PT 14:20");
        return device.Tap("[button] CONCLUIR");
    }

    [Fact]
    public void SaleOfTwoGamesWithAValeOnTwoLotteriesIsPrintedConfirmedAndSaved()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        // WithPrinter gives a terminal that already has a printer, so IMPRIMIR writes an escpos
        // picture.
        using var device = DeviceScreen.WithPrinter(dir);
        device.Tap("[button] JOGOS");
        device.Tap("[button] EMISSAO DE PULE");

        // Game 1: MILHAR 1ao5 on a typed and a random number, R$ 10,00 each, with a CENTENA vale of R$ 5,00 each.
        var screen = Numbers(device, "MILHAR", "15", "1234");
        Assert.Contains("== NumerosPage", screen);
        screen = device.Tap("[button] random");
        // The counter reads two numbers after the typed one and a random one.
        Assert.Contains("2/10", screen);
        Assert.Contains("== ValorJogoPage", device.Tap("[button] OK"));
        screen = device.KeyIn("1000");
        Assert.Contains("== ValesPage", screen);
        // Two numbers at R$ 10,00 each make R$ 20,00 for the game.
        Assert.Contains("R$ 20,00", screen);
        device.Tap("[button] + VALES");
        device.Tap("[button] CENTENA");
        Assert.Contains("== ValorValePage", device.KeyIn("15"));
        screen = device.KeyIn("500");
        // The vale line totals two numbers at R$ 5,00 each, which is R$ 10,00.
        Assert.Contains("V - CENTENA 1ao5 R$ 10,00", screen);

        // Game 2: DEZENA 1P on two numbers, R$ 3,00 each; then the date and two lotteries.
        Assert.Contains("== ModalidadePage", device.Tap("[button] + JOGO"));
        Assert.Contains("[button] 34", Numbers(device, "DEZENA", "1", "12", "34"));
        Assert.Contains("== ValorJogoPage", device.Tap("[button] OK"));
        device.KeyIn("300");
        Assert.Contains("== LoteriaJogoPage", device.Tap("[button] CONCLUIR"));
        var draw = Next(DayOfWeek.Wednesday);
        SetDate(device, draw);
        device.Tap("[button] PT 14:20");
        device.Tap("[button] PTV 16:20");
        screen = device.Tap("[button] CONCLUIR");
        Assert.Contains("== ImprimirPage", screen);

        screen = device.Tap("[button] IMPRIMIR");
        Assert.Contains("== JogosMenuPage", screen);
        Assert.Matches(@"print: ESC/POS .*image .* -> printer/escpos-.*\.png", screen);
        var sale = Assert.Single(host.Lines(), l => l.StartsWith("SALE NSU"));
        var nsu = Regex.Match(sale, @"SALE NSU (\d{6})").Groups[1].Value;
        // The total 000000007200 is R$ 72,00: the R$ 20,00 game, the R$ 10,00 vale and the R$ 6,00
        // game make R$ 36,00 per lottery, times two lotteries. Bet amounts are per lottery in
        // cents: 2000, 1000 and 600.
        Assert.Contains($"draw {draw:yyMMdd} lotteries 0304 total 000000007200 bets J/1/1/5/0//2000/1234,", sale);
        Assert.EndsWith(";V/2/1/5/0//1000;J/3/1/1/0//600/12,34;", sale);
        Assert.Contains($"CONFIRM NSU {nsu}", host.Lines());
        // The last sale is saved to disk with the NSU the host gave it.
        var poule = File.ReadAllText(Path.Combine(dir, "files", "Last_poule.json"));
        Assert.Contains($"\"NSUHost\":\"{nsu}\"", poule);
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "printer"), "escpos-*.png"));
    }

    [Fact]
    public void TicketSharedFromAnAndroid11DeviceIsOnePngInDownloads()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        using var device = SalePage(dir);
        OneGameOnPt(device);
        // SdkInt is a settable static, so the finally restores LollipopMr1, and the tests that
        // follow do not run on API level R.
        Android.OS.Build.VERSION.SdkInt = Android.OS.BuildVersionCodes.R;
        try
        {
            Assert.Contains("package=com.whatsapp", device.Tap("[button] WHATSAPP"));
        }
        finally
        {
            Android.OS.Build.VERSION.SdkInt = Android.OS.BuildVersionCodes.LollipopMr1;
        }
        var png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(dir, "Download"), "Ticket-*.png")));
        // Latin1 maps each byte to one character, so the search runs on the raw bytes; a single
        // IEND chunk means one PNG image, not several in one file.
        Assert.Single(Regex.Matches(System.Text.Encoding.Latin1.GetString(png), "IEND"));
    }

    [Fact]
    public void StakeOverTheAcceptedLimitIsRefusedAndNothingIsSent()
    {
        // CENTENA checked on its whole amount (AcceptType 1), MILHAR per number and position (2).
        var tables = Path.Combine(Repo.NewDataDir(), "tables.txt");
        // Only the last field of the CENTENA row changes, from 2 to 1, the AcceptType named above.
        File.WriteAllText(tables, File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"))
            .Replace("modalidades|2|CENTENA|CENTENA|1|1|10|3|3|2|", "modalidades|2|CENTENA|CENTENA|1|1|10|3|3|1|"));
        using var host = new LotteryHost("--tables", tables);
        using var device = SalePage(Repo.NewDataDir());
        Numbers(device, "MILHAR", "1", "1234");
        device.Tap("[button] OK");
        // MILHAR: AcceptType 2, at most R$ 1.000,00 per number and position.
        var screen = device.KeyIn("100001");
        Assert.Contains("* snackbar [RED] VALOR NAO PERMITIDO", screen);
        Assert.Contains("== ValorJogoPage", screen);
        device.Tap("[button] cancel");
        Assert.Contains("== ValesPage", device.KeyIn("100000"));

        // A CENTENA 1ao5 vale is held to its own modality's rule: R$ 1.000,01 in all is over the limit.
        device.Tap("[button] + VALES");
        device.Tap("[button] CENTENA");
        device.KeyIn("15");
        screen = device.KeyIn("100001");
        Assert.Contains("* snackbar [RED] VALOR NAO PERMITIDO", screen);
        Assert.Contains("== ValorValePage", screen);
        // Both refusals happen on the terminal, before any sale request reaches the host.
        Assert.DoesNotContain(host.Lines(), l => l.Contains("0200"));
    }

    [Fact]
    public void HostRefusesALotteryItDoesNotDrawThatDayAndNoTicketIsShown()
    {
        var dir = Repo.NewDataDir();
        AndroidDevice device;
        // Set-up and login run under the shipped tables; that host is then disposed, and a second
        // host with edited tables serves the sale.
        using (new LotteryHost())
            device = SalePage(dir);
        using (device)
        {
            var shipped = File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"));
            var tables = Path.Combine(Repo.NewDataDir(), "tables.txt");
            // Every 1 after the name in the PT 14:20 row becomes 0 on the host only. The terminal
            // still offers the lottery, and the host refuses the sale with 39=71.
            File.WriteAllText(tables, shipped.Replace("loterias|3|PT 14:20|1|1|1|1|1|1|1|", "loterias|3|PT 14:20|0|0|0|0|0|0|0|"));
            using var host = new LotteryHost("--tables", tables);
            var screen = OneGameOnPt(device);
            Assert.Contains("* snackbar [RED] LOTERIA ENCERRADA", screen);
            Assert.Contains("== LoteriaJogoPage", screen);
            Assert.Contains(host.Lines(), l => l.StartsWith("RSP 0210") && l.Contains("39=71"));
        }
    }

    [Fact]
    public void NumbersPageRefusesAnIncompleteGroupAndARepeatedNumber()
    {
        using var host = new LotteryHost();
        using var device = SalePage(Repo.NewDataDir());
        // DUQUE DE GRUPO: groups of 2, no repeats.
        Numbers(device, "DUQUE DE GRUPO", "15", "01");
        var screen = device.Tap("[button] OK");
        Assert.Contains("GRUPO DEVE TER NO MÍNIMO 2 NÚMEROS", screen);
        Assert.Contains("== NumerosPage", screen);
        screen = Digits(device, "01");
        // The repeated 01 is refused and the group stays 01; typing 02 then completes it as 01.02.
        Assert.Contains("Número já inserido", screen);
        Assert.Contains("[button] 01", screen);
        screen = Digits(device, "02");
        Assert.Contains("[button] 01.02", screen);
        Assert.Contains("== ValorJogoPage", device.Tap("[button] OK"));
    }

    [Fact]
    public void LotteryAlreadyDrawnTodayIsNotOffered()
    {
        var tables = Path.Combine(Repo.NewDataDir(), "tables.txt");
        // An extra lottery drawn at 00:00 is appended; it has already passed today, so it is
        // missing from today's list.
        File.WriteAllText(tables, File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"))
            + "loterias|9|MADRUGADA 00:00|1|1|1|1|1|1|1|00|00|0|10\n");
        using var host = new LotteryHost("--tables", tables);
        using var device = SalePage(Repo.NewDataDir());
        Numbers(device, "MILHAR", "1", "1234");
        device.Tap("[button] OK");
        device.KeyIn("100");
        var screen = device.Tap("[button] CONCLUIR");
        Assert.Contains("== LoteriaJogoPage", screen);
        Assert.DoesNotContain("MADRUGADA 00:00", screen);
        // Tomorrow's date brings it back.
        Assert.Contains("[button] MADRUGADA 00:00", SetDate(device, DateTime.Today.AddDays(1)));
    }

    [Fact]
    public void FifthLotteryIsRefusedAndTheSaleGoesWithFour()
    {
        using var host = new LotteryHost();
        using var device = SalePage(Repo.NewDataDir());
        Numbers(device, "MILHAR", "1", "1234");
        device.Tap("[button] OK");
        device.KeyIn("100");
        device.Tap("[button] CONCLUIR");
        SetDate(device, Next(DayOfWeek.Wednesday));
        // Four lotteries reach the limit; the fifth tap is refused, and the sale goes out with
        // codes 01 to 04.
        foreach (var lottery in new[] { "MATUTINA 09:20", "PTM 11:20", "PT 14:20", "PTV 16:20" })
            device.Tap($"[button] {lottery}");
        Assert.Contains("* snackbar [RED] Quantidade máxima de loterias atingida", device.Tap("[button] PTN 18:20"));
        Assert.Contains("== ImprimirPage", device.Tap("[button] CONCLUIR"));
        Assert.Contains(host.Lines(), l => l.StartsWith("SALE NSU") && l.Contains("lotteries 01020304 "));
    }
}
