/*
 * Walks the report menu on a logged-in terminal against a LotteryHost and checks three things: the
 * requests the host logs, the report text the preview drew, and the pictures in the printer
 * folder. Sell first creates tickets, so there is something to report. SetDate fills the date
 * picker it finds on the screen dump. Report reads the static Buffer of the shared frame type
 * through reflection. The host's log is read with Lines() and matched by prefixes such as REQ
 * 0500, REPORT, SALE NSU and RSP 0210.
 */
using System.Text.RegularExpressions;
using AndroidHost;

namespace MelsaBex.Tests;

/// <summary>Reports: from the main menu's RELATORIOS to the printed copies of the host's report text.</summary>
[Collection("device")]
public class ReportTests
{
    /// <summary>The next date after today that falls on this weekday.</summary>
    static DateTime Next(DayOfWeek day)
    {
        // Counting starts at tomorrow, so today never counts; run on a Wednesday, Next(Wednesday)
        // gives the Wednesday a week later.
        var date = DateTime.Today.AddDays(1);
        while (date.DayOfWeek != day) date = date.AddDays(1);
        return date;
    }

    static string SetDate(AndroidDevice device, DateTime date)
    {
        // The screen dump numbers its controls; the regex takes the number in front of the first
        // [date] line, and the date command addresses the control by that number.
        var picker = Regex.Match(device.Screen(), @"^\s*(\d+) \[date\]", RegexOptions.Multiline).Groups[1].Value;
        return device.Input($"date {picker} {date:yyyy-MM-dd}");
    }

    /// <summary>Sells and prints a ticket of one MILHAR 1ao5 game on random numbers, R$ 10,00; back on the main menu.</summary>
    static void Sell(AndroidDevice device, DateTime draw, int numbers, params string[] lotteries)
    {
        device.Tap("[button] JOGOS");
        device.Tap("[button] EMISSAO DE PULE");
        device.Tap("[button] MILHAR");
        device.KeyIn("15");
        // Each random tap adds one number, so the game gets as many numbers as the numbers
        // argument.
        for (var i = 0; i < numbers; i++)
            device.Tap("[button] random");
        device.Tap("[button] OK");
        // Amounts are typed in cents: 1000 is R$ 10,00.
        device.KeyIn("1000");
        device.Tap("[button] CONCLUIR");
        SetDate(device, draw);
        foreach (var lottery in lotteries)
            device.Tap($"[button] {lottery}");
        device.Tap("[button] CONCLUIR");
        // Printing returns to the games menu, and back leaves it for the main menu, where the next
        // Sell or RELATORIOS starts.
        Assert.Contains("== JogosMenuPage", device.Tap("[button] IMPRIMIR"));
        device.Input("back");
    }

    /// <summary>The report text the preview drew (frame.Buffer).</summary>
    static string Report() =>
        (string)typeof(App).Assembly.GetType("MelsaBex.Shared.frame")!.GetProperty("Buffer")!.GetValue(null)!;

    /// <summary>
    /// Every ticket and report copy printed through ESC/POS leaves one picture here.
    /// </summary>
    static string[] Printed(string dir) => Directory.GetFiles(Path.Combine(dir, "printer"), "escpos-*.png");

    [Fact]
    public void LeafOfTheDrawDateComesInPartsAndTwoCopiesArePrinted()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        using var device = DeviceScreen.WithPrinter(dir);
        var draw = Next(DayOfWeek.Wednesday);
        Sell(device, draw, 10, "PT 14:20", "PTV 16:20");
        Sell(device, draw, 10, "PT 14:20", "PTV 16:20");
        // The NSU is the third space-separated word of each SALE NSU line; two sales give two
        // NSUs.
        var nsus = host.Lines().Where(l => l.StartsWith("SALE NSU")).Select(l => l.Split(' ')[2]).ToArray();
        // Pictures printed so far, so the report's two copies can be counted on top of them.
        var tickets = Printed(dir).Length;

        Assert.Contains("== RelatoriosPage: RELATÓRIOS", device.Tap("[button] RELATORIOS"));
        var screen = device.Tap("[button] FOLHINHA");
        Assert.Contains("[date]", screen);
        SetDate(device, draw);
        screen = device.Tap("[button] CONCLUIR");
        Assert.Contains("== modal ReportsCopyQtyModal", screen);
        Assert.Contains("Quantidade de cópias (máximo 10)", screen);
        screen = device.KeyIn("2");
        Assert.Contains("== ImprimirPage", screen);
        // The leaf is asked for with processing code 530000 and field 14 holding the draw date as
        // yyMMdd. The host answers with more to follow, and the terminal asks again with 530001.
        Assert.Contains(host.Lines(), l => l.StartsWith("REQ 0500") && l.Contains("3=530000") && l.Contains($"14={draw:yyMMdd}"));
        Assert.Contains(host.Lines(), l => l.StartsWith("REPORT 530000") && l.EndsWith("more follows"));
        Assert.Contains(host.Lines(), l => l.StartsWith("REQ 0500") && l.Contains("3=530001"));
        var report = Report();
        Assert.StartsWith($"FOLHINHA\n{draw:dd/MM/yyyy}\n", report);
        Assert.All(nsus, nsu => Assert.Equal(2, Regex.Matches(report, $"PULE {nsu}\n").Count));
        // 40 = 2 sales × 10 numbers × 2 lotteries, each game line at R$ 10,00.
        Assert.Equal(40, Regex.Matches(report, @"^\d{4} MILHAR 1ao5 R\$ 10,00$", RegexOptions.Multiline).Count);

