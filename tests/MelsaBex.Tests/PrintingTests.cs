/*
 * Drives the terminal's printer settings through the device screen and checks what each print
 * driver leaves in the data directory's printer and cache folders. PrinterModelPage sets up and
 * logs in while a LotteryHost runs, then opens the printer model list; EscPosConnected builds on
 * it by picking the ESC/POS model and the bonded printer. Print draws one fixed ticket and hands
 * it to the registered IPrinterService on the UI dispatcher, blocking until it returns. The tests
 * then read the files the drivers wrote, or the snackbars on the screen dump.
 */
using AndroidHost;
using MelsaBex.Services;
using SkiaSharp;

namespace MelsaBex.Tests;

/// <summary>The printer: choosing the model and the paired printer, and a ticket printed through each driver.</summary>
[Collection("device")]
public class PrintingTests
{
    /// <summary>
    /// The snackbar line that marks a finished connection; it shows on the screen dump that the
    /// last pairing tap returns.
    /// </summary>
    const string Connected = "* snackbar [GREEN] IMPRESSORA CONECTADA COM SUCESSO";
    const string EscPosModel = "[item] Escpos (Golink, Sunmi, Gertec e outros POS)";
    /// <summary>
    /// The bonded printer as the list shows it, a name and an address after a bar; the address part
    /// is what the config must keep.
    /// </summary>
    const string BondedPrinter = "[item] MPT-II | 00:11:22:33:44:55";

    /// <summary>A set-up terminal, logged in, on the printer model page of the maintenance menu.</summary>
    static AndroidDevice PrinterModelPage(string dir)
    {
        AndroidDevice device;
        // The host is needed only for set-up and login; the block disposes it before the menu
        // taps, so those run with no host.
        using (new LotteryHost())
        {
            device = DeviceScreen.SetUp(dir);
            device.KeyIn("1234");
        }
        device.Tap("[button] MANUTENCAO");
        // Tap returns the screen dump, and each page shows as a line starting with "== " and its
        // name.
        Assert.Contains("== SelecionarImpressoraPage", device.Tap("[button] IMPRESSORA"));
        return device;
    }

    /// <summary>The ESC/POS model with the bonded printer connected, back on the main menu.</summary>
    static AndroidDevice EscPosConnected(string dir)
    {
        var device = PrinterModelPage(dir);
        device.Tap(EscPosModel);
        Assert.Contains(Connected, device.Tap(BondedPrinter));
        return device;
    }

    /// <summary>
    /// A ticket as the preview page draws it: 576 wide on a 1200-row canvas, text down to row 400 (one line in
    /// red); the bar at row 1000 lies below the crop (400 + 150) and must never be printed.
    /// </summary>
    static SKBitmap Ticket()
    {
        // The canvas is 576 wide, the width the vendor driver keeps unscaled; bars at rows 20, 200
        // (red) and 340 stand for text, and the bar at row 1000 lies under the 550-row crop.
        var bmp = new SKBitmap(576, 1200);
        using var canvas = new SKCanvas(bmp);
        canvas.Clear(SKColors.White);
        using var ink = new SKPaint { Color = SKColors.Black };
        canvas.DrawRect(20, 20, 536, 60, ink);
        canvas.DrawRect(20, 340, 300, 60, ink);
        using var red = new SKPaint { Color = SKColors.Red };
        canvas.DrawRect(20, 200, 536, 60, red);
        canvas.DrawRect(0, 1000, 576, 20, ink);
        return bmp;
    }

