namespace MelsaBex.Services
{
    /// <summary>
    /// Interface para serviço de diagnóstico de rede (Ping).
    /// </summary>
    public interface IPingService
    {
        /// <summary>
        /// Evento disparado sempre que um novo tempo de resposta (ms) é calculado.
        /// </summary>
        event EventHandler<long> PingUpdated;

        /// <summary>
        /// Evento disparado caso erro na operação.
        /// </summary>
        event EventHandler<string> ErrorOccurred;

        /// <summary>
        /// Última latência registrada (ms).
        /// </summary>
        long LastPing { get; }

        /// <summary>
        /// Inicia a rotina de monitoramento em background.
        /// </summary>
        void Start();

        /// <summary>
        /// Para a rotina de monitoramento.
        /// </summary>
        void Stop();
    }
}
