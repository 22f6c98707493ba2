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
        LoseAFaultedTask();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        var report = File.ReadAllText(Path.Combine(dir, "crashlytics.log"));
        Assert.Contains("lost task", report);
        Assert.Contains("CurrentPage=InitialCodePage", report);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static void LoseAFaultedTask()
    {
        var task = Task.Run(() => throw new InvalidOperationException("lost task"));
        ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
    }
}
