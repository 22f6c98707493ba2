/*
 * Locates the repository and built projects, makes throwaway data directories, and runs
 * LotteryHost as a child dotnet process. The constructor returns only once a TCP connection to
 * port 5800 succeeds. Standard output lines are collected under a lock that Lines also takes, and
 * Dispose kills the whole process tree.
 */
using System.Diagnostics;
using System.Net.Sockets;

namespace MelsaBex.Tests;

/// <summary>Paths of the repository and of the built stand-ins.</summary>
static class Repo
{
    public static readonly string Root = FindRoot();
    /// <summary>
    /// The configuration is the name of the directory two levels above the test binary, e.g.
    /// bin/Debug/net10.0/ gives Debug. The trailing separator is trimmed so that Parent moves up a
    /// level.
    /// </summary>
    static readonly string config = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent!.Name;

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks upward until MelsaBex.sln is found; if no parent holds it, dir becomes null and
        // the loop throws.
        while (!File.Exists(Path.Combine(dir!.FullName, "MelsaBex.sln")))
            dir = dir.Parent;
        return dir.FullName;
    }

    public static string Built(string project) =>
        Path.Combine(Root, "stubs", project, "bin", config, "net10.0", project + ".dll");

    public static string NewDataDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "melsabex-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}

/// <summary>The LotteryHost stand-in on the port that the shipped config.dat names (5800).</summary>
sealed class LotteryHost : IDisposable
{
    public const int Port = 5800;
    readonly Process process;
    public readonly List<string> Output = new();

    public LotteryHost(params string[] options)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Repo.Built("LotteryHost"));
        foreach (var a in new[] { "--port", Port.ToString() }.Concat(options))
            start.ArgumentList.Add(a);
        process = Process.Start(start)!;
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
        process.BeginOutputReadLine();
        var until = DateTime.Now.AddSeconds(20);
        while (true)
        {
            // Polls every 100 ms; after 20 s the exception filter no longer matches and the
            // SocketException escapes the constructor.
            try { using var c = new TcpClient("127.0.0.1", Port); return; }
            catch (SocketException) when (DateTime.Now < until) { Thread.Sleep(100); }
        }
    }

    public string[] Lines() { lock (Output) return Output.ToArray(); }

    public void Dispose()
    {
        try { process.Kill(true); process.WaitForExit(); } catch (InvalidOperationException) { }
        process.Dispose();
    }
}
