/*
 * Drives the maintenance menu and host-driven operations, often stopping one LotteryHost and
 * starting another with altered tables or options, since every host listens on the same port.
 * Tables writes a changed copy of the shipped tables. LoggedIn sets up and logs in a terminal
 * under a short-lived host and leaves it on the maintenance menu with no host running. Several
 * tests read the app's static state directly, such as App.msg and
 * SocketConnection.FORCE_OPERATION_AUX, to see what an init or forced operation changed.
 */
using AndroidHost;
using MelsaBex.Model;
using MelsaBex.Services.Connection;

namespace MelsaBex.Tests;

/// <summary>The maintenance menu, the host-forced operations and the app update.</summary>
[Collection("device")]
public class MaintenanceTests
{
    static string Tables(Func<string, string> change)
    {
        var file = Path.Combine(Repo.NewDataDir(), "tables.txt");
        File.WriteAllText(file, change(File.ReadAllText(Path.Combine(Repo.Root, "stubs", "LotteryHost", "tables.txt"))));
        return file;
    }

    static AndroidDevice LoggedIn()
    {
        AndroidDevice device;
        // The host stops once login is done, so each test can start its own host with other
        // options on the same port.
        using (new LotteryHost())
        {
            device = DeviceScreen.SetUp(Repo.NewDataDir());
            device.KeyIn("1234");
        }
        device.Tap("[button] MANUTENCAO");
        return device;
    }

    [Fact]
    public void InitFromTheMenuReplacesTheTablesTheHostChanged()
    {
        using var device = LoggedIn();
        using var host = new LotteryHost("--tables", Tables(t => t.Replace("mensagens|400|JOGOS", "mensagens|400|APOSTAS")));
        var screen = device.Tap("[button] INICIALIZACAO");
        Assert.Contains("* snackbar [GREEN]", screen);
        // The changed 400 message now reads APOSTAS in the app's message table.
        Assert.Equal("APOSTAS", App.msg[App.EnumOf(App.MSGS.JOGOS)]);
    }

    [Fact]
    public void InitBrokenInItsSecondPartKeepsTheEarlierTables()
    {
        using var device = LoggedIn();
        // Lottery descriptions are read before the init so the comparison below shows that none
        // were replaced.
        var before = new LoteriasModel().GetAll().Select(l => l.Desc).ToList();
        // MATUTINA is renamed and a QUEBRADA lottery row is appended. The init fails, and the
        // earlier descriptions, without ALVORADA, must remain.
        using var host = new LotteryHost("--tables", Tables(t => t.Replace("MATUTINA", "ALVORADA") + "loterias|X|QUEBRADA|1|1|1|1|1|1|1|10|00|0|5\n"));
        var screen = device.Tap("[button] INICIALIZACAO");
        Assert.Contains("* snackbar [RED] ERRO NA INICIALIZACAO DO TERMINAL", screen);
        Assert.Equal(before, new LoteriasModel().GetAll().Select(l => l.Desc).ToList());
    }

