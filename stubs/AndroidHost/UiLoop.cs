// Stand-in for Android's start of the app and the device screen: the main looper, i.e. the app's one UI
// thread, which runs posted work in order (SynchronizationContext, MAUI dispatcher and dispatcher timers).
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace AndroidHost;

sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider, IDisposable
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pending;          // posted, not yet finished (queued, running, or delayed)
    long lastWork;        // Environment.TickCount64 when work last finished or was posted

    /// <summary>Runs on the UI thread after each work item (the screen watches dialogs with it).</summary>
    public Action AfterWork;
    /// <summary>Receives what escapes a work item (on Android the app would crash).</summary>
    public Action<Exception> Crashed;

    public UiLoop()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "main" };
        thread.Start();
    }

    public bool IsUiThread => Thread.CurrentThread == thread;

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var work in queue.GetConsumingEnumerable())
        {
            try { work(); }
            catch (Exception e) { Crashed?.Invoke(e); }
            try { AfterWork?.Invoke(); } catch (Exception e) { Crashed?.Invoke(e); }
            lastWork = Environment.TickCount64;
            Interlocked.Decrement(ref pending);
        }
    }

    void Enqueue(Action work)
    {
        Interlocked.Increment(ref pending);
        lastWork = Environment.TickCount64;
        if (!queue.IsAddingCompleted) queue.Add(work);
    }

    public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsUiThread) d(state);
        else Invoke(() => d(state));
    }

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs <paramref name="f"/> on the UI thread and returns its result (its exception is rethrown here).</summary>
    public T Invoke<T>(Func<T> f)
    {
        if (IsUiThread) return f();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Enqueue(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action a) => Invoke(() => { a(); return 0; });

    /// <summary>
    /// Waits until the UI is idle: nothing queued or due soon, no work for <paramref name="quiet"/>, no thread-pool
    /// work waiting to start and <paramref name="busy"/> false (a progress dialog open); at most <paramref name="max"/>.
    /// </summary>
    public void WaitIdle(TimeSpan quiet, TimeSpan max, Func<bool> busy)
    {
        var end = Environment.TickCount64 + (long)max.TotalMilliseconds;
        while (Environment.TickCount64 < end)
        {
            if (Volatile.Read(ref pending) == 0 && ThreadPool.PendingWorkItemCount == 0
                && Environment.TickCount64 - lastWork >= quiet.TotalMilliseconds && !Invoke(busy))
                return;
            Thread.Sleep(20);
        }
    }

    // IDispatcher / IDispatcherProvider: the one UI thread, whichever thread asks.
    public IDispatcher GetForCurrentThread() => this;
    public bool IsDispatchRequired => !IsUiThread;
    public bool Dispatch(Action action) { Enqueue(action); return true; }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref pending);
        Task.Delay(delay).ContinueWith(_ => { Enqueue(action); Interlocked.Decrement(ref pending); });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    public void Dispose()
    {
        queue.CompleteAdding();
        if (!IsUiThread) thread.Join(TimeSpan.FromSeconds(5));
    }

    sealed class LoopTimer(UiLoop loop) : IDispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning) return;
            IsRunning = true;
            var interval = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
            timer = new Timer(_ => loop.Post(_ => Fire(), null), null, interval, IsRepeating ? interval : Timeout.InfiniteTimeSpan);
        }

        void Fire()
        {
            if (!IsRunning) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            IsRunning = false;
            timer?.Dispose();
            timer = null;
        }
    }
}
