/*
 * Checks cash movements from the CAIXA menu on a seller terminal and on a collector terminal. Each
 * test reads the one REQ line marked 3=230000 from the host's output and the cash| lines the host
 * writes to its state file. LoggedIn rewrites the shipped tables so that pos_config Collector is 0
 * or 1, starts the host on them and logs the terminal in. CashTypes then saves collector 42 at
 * maintenance when on a collector terminal, pairs the printer and opens the cash types.
 */
using AndroidHost;

namespace MelsaBex.Tests;

/// <summary>A cash movement from the main menu's CAIXA: the type, the collector's login on a collector terminal, the amount, the receipt.</summary>
[Collection("device")]
public class CashTests : IDisposable
{
    readonly string dir = Repo.NewDataDir();
    readonly string hostDir = Repo.NewDataDir();
    /// <summary>
    /// Set by LoggedIn rather than a constructor, so both stay null if a test fails before it;
    /// Dispose checks for that.
    /// </summary>
    LotteryHost host;
    AndroidDevice device;

    public void Dispose()
    {
        device?.Dispose();
        host?.Dispose();
    }

    /// <summary>
    /// A terminal set up (a collector terminal: pos_config Collector 1, its collector 00042 saved in maintenance),
    /// logged in, with the ESC/POS printer paired, on the cash types.
    /// </summary>
    string CashTypes(bool collector)
    {
        LoggedIn(collector);
        device.Tap("[button] MANUTENCAO");
        if (collector)
            Assert.Contains("== ManutencaoMenuPage", device.KeyIn("42"));
        device.Tap("[button] IMPRESSORA");
        device.Tap("[item] Escpos (Golink, Sunmi, Gertec e outros POS)");
        Assert.Contains("== MainMenu", device.Tap("[item] MPT-II | 00:11:22:33:44:55"));
        return device.Tap("[button] CAIXA");
    }

    /// <summary>A terminal set up (a collector terminal: pos_config Collector 1) and logged in.</summary>
    void LoggedIn(bool collector)
    {
        var tables = Path.Combine(hostDir, "tables.txt");
        // Only the Collector row is rewritten; the rest of the shipped tables stay as they are.
        File.WriteAllText(tables, File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"))
            .Replace("pos_config|Collector|0", $"pos_config|Collector|{(collector ? 1 : 0)}"));
        host = new LotteryHost("--data", hostDir, "--tables", tables);
        device = DeviceScreen.SetUp(dir);
        device.KeyIn("1234");
    }

    /// <summary>Taps digits on the page's keypad (no OK).</summary>
    void Digits(string digits)
    {
        foreach (var d in digits)
            device.Tap($"[button] {d}");
    }

    /// <summary>The collector's code and password on LancamentoCaixaPage (each field cleared first), then OK.</summary>
    string Collector(string code, string password)
    {
        // Ant. and Prox. move between the code and password fields, and cancel clears the current
        // field, so digits left from an earlier attempt are not added to.
        device.Tap("[button] Ant.");
        device.Tap("[button] cancel");
        Digits(code);
        device.Tap("[button] Prox.");
        device.Tap("[button] cancel");
        Digits(password);
        return device.Tap("[button] OK");
    }

    /// <summary>
    /// Assert.Single also checks that exactly one cash request reached the host.
    /// </summary>
    string CashRequest() => Assert.Single(host.Lines(), l => l.StartsWith("REQ") && l.Contains(" 3=230000 "));

    string[] HostMoves() => File.ReadLines(Path.Combine(hostDir, "lotteryhost-state.txt")).Where(l => l.StartsWith("cash|")).ToArray();

    [Fact]
    public void SellerTerminalSendsTheMovementAndPrintsItsReceipt()
    {
        var screen = CashTypes(false);
        Assert.Contains("[button] COBRANCA DEVE", screen);
        Assert.Contains("== ConfigLancPage", device.Tap("[button] SAIDA"));
        Digits("1250");
        // Digits are cents: 1250 shows as R$ 12,50 and is sent as 000000001250.
        Assert.Contains("[entry] R$ 12,50", device.Screen());
        Assert.Contains("== ImprimirPage", device.Tap("[button] OK"));
        screen = device.Tap("[button] IMPRIMIR");
        Assert.Matches(@"print: ESC/POS .*image .* -> printer/escpos-.*\.png", screen);
        Assert.Contains("== CaixaMenuPage", screen);

        var request = CashRequest();
        Assert.Contains(" 4=000000001250 ", request);
        Assert.Contains(" 42=100000000000001 ", request);
        Assert.EndsWith(" 61=02          0", request);
        // The host's cash line records type 02, 1250 cents, 100000000000001 and an empty last
        // field.
        Assert.Matches(@"^cash\|\d{6}\|\w+\|\d{12}\|02\|1250\|100000000000001\|$", Assert.Single(HostMoves()));
    }