    [Fact]
    public void AHostRefusalShowsItsText()
    {
        using var device = LoggedIn();
        using (new LotteryHost("--refuse", "80"))
            Assert.Contains("* snackbar [RED] SENHA INVALIDA", device.Tap("[button] INICIALIZACAO"));

        // A host that takes the connection and never answers: the wait ends (20 s) with an error.
        var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, LotteryHost.Port);
        // AcceptTcpClient is never called, so connections wait without a reply; finally stops the
        // listener so the port is free again.
        silent.Start();
        try
        {
            Assert.Contains("* snackbar [RED]", device.Tap("[button] INICIALIZACAO"));
        }
        finally
        {
            silent.Stop();
        }
    }

    [Fact]
    public void AProgressShownOverAnotherReplacesItAndDismissClosesIt()
    {
        using var device = new AndroidDevice(Repo.NewDataDir());
        var alert = DependencyService.Get<Services.IDynamicAlertService>();
        // Both Show calls and Dismiss run in order on the app dispatcher, and the test blocks
        // until they finish. No dialog left on screen means the second progress replaced the first
        // and Dismiss closed it.
        Application.Current!.Dispatcher.DispatchAsync(async () =>
        {
            await alert.Show("UM");
            await alert.Show("DOIS");
            alert.Dismiss();
        }).GetAwaiter().GetResult();
        Assert.DoesNotContain("== dialog", device.Input("wait 0.1"));
    }

    [Fact]
    public void ConnectionTestSaysWhetherTheHostAnswers()
    {
        using var device = LoggedIn();
        using (new LotteryHost())
            Assert.Contains("* snackbar [GREEN] ACESSO A REDE OK", device.Tap("[button] TESTE DE CONEXAO"));
        Assert.Contains("* snackbar [RED]", device.Tap("[button] TESTE DE CONEXAO"));
    }

    [Fact]
    public void ForceDigitTwoRunsASilentInitWhenTheMenuIsBack()
    {
        using var host = new LotteryHost("--force", "2");
        using var device = DeviceScreen.SetUp(Repo.NewDataDir());
        // Right after set-up the static holds the forced digit 2. Once the menu's silent init has
        // run, it is back to '0' and two requests marked 3=810000 have reached this host.
        Assert.Equal('2', SocketConnection.FORCE_OPERATION_AUX);
        device.KeyIn("1234");
        device.Input("wait 1");
        Assert.Equal(2, host.Lines().Count(l => l.StartsWith("REQ") && l.Contains("3=810000")));
        Assert.Equal('0', SocketConnection.FORCE_OPERATION_AUX);
    }

    [Fact]
    public void ForceDigitFiveOffersATableRefreshThatOkRuns()
    {
        AndroidDevice device;
        // Set-up runs under the --force 5 host, which then stops. The login and the accepted table
        // refresh run under a second host with changed tables.
        using (new LotteryHost("--force", "5"))
            device = DeviceScreen.SetUp(Repo.NewDataDir());
        using (device)
        using (var host = new LotteryHost("--tables", Tables(t => t.Replace("mensagens|400|JOGOS", "mensagens|400|APOSTAS"))))
        {
            Assert.Contains("== dialog Atualização de tabelas", device.KeyIn("1234"));
            var screen = device.Input("answer OK");
            Assert.DoesNotContain("* snackbar [RED]", screen);
            Assert.Contains("3=810000", host.Lines().Last(l => l.StartsWith("RSP")));
            Assert.Equal("APOSTAS", App.msg[App.EnumOf(App.MSGS.JOGOS)]);
        }
    }

    [Fact]
    public void AppUpdateDownloadsANewerVersionAndStartsItsInstall()
    {
        using var device = LoggedIn();
        // The APK in Documents must not exist after the up-to-date answer from the 1.0.0 host, and
        // must exist after the newer version is downloaded.
        var apk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "admaui.apk");
        using (new LotteryHost("--app-version", "1.0.0"))
            Assert.Contains("* snackbar [GREY] O aplicativo já está na versão mais recente", device.Tap("[button] ATUALIZAR APLICATIVO"));
        Assert.False(File.Exists(apk));
        using (new LotteryHost())
            Assert.Contains("* intent android.intent.action.VIEW file://" + apk, device.Tap("[button] ATUALIZAR APLICATIVO"));
        Assert.True(File.Exists(apk));
    }

    [Fact]
    public void FinishedDownloadStartsTheInstallAndAFailedOneSaysSo()
    {
        using var device = LoggedIn();
        // A failed download shows a red snackbar; a finished one starts the install intent with
        // the listed flags.
        Assert.Contains("* snackbar [RED]", device.DownloadComplete(false));
        var screen = device.DownloadComplete(true);
        Assert.Contains("* intent android.intent.action.VIEW file://", screen);
        Assert.Contains("GrantReadUriPermission, ClearTop, NewTask", screen);
    }
}
