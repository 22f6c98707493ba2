/*
 * Exercises the cards menu against a LotteryHost whose state file lives in hostDir, checking both
 * the snackbar the terminal shows and the card line the host writes. The constructor gives each
 * test a fresh host and a freshly set-up terminal, logged in with 1234 and sitting on the cards
 * menu. Dispose closes the device before stopping the host. Card walks one menu entry through its
 * keypad pages, and HostCard reads the card's password and balance in cents back from the host's
 * file.
 */
using AndroidHost;

namespace MelsaBex.Tests;

/// <summary>A player's card from the cards menu: activation, recharge, redemption and password change.</summary>
[Collection("device")]
public class CardTests : IDisposable
{
    readonly string hostDir = Repo.NewDataDir();
    readonly LotteryHost host;
    readonly AndroidDevice device;

    public CardTests()
    {
        // The host is started before SetUp, which keys in the initial code against it and waits
        // for the password keyboard.
        host = new LotteryHost("--data", hostDir);
        device = DeviceScreen.SetUp(Repo.NewDataDir());
        device.KeyIn("1234");
        device.Tap("[button] CARTOES");
    }

    public void Dispose()
    {
        device.Dispose();
        host.Dispose();
    }

    /// <summary>A cards menu entry with the card number, its password and then the amount or new password.</summary>
    string Card(string entry, string number, string pass, string then = null)
    {
        device.Tap($"[button] {entry}");
        device.KeyIn(number);
        var screen = device.KeyIn(pass);
        // With no then, the screen after the password is returned, which is how activation ends.
        // An empty then presses OK with nothing typed.
        return then == null ? screen : device.KeyIn(then);
    }

    /// <summary>The card as the host keeps it: "password|balance in cents".</summary>
    string HostCard(string number) =>
        File.ReadLines(Path.Combine(hostDir, "lotteryhost-state.txt")).Single(l => l.StartsWith($"card|{number}|"))[$"card|{number}|".Length..];

    [Fact]
    public void ActivationGivesTheCardItsPasswordAndAnEmptyBalance()
    {
        // Recharging a card that is not yet activated is refused; the three backs return to the
        // cards menu.
        Assert.Contains("* snackbar [RED] CARTAO INVALIDO", Card("RECARREGAR CARTAO", "5550001", "1234", "100"));
        device.Input("back");
        device.Input("back");
        device.Input("back");
        // A two-digit password is refused; cancel clears the field so that 1234 can be keyed in
        // afresh.
        Assert.Contains("* snackbar [RED] SENHA DEVE TER 4 DIGITOS", Card("ATIVAR CARTAO", "5550001", "12"));
        device.Tap("[button] cancel");
        var screen = device.KeyIn("1234");
        Assert.Contains("* snackbar [GREEN] CARTAO ATIVADO COM SUCESSO", screen);
        Assert.Contains("== CartoesMenuPage", screen);
        // Activation leaves a balance of 0 cents.
        Assert.Equal("1234|0", HostCard("5550001"));
    }

    [Fact]
    public void RechargeAddsTheAmountAndShowsTheBalance()
    {
        Card("ATIVAR CARTAO", "5550001", "1234");
        // The empty amount is refused and the page stays open, so the next KeyIn enters 2500 in
        // the same field: 2500 cents shows as R$ 25,00.
        Assert.Contains("* snackbar [RED] DIGITE UM VALOR VALIDO", Card("RECARREGAR CARTAO", "5550001", "1234", ""));
        var screen = device.KeyIn("2500");
        Assert.Contains("* snackbar [GREEN] CARTAO RECARREGADO COM SUCESSO - SALDO ATUAL: R$ 25,00", screen);
        Assert.Contains("== CartoesMenuPage", screen);
        Assert.Equal("1234|2500", HostCard("5550001"));
    }

    [Fact]
    public void RedemptionTakesTheAmountFromTheBalance()
    {
        Card("ATIVAR CARTAO", "5550001", "1234");
        Card("RECARREGAR CARTAO", "5550001", "1234", "3000");
        var screen = Card("RESGATE", "5550001", "1234", "1250");
        // 3000 − 1250 = 1750 cents, shown as R$ 17,50.
        Assert.Contains("* snackbar [GREEN] DESCARGA REALIZADA COM SUCESSO - SALDO ATUAL: R$ 17,50", screen);
        Assert.Equal("1234|1750", HostCard("5550001"));
    }

    [Fact]
    public void PasswordChangeGivesTheCardTheNewPassword()
    {
        Card("ATIVAR CARTAO", "5550001", "1234");
        var screen = Card("TROCAR SENHA", "5550001", "1234", "4321");
        Assert.Contains("* snackbar [GREEN] SENHA ALTERADA COM SUCESSO", screen);
        Assert.Contains("== CartoesMenuPage", screen);
        Assert.Equal("4321|0", HostCard("5550001"));
    }

    [Fact]
    public void RedemptionPastTheBalanceIsRefusedAndTheBalanceStays()
    {
        Card("ATIVAR CARTAO", "5550001", "1234");
        Card("RECARREGAR CARTAO", "5550001", "1234", "1000");
        // One cent over the 1000 balance is refused, the amount page stays open and the host's
        // balance is unchanged.
        var screen = Card("RESGATE", "5550001", "1234", "1001");
        Assert.Contains("* snackbar [RED] SALDO INSUFICIENTE", screen);
        Assert.Contains("== CartaoValorRecargaPage", screen);
        Assert.Equal("1234|1000", HostCard("5550001"));
    }
}