        screen = device.Tap("[button] IMPRIMIR");
        Assert.Contains("== RelatoriosPage", screen);
        // Two copies add exactly two pictures to those of the sold tickets.
        Assert.Equal(tickets + 2, Printed(dir).Length);
    }

    [Fact]
    public void CopiesOutsideOneToTheMostAreRefusedAndNothingIsSent()
    {
        using var host = new LotteryHost();
        using var device = DeviceScreen.SetUp(Repo.NewDataDir());
        device.KeyIn("1234");
        device.Tap("[button] RELATORIOS");
        // FECHAMENTO goes straight to the copy count, with no date page.
        Assert.Contains("== modal ReportsCopyQtyModal", device.Tap("[button] FECHAMENTO"));
        // Both 0 and 11 are refused on the terminal before any request is sent; cancel is tapped
        // before each new entry.
        Assert.Contains("* snackbar [RED] Verifique a quantidade informada", device.KeyIn("0"));
        device.Tap("[button] cancel");
        var screen = device.KeyIn("11");
        Assert.Contains("* snackbar [RED] Quantidade máxima de cópias excedida", screen);
        Assert.Contains("== modal ReportsCopyQtyModal", screen);
        Assert.DoesNotContain(host.Lines(), l => l.StartsWith("REQ 0500"));
        device.Tap("[button] cancel");
        // 10, the stated maximum, is accepted and sends the report with processing code 540000.
        Assert.Contains("== ImprimirPage", device.KeyIn("10"));
        Assert.Contains(host.Lines(), l => l.StartsWith("REQ 0500") && l.Contains("3=540000"));
    }

    [Fact]
    public void WinnersTicketWithHoldPrizeSendsItsNsuAndSecurityCodeTypedOrReadFromItsQrCode()
    {
        var tables = Path.Combine(Repo.NewDataDir(), "tables.txt");
        // A copy of the host's tables with HoldPrize switched from 0 to 1, given with --tables to
        // a host for this test only.
        File.WriteAllText(tables, File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"))
            .Replace("pos_config|HoldPrize|0", "pos_config|HoldPrize|1"));
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost("--tables", tables);
        using var device = DeviceScreen.WithPrinter(dir);
        var draw = Next(DayOfWeek.Wednesday);
        Sell(device, draw, 1, "PT 14:20");
        // Printed is not sorted, so Order() puts the paths in order first; the last picture is
        // taken as the ticket just sold, and it is scanned later as the QR image.
        var ticket = Printed(dir).Order().Last();
        var nsu = Regex.Match(host.Lines().Single(l => l.StartsWith("SALE NSU")), @"SALE NSU (\d{6})").Groups[1].Value;
        // Field 62 of the sale reply, 12 digits, must turn up again inside field 56 of the QR
        // request.
        var sold = Regex.Match(host.Lines().Single(l => l.StartsWith("RSP 0210")), @" 62=(\d{12})").Groups[1].Value;

        // Typed: the NSU and a security code that is not the ticket's.
        device.Tap("[button] RELATORIOS");
        var screen = device.Tap("[button] PULE PREMIADA");
        // Entries are addressed by the number the screen dump gives them.
        device.Input($"type {DeviceScreen.Number(screen, "[entry] (NSU)")} {nsu}");
        device.Input($"type {DeviceScreen.Number(screen, "[entry] (Código de segurança)")} 123");
        device.Tap("[button] CONCLUIR");
        screen = device.KeyIn("1");
        Assert.Contains("* snackbar [RED] CODIGO DE SEGURANCA INVALIDO", screen);
        Assert.Contains("== RelatoriosPage", screen);
        // The typed code 123 goes out as 01230000 in field 56, with the NSU in field 11.
        Assert.Contains(host.Lines(), l => l.StartsWith("REQ 0500") && l.Contains($" 11={nsu} ") && l.Contains(" 56=01230000"));

        // Its QR code: the NSU, the TerminalId and the sale's date and time.
        Assert.Contains("== dialog QrcodePage", device.Tap("[button] QR CODE"));
        // Scanning the printed ticket fills the request and skips straight to the copy count.
        Assert.Contains("== modal ReportsCopyQtyModal", device.Input("scan " + ticket));
        Assert.Contains("== ImprimirPage", device.KeyIn("1"));
        var request = host.Lines().Last(l => l.StartsWith("REQ 0500"));
        Assert.Contains(" 3=570000 ", request);
        Assert.Contains($" 11={nsu} ", request);
        Assert.Contains($" 14={draw:yyMMdd} ", request);
        // Field 56 read from the QR is a 0, eight digits, the 12 digits from the sale reply, and
        // then zeros.
        Assert.Matches($@" 56=0\d{{8}}{sold}0+ ", request);
        Assert.Contains($"PULE {nsu}\nSORTEIO {draw:dd/MM/yyyy}\nPT 14:20\nTOTAL R$ 10,00\nNAO PREMIADA\n", Report());
    }
}