    [Fact]
    public void CollectorTerminalAsksTheCollectorAndTheSellerAndSendsThem()
    {
        CashTypes(true);
        Assert.Contains("== LancamentoCaixaPage", device.Tap("[button] COBRANCA"));
        Assert.Contains("== ConfigCollectorPage", Collector("42", "1234"));
        // OK with no seller typed is refused; the seller 123 then entered appears zero-padded to
        // 15 digits in the request's 42 field.
        Assert.Contains("* snackbar [RED] VENDEDOR INVALIDO", device.Tap("[button] OK"));
        var screen = device.KeyIn("123");
        Assert.Contains("== ConfigLancPage", screen);
        Assert.Contains("CODIGO DO COBRADOR: 00042 / CODIGO DO VENDEDOR: 123", screen);
        Assert.Contains("== ImprimirPage", device.KeyIn("5000"));
        Assert.Contains("== CaixaMenuPage", device.Tap("[button] IMPRIMIR"));

        var request = CashRequest();
        Assert.Contains(" 4=000000005000 ", request);
        Assert.Contains(" 42=000000000000123 ", request);
        Assert.Contains(" 44=000042 ", request);
        // The collector code 00042 and password 1234 appear in the request's last field. The
        // host's cash line ends with the seller and the collector.
        Assert.EndsWith(" 61=03 0004212341", request);
        Assert.EndsWith("|03|5000|000000000000123|00042", Assert.Single(HostMoves()));
    }

    [Fact]
    public void AWrongCollectorIsRefusedOnTheTerminalAndAWrongPasswordByTheHost()
    {
        CashTypes(true);
        device.Tap("[button] ENTRADA");
        // Code 43 does not match the saved 42, so the terminal refuses it itself. The right code
        // with the wrong password 4321 passes here and is refused by the host only after the
        // amount is sent.
        var screen = Collector("43", "1234");
        Assert.Contains("* snackbar [RED] COBRADOR OU SENHA INCORRETOS", screen);
        Assert.Contains("== LancamentoCaixaPage", screen);
        Collector("42", "4321");
        device.KeyIn("123");
        screen = device.KeyIn("5000");
        Assert.Contains("* snackbar [RED] COBRADOR INVALIDO", screen);
        Assert.Contains("== ConfigLancPage", screen);
        // The refused request did go out, carrying 4321, and the host recorded no movement.
        Assert.EndsWith(" 61=01 0004243211", CashRequest());
        Assert.Empty(HostMoves());
    }

    [Fact]
    public void AnEmptyAmountIsRefusedAndNothingIsSent()
    {
        CashTypes(false);
        device.Tap("[button] ENTRADA");
        var screen = device.Tap("[button] OK");
        Assert.Contains("* snackbar [RED] DIGITE UM VALOR VALIDO", screen);
        Assert.Contains("== ConfigLancPage", screen);
        // No request marked 3=230000 reached the host.
        Assert.DoesNotContain(host.Lines(), l => l.Contains(" 3=230000 "));
    }

    [Fact]
    public void CollectorTerminalWithNoCollectorSavedYetStillSendsItsTransactions()
    {
        // LoggedIn without CashTypes leaves no collector saved, yet the card activation still goes
        // out, carrying 44=000000.
        LoggedIn(true);
        device.Tap("[button] CARTOES");
        device.Tap("[button] ATIVAR CARTAO");
        device.KeyIn("5550001");
        Assert.DoesNotContain("* snackbar [RED]", device.KeyIn("1234"));
        Assert.Contains(host.Lines(), l => l.StartsWith("REQ") && l.Contains(" 3=610000 ") && l.Contains(" 44=000000 "));
    }
}
