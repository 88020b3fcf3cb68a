/*
 * Every 30 seconds, reads the shared gateway health report, logs only when the overall status
 * changes, and can forward the report upstream as a HealthProbePush. The first sweep runs at once,
 * before the timer's first tick. A failed sweep or push is logged and retried on the next tick.
 * Cancellation ends the loop quietly. The last logged status is the only state kept between
 * sweeps.
 */
using IxlaRo.Relay.Connection;
using IxlaRo.Relay.Messages;
using IxlaRo.Relay.Workers;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace IxlaRo.Relay.Health
{
    /// <summary>
    /// Sweeps the <see cref="GatewayHealthMonitor"/> on a fixed cadence, logs on
    /// transitions, and optionally forwards the gateway report upstream as a
    /// <see cref="HealthProbePush"/> event.
    /// </summary>
    public sealed class GatewayHealthWorker : BackgroundService
    {
        private static readonly TimeSpan SweepInterval = TimeSpan.FromSeconds(30);

        private readonly IGatewayHealthMonitor _monitor;
        private readonly IRelayConnection _connection;
        private readonly RelayOptions _options;
        private readonly GatewayHealthOptions _healthOptions;
        private readonly ILogger<GatewayHealthWorker> _logger;
        /// <summary>
        /// Starts null, so the first sweep always logs the current status, even when it is Healthy.
        /// </summary>
        private GatewayHealthStatus? _lastStatus;

        public GatewayHealthWorker(
            IGatewayHealthMonitor monitor,
            IRelayConnection connection,
            IOptions<RelayOptions> options,
            IOptions<GatewayHealthOptions> healthOptions,
            ILogger<GatewayHealthWorker> logger)
        {
            _monitor = monitor;
            _connection = connection;
            _options = options.Value;
            _healthOptions = healthOptions.Value;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken ct)
        {
            using var timer = new PeriodicTimer(SweepInterval);
            try
            {
                // A do-while is used so a report is taken at startup instead of after the first
                // 30-second wait.
                do
                {
                    try
                    {
                        await SweepOnceAsync(ct).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (ct.IsCancellationRequested)
                    {
                        // Shutdown ends the worker. An OperationCanceledException raised without
                        // cancellation falls to the next catch and is logged like any other
                        // failure.
                        return;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Gateway health sweep failed — retrying next period");
                    }
                }
                while (await timer.WaitForNextTickAsync(ct).ConfigureAwait(false));
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
            }
        }

        private async Task SweepOnceAsync(CancellationToken ct)
        {
            var report = _monitor.GetReport();

            // Comparing against the last logged status keeps a steady state from being logged
            // every 30 seconds.
            if (_lastStatus != report.Status)
            {
                // Any status other than Healthy or Degraded is logged at Error.
                var level = report.Status switch
                {
                    GatewayHealthStatus.Healthy => LogLevel.Information,
                    GatewayHealthStatus.Degraded => LogLevel.Warning,
                    _ => LogLevel.Error,
                };
                _logger.Log(level, "Gateway health transitioned to {Status}: {Reasons}",
                    report.Status, string.Join("; ", report.Reasons));
                _lastStatus = report.Status;
            }

            // Transitions are still logged above even when the upstream push is off or the
            // connection is down.
            if (!_healthOptions.UpstreamPushEnabled)
                return;
            if (!_connection.IsConnected)
                return;

            // Each reason becomes one check. The name is the text before the first colon. For
            // example, "disk: 4% free" gives "gateway.disk", with the full reason as its detail.
            // Every check carries the overall status, not a status of its own.
            var checks = report.Reasons
                .Select(r => new HealthCheck(
                    Name: "gateway." + r.Split(':', 2)[0],
                    Status: report.Status.ToString(),
                    Detail: r))
                .ToList();

            try
            {
                await _connection.SendAsync(new HealthProbePush(
                    ClusterId: _options.ClusterId,
                    Status: report.Status.ToString(),
                    Checks: checks), ct).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "Failed to forward gateway health upstream — will retry next period");
            }
        }
    }
}
