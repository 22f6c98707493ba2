// Stand-in helper: runs work on the UI thread the way Android posts to its main looper.
namespace AndroidStandIn;

internal static class Ui
{
    /// <summary>Posts to MAUI's main thread (inline when already there); runs at once when no main thread is set up (tests).</summary>
    public static void Post(Action action)
    {
        try { MainThread.BeginInvokeOnMainThread(action); }
        catch (Exception e) when (e.GetType().Name == "NotImplementedInReferenceAssemblyException") { action(); }
    }
}
