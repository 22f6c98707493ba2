using System.Runtime.CompilerServices;
using AndroidHost;

namespace MelsaBex.Tests;

[Collection("device")]
public class ErrorReportTests
{
    [Fact]
    public void AnUnobservedTaskErrorReachesTheCrashReportWithTheDeviceFacts()
    {
        var dir = Repo.NewDataDir();
        using var device = new AndroidDevice(dir);
        var report = ReportOfALostTask(dir);
        Assert.Contains("lost task", report);
        Assert.Contains("CurrentPage=InitialCodePage", report);
    }

    [Fact]
    public void AnErrorWhileAModalPageIsOpenNamesThatPage()
    {
        var dir = Repo.NewDataDir();
        using var host = new LotteryHost();
        using var device = DeviceScreen.SetUp(dir);
        device.KeyIn("1234");
        device.Tap("[button] RELATORIOS");
        device.Tap("[button] FOLHINHA");
        Assert.Contains("== modal ReportsCopyQtyModal", device.Tap("[button] CONCLUIR"));
        Assert.Contains("CurrentPage=ReportsCopyQtyModal", ReportOfALostTask(dir));
    }

    /// <summary>
    /// The crash report once a task has failed with nobody waiting for it and has been collected (a thread that
    /// ran it may hold it a little longer: a few collections).
    /// </summary>
    static string ReportOfALostTask(string dir)
    {
        var log = Path.Combine(dir, "crashlytics.log");
        LoseAFaultedTask();
        for (var i = 0; i < 20 && !File.ReadAllText(log).Contains("lost task"); i++)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Thread.Sleep(50);
        }
        return File.ReadAllText(log);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static void LoseAFaultedTask()
    {
        var task = Task.Run(() => throw new InvalidOperationException("lost task"));
        ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
    }
}
