using System.Net.NetworkInformation;
using MelsaBex.Services;

namespace MelsaBex.Droid.Services;

/// <summary>
/// Serviço de diagnóstico de rede que mede a latência em background.
/// </summary>
public class PingService : IPingService
{
    /// <summary>
    /// Token de cancelamento da rotina de monitoramento.
    /// </summary>
    private CancellationTokenSource _cts;

    /// <summary>
    /// Instância usada para enviar os pings.
    /// </summary>
    private readonly Ping _pingSender;

    /// <summary>
    /// Endereço usado como destino do ping.
    /// </summary>
    private readonly string HostAddress = Preferences.Get("PingAddress", "8.8.8.8");

    /// <inheritdoc />
    public event EventHandler<long> PingUpdated;

    /// <inheritdoc />
    public event EventHandler<string> ErrorOccurred;

    /// <inheritdoc />
    public long LastPing { get; private set; } = -1;

    public PingService()
    {
        _pingSender = new Ping();
    }

    /// <inheritdoc />
    public void Start()
    {
        // Start is ignored while the monitor is running, so Stop must run before a restart.
        if (_cts != null)
            return;

        _cts = new CancellationTokenSource();
        // The token is captured before Task.Run so the loop keeps working with it after Stop
        // disposes and clears _cts.
        var token = _cts.Token;
        Task.Run(() => MonitorLoopAsync(token));
    }

    /// <inheritdoc />
    public void Stop()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }

    /// <summary>
    /// Rotina que envia um ping a cada 2 segundos até ser cancelada.
    /// </summary>
    /// <param name="token">Token de cancelamento.</param>
    private async Task MonitorLoopAsync(CancellationToken token)
    {
        // The first ping goes out 2 s after Start, not immediately.
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(2));

        try
        {
            while (await timer.WaitForNextTickAsync(token))
            {
                try
                {
                    // One Ping instance is shared, and awaiting each send keeps a single request
                    // in flight. HostAddress is read from Preferences only when the service is
                    // created.
                    var reply = await _pingSender.SendPingAsync(HostAddress);

                    if (reply.Status == IPStatus.Success)
                    {
                        // Events are raised on a background thread, so UI handlers must marshal to
                        // the main thread.
                        LastPing = reply.RoundtripTime;
                        PingUpdated?.Invoke(this, reply.RoundtripTime);
                    }
                    else
                    {
                        LastPing = -1;
                        PingUpdated?.Invoke(this, -1);
                    }
                }
                catch (Exception e)
                {
                    // -999 marks an exception, while -1 marks a failed reply or a stopped monitor.
                    LastPing = -999;
                    ErrorOccurred?.Invoke(this, e.Message);
                }
            }
        }
        catch (OperationCanceledException)
        {
            LastPing = -1;
            PingUpdated?.Invoke(this, -1);
        }
    }
}