    /// <summary>ProcessPrint as the preview page calls it, on the UI thread; its result.</summary>
    static bool Print(int copies)
    {
        using var ticket = Ticket();
        // DispatchAsync runs ProcessPrint on the UI thread; GetResult blocks the test thread until
        // it is done, so the driver's files exist when Print returns.
        return Application.Current!.Dispatcher.DispatchAsync(() =>
            DependencyService.Get<IPrinterService>().ProcessPrint(ticket, 1200, 400, 2, copies)).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Sorted by full path, so indexing and Last() follow the names the drivers give their files.
    /// </summary>
    static string[] PrinterFiles(string dir, string pattern) =>
        Directory.GetFiles(Path.Combine(dir, "printer"), pattern).OrderBy(f => f).ToArray();

    /// <summary>
    /// True when any pixel has red below 128, a dark pixel; a blank picture has none, and pure red
    /// pixels (red 255) do not count either.
    /// </summary>
    static bool Inked(string png)
    {
        using var bmp = SKBitmap.Decode(png);
        return bmp.Pixels.Any(p => p.Red < 128);
    }

    [Fact]
    public void PrinterJobConnectsThePairedPrinterAndSavesIt()
    {
        var dir = Repo.NewDataDir();
        using var device = PrinterModelPage(dir);
        var screen = device.Tap(EscPosModel);
        Assert.Contains("== ImpressoraPage", screen);

        screen = device.Tap(BondedPrinter);
        Assert.Contains(Connected, screen);
        Assert.Contains("== MainMenu", screen);
        // Connecting writes one file holding only ESC @, the two-byte ESC/POS initialise command.
        Assert.Equal(new byte[] { 0x1B, 0x40 }, File.ReadAllBytes(Assert.Single(PrinterFiles(dir, "escpos-*.bin"))));
        Assert.True(App.isPrinterPaired);
        var saved = new Model.ConfigModel().Get();
        Assert.Equal(Model.ConfigModel.PrinterModelDevice.ESCPOS, saved.ModelDevice);
        Assert.Equal("00:11:22:33:44:55", saved.BondedDeviceAddress);
    }

    [Fact]
    public void EscPosPrintReconnectsTheSavedPrinterAndSendsTheCroppedTicketForEachCopy()
    {
        var dir = Repo.NewDataDir();
        // Pairing happens in one process; a new AndroidDevice on the same dir keeps only the saved
        // config, so Print has to reconnect from it.
        EscPosConnected(dir).Dispose();
        using var device = new AndroidDevice(dir);      // a new app process: no live connection

        Assert.True(Print(2));
        var bytes = File.ReadAllBytes(PrinterFiles(dir, "escpos-*.bin").Last());
        // ESC @ and then GS v 0, the raster image header, whose width of 48 bytes is 48 × 8 = 384
        // dots, the width the picture is checked to have.
        Assert.Equal(new byte[] { 0x1B, 0x40, 0x1D, 0x76, 0x30, 0x00, 48, 0 }, bytes[..8]);
        // GS V B, the cut command, must occur once per copy; the range stops three short so that i
        // + 2 stays inside the array.
        Assert.Equal(2, Enumerable.Range(0, bytes.Length - 3).Count(i => bytes[i] == 0x1D && bytes[i + 1] == 0x56 && bytes[i + 2] == 0x42));
        var pictures = PrinterFiles(dir, "escpos-*.png");
        Assert.Equal(2, pictures.Length);
        using var first = SKBitmap.Decode(pictures[0]);
        Assert.Equal(384, first.Width);
        // The 576-wide ticket is scaled by 384 / 576 = 2/3, so the 550-row crop gives about 366
        // rows, while a printed bar at row 1000 would push the height past 666.
        Assert.True(first.Height < 1000 * 2 / 3, "the bar below the crop was printed");
    }

    [Fact]
    public void PositivoConnectsItsBuiltInPrinterAndPrintsEachCopyThroughTheService()
    {
        var dir = Repo.NewDataDir();
        using var device = PrinterModelPage(dir);
        var screen = device.Tap("[item] Positivo (L300 / L400)");
        // The built-in printer connects through a bound service, so the snackbar may come late;
        // the loop waits at most 20 × 0.5 s.
        for (var i = 0; i < 20 && !screen.Contains(Connected); i++)
            screen = device.Input("wait 0.5");
        Assert.Contains(Connected, screen);
        Assert.Contains("bind service", File.ReadAllText(Path.Combine(dir, "device.log")));

        Assert.True(Print(2));
        // Only pictures with dark pixels count as tickets, and two copies must leave exactly two.
        var tickets = PrinterFiles(dir, "xcheng-*.png").Where(Inked).ToArray();
        Assert.Equal(2, tickets.Length);
        using var bmp = SKBitmap.Decode(tickets[0]);
        // 384 × 366 is the 550-row crop scaled by 2/3: 550 × 2 / 3 = 366.
        Assert.Equal((384, 366), (bmp.Width, bmp.Height));
        // A grey or black-and-white pixel has equal red and blue; the ticket's red line, which has
        // red 255 and blue 0, must not come through as red.
        Assert.False(bmp.Pixels.Any(p => p.Red != p.Blue), "a colour was printed as it is, not in black or white");
    }

    [Fact]
    public void VendorModelPicksThePairedPrinterAndItsClassPrintsTheTicketFileForEachCopy()
    {
        var dir = Repo.NewDataDir();
        using var device = PrinterModelPage(dir);
        Assert.Contains("== ImpressoraPage", device.Tap("[item] Pax (A910, A920)"));
        var screen = device.Tap(BondedPrinter);
        Assert.Contains(Connected, screen);
        Assert.Contains("== MainMenu", screen);

        Assert.True(Print(3));
        var copies = PrinterFiles(dir, "PaxMainActivity-*.png");
        Assert.Equal(3, copies.Length);
        using (var bmp = SKBitmap.Decode(copies[0]))
            Assert.Equal((576, 550), (bmp.Width, bmp.Height));
        // The picture handed to the vendor class stays in the cache folder as one ticket_*.png
        // until the next print.
        var cached = Assert.Single(Directory.GetFiles(Path.Combine(dir, "cache"), "ticket_*.png"));

        Assert.True(Print(1));                           // the file of the previous print is removed first
        Assert.DoesNotContain(cached, Directory.GetFiles(Path.Combine(dir, "cache")));
        // After the second print exactly one ticket file is left, the new one.
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "cache"), "ticket_*.png"));
    }

    [Fact]
    public void VendorPrintThatFailsIsReportedAsFailed()
    {
        var dir = Repo.NewDataDir();
        using var device = PrinterModelPage(dir);
        device.Tap("[item] Arny (O1, AR-SP5)");
        device.Tap(BondedPrinter);
        // An empty paper-out file in the printer folder is what the test writes before printing;
        // with it, Print has to return false and no picture may be written.
        File.WriteAllText(Path.Combine(dir, "printer", "paper-out"), "");

        Assert.False(Print(1));
        Assert.Contains("* snackbar [GREY] ERRO NA IMPRESSAO", device.Screen());
        Assert.Empty(PrinterFiles(dir, "ArnyMainActivity-*.png"));
    }

    [Fact]
    public void CachedTicketsAreRemovedWhenTheAppStarts()
    {
        var dir = Repo.NewDataDir();
        var cache = Directory.CreateDirectory(Path.Combine(dir, "cache")).FullName;
        // Two cached tickets, a PDF and a PNG, beside an unrelated file; after start-up the
        // tickets must be gone and the other file kept.
        File.WriteAllText(Path.Combine(cache, "Ticket-250101120000.pdf"), "");
        File.WriteAllText(Path.Combine(cache, "ticket_638000000000000000.png"), "");
        File.WriteAllText(Path.Combine(cache, "other.txt"), "");

        using var device = new AndroidDevice(dir);
        // The wait gives the start-up clean-up time to run before the folder is listed.
        device.Input("wait 0.5");
        Assert.Equal(new[] { "other.txt" }, Directory.GetFiles(cache).Select(Path.GetFileName));
    }

    [Fact]
    public void PrintWithThePrinterOffAsksToReconnectAndFails()
    {
        var dir = Repo.NewDataDir();
        EscPosConnected(dir).Dispose();
        using var device = new AndroidDevice(dir);
        // The marker is written after the restart, so the reconnect from the saved config meets a
        // printer that fails.
        File.WriteAllText(Path.Combine(dir, "printer", "paper-out"), "");

        Assert.False(Print(1));
        var screen = device.Screen();
        Assert.Contains("* snackbar [GREY] Reconectando a impressora...", screen);
        Assert.Contains("* snackbar [GREY] Conecte a impressora", screen);
        Assert.Empty(PrinterFiles(dir, "escpos-*.png"));
    }
}
