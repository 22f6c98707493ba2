namespace MelsaBex.Shared;

/// <summary>
/// Ends the session after SessionDuration without user input: OnSessionExpired is called once per idle period.
/// </summary>
public class SessionManager
{
    public static SessionManager Instance { get; } = new SessionManager();

    private readonly object _lock = new object();
    private CancellationTokenSource _idle;
    private TimeSpan _sessionDuration;

    public EventHandler OnSessionExpired { get; set; }

    /// <summary>Setting the duration starts a new idle period.</summary>
    public TimeSpan SessionDuration
    {
        get => _sessionDuration;
        set
        {
            _sessionDuration = value;
            ExtendSession();
        }
    }

    /// <summary>Starts the idle period again from now.</summary>
    public void ExtendSession()
    {
        CancellationTokenSource idle;
        lock (_lock)
        {
            _idle?.Cancel();
            _idle = idle = new CancellationTokenSource();
        }
        Task.Delay(SessionDuration, idle.Token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
                OnSessionExpired?.Invoke(this, EventArgs.Empty);
        }, TaskScheduler.Default);
    }
}
