/*
 * Drives the app as a seller would, through an AndroidDevice whose screen text names the page with
 * "==" and lists its controls as "[button]" or "[entry]" items, and checks the page that each tap,
 * key-in or wait reaches. Tests that need the server start a LotteryHost before DeviceScreen.SetUp
 * and may read its logged lines. Every test gets a fresh data directory from Repo.NewDataDir. The
 * tests share SessionManager.Instance and Application.Current, so they must run one at a time.
 */
using AndroidHost;
using MelsaBex.Shared;

namespace MelsaBex.Tests;

/// <summary>
/// Turning off parallel runs keeps one device, session timer and application in use at a time.
/// </summary>
[CollectionDefinition("device", DisableParallelization = true)]
public class DeviceCollection { }

/// <summary>Start, set-up, login and session expiry, through the device as a seller uses it.</summary>
[Collection("device")]
public class StartAndLoginTests
{
    [Fact]
    public void NewDeviceAsksForTheInitialCodeAndShowsWhatIsTyped()
    {
        using var device = new AndroidDevice(Repo.NewDataDir());
        Assert.Contains("== InitialCodePage", device.Screen());
        device.Tap("[button] 1");
        var screen = device.Tap("[button] 2");
        Assert.Contains("[entry] 12", screen);
        // Left arrow removes the last typed digit, so "12" becomes "1".
        Assert.Contains("[entry] 1", device.Tap("[button] leftarrow"));
        // No logo is stored before the set-up: the tickets' logo snapshot reads none.
        Assert.Null(new Model.LogoModel().GetLogoData());
    }

    [Fact]
    public void SetUpDownloadsTheTablesAndASetUpTerminalStartsOnThePasswordPage()
    {
        var dir = Repo.NewDataDir();
        using (var host = new LotteryHost())
        using (var device = DeviceScreen.SetUp(dir))
        {
            var screen = device.Screen();
            // On failure, the message carries the screen and the host's lines to show where set-up
            // stopped.
            Assert.True(screen.Contains("== PasswordKeyboardPage"), screen + string.Join("\n", host.Lines()));
            Assert.Contains(host.Lines(), l => l.Contains("810001"));
            Assert.Equal("JOGOS", App.msg[App.EnumOf(App.MSGS.JOGOS)]);
            Assert.NotEmpty(new Model.LoteriasModel().GetAll());
        }
        // Reopening the same directory after the host is gone still starts at the password page,
        // so set-up persists in the data directory.
        using var again = new AndroidDevice(dir);
        Assert.Contains("== PasswordKeyboardPage", again.Screen());
    }

    [Fact]
    public void AStartThatFailsShowsTheSetUpPage()
    {
        var dir = Repo.NewDataDir();
        // A files/Dorsanor file that is not a database makes start fail, and the device falls back
        // to set-up.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "files")).FullName, "Dorsanor"), "not a database");
        using var device = new AndroidDevice(dir);
        Assert.Contains("== InitialCodePage", device.Screen());
    }

    [Fact]
    public void UnknownInitialCodeStaysOnThePage()
    {
        using var device = new AndroidDevice(Repo.NewDataDir());
        // An unknown code keeps the page and shows a red snackbar.
        var screen = device.KeyIn("999");
        Assert.Contains("== InitialCodePage", screen);
        Assert.Contains("* snackbar [RED]", screen);
    }

    [Fact]
    public void HostPasswordOpensTheMainMenuAndAWrongOneTheDecoyPage()
    {
        using var host = new LotteryHost();
        using var device = DeviceScreen.SetUp(Repo.NewDataDir());

        // 5555 is not the host password, so it opens the decoy page, and any choice there fails
        // back to the password page.
        var screen = device.KeyIn("5555");
        Assert.Contains("== OperadoraPage", screen);
        screen = device.Tap("[button] TIM");
        Assert.Contains("* snackbar [GREY] FALHA", screen);
        Assert.Contains("== PasswordKeyboardPage", screen);

        screen = device.KeyIn("1234");
        Assert.Contains("== MainMenu", screen);
        Assert.Contains("[button] JOGOS", screen);
        // Login replaces the stack rather than pushing, leaving only the main menu.
        Assert.Single(Microsoft.Maui.Controls.Application.Current!.MainPage!.Navigation.NavigationStack);
        Assert.Contains("== JogosMenuPage", device.Tap("[button] JOGOS"));
    }

    [Fact]
    public void IdleSessionReturnsToThePasswordPageAndInputExtendsIt()
    {
        using var host = new LotteryHost();
        using var device = DeviceScreen.SetUp(Repo.NewDataDir());
        device.KeyIn("1234");
        // With a 2 s session, the back input at 1.2 s restarts the timer: 1.2 s later the main
        // menu is still shown, and 1.5 s after that (2.7 s idle) the session ends.
        SessionManager.Instance.SessionDuration = TimeSpan.FromSeconds(2);
        device.Tap("[button] JOGOS");
        device.Input("wait 1.2");
        var screen = device.Input("back");
        Assert.Contains("== MainMenu", device.Input("wait 1.2"));

        screen = device.Input("wait 1.5");
        Assert.Contains("== PasswordKeyboardPage", screen);
        Assert.All(Microsoft.Maui.Controls.Application.Current!.MainPage!.Navigation.NavigationStack,
            p => Assert.IsType<View.KeyBoards.PasswordKeyboardPage>(p));
    }

    [Fact]
    public void IdleTimeOnTheSetUpOrPasswordPageChangesNothing()
    {
        using var host = new LotteryHost();
        using (var fresh = new AndroidDevice(Repo.NewDataDir()))
        {
            SessionManager.Instance.SessionDuration = TimeSpan.FromSeconds(1);
            // On the set-up page, 1.5 s idle against a 1 s session changes nothing.
            Assert.Contains("== InitialCodePage", fresh.Input("wait 1.5"));
        }
        using var device = DeviceScreen.SetUp(Repo.NewDataDir());
        SessionManager.Instance.SessionDuration = TimeSpan.FromSeconds(1);
        device.Input("wait 1.5");
        // Expiry on the password page adds no second page.
        Assert.Single(Microsoft.Maui.Controls.Application.Current!.MainPage!.Navigation.NavigationStack);
    }
}
