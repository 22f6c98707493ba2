using System;

namespace MelsaBex.Services;

public interface IPingService
{
    /// <summary>
    /// PingUpdated passes a long value; LastPing exposes it as a long.
    /// </summary>
    event EventHandler<long> PingUpdated; 
    event EventHandler<string> ErrorOccurred;
    void Start();
    void Stop();
    long LastPing { get; }
}
