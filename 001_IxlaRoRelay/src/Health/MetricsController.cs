/*
 * Renders the gateway health report as Prometheus text. Each metric is a gauge written as a HELP
 * line, a TYPE line and one sample. The overall status is written as one sample per enum value,
 * with only the current one set to 1.
 */
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Mvc;

namespace IxlaRo.Relay.Health
{
    /// <summary>
    /// Prometheus text exposition of the gateway's own health. Everything IxlaRo
    /// reports today is the gateway observed from the outside; this is the gateway
    /// observing itself, so queue/disk regressions can be alerted on.
    /// </summary>
    [ApiController]
    [Route("metrics")]
    public sealed class MetricsController : ControllerBase
    {
        /// <summary>
        /// Media type of the Prometheus text exposition format, version 0.0.4.
        /// </summary>
        internal const string ContentType = "text/plain; version=0.0.4; charset=utf-8";

        private readonly IGatewayHealthMonitor _monitor;

        public MetricsController(IGatewayHealthMonitor monitor) => _monitor = monitor;

        [HttpGet]
        public ContentResult Get() => Content(Render(_monitor.GetReport()), ContentType);

        /// <summary>
        /// Has no state and does no I/O, so it can be called directly on any report.
        /// </summary>
        internal static string Render(GatewayHealthReport r)
        {
            var sb = new StringBuilder();
            // Written as a constant 1. If the endpoint answers at all, the process is up.
            Gauge(sb, "ixlaro_relay_up", "Relay process is serving requests.", 1);

            sb.Append("# HELP ixlaro_relay_health_status Gateway health status (1 for the current status).\n");
            sb.Append("# TYPE ixlaro_relay_health_status gauge\n");
            // With status Degraded, this gives healthy 0, degraded 1 and unhealthy 0. A new enum
            // member gets its own sample with no change here.
            foreach (var s in Enum.GetValues<GatewayHealthStatus>())
            {
                sb.Append("ixlaro_relay_health_status{status=\"")
                  .Append(s.ToString().ToLowerInvariant())
                  .Append("\"} ")
                  .Append(s == r.Status ? "1" : "0")
                  .Append('\n');
            }

            Gauge(sb, "ixlaro_relay_queue_depth", "Queued jobs awaiting dispatch.", r.QueueDepth);
            Gauge(sb, "ixlaro_relay_oldest_queued_age_seconds",
                "Age of the oldest queued job (0 when empty).",
                r.OldestQueuedAge is { } q ? q.TotalSeconds : 0);
            Gauge(sb, "ixlaro_relay_receipt_lag", "Results awaiting upstream receipt.", r.ReceiptLagCount);
            Gauge(sb, "ixlaro_relay_oldest_receipt_age_seconds",
                "Age of the oldest unreceipted result (0 when none).",
                r.OldestReceiptAge is { } lag ? lag.TotalSeconds : 0);
            Gauge(sb, "ixlaro_relay_disk_available_bytes", "Free bytes on the relay data volume.", r.DiskAvailableBytes);
            // The percentage is scaled to a fraction, so 12.5 percent is written as 0.125.
            Gauge(sb, "ixlaro_relay_disk_available_ratio", "Free fraction of the relay data volume.", r.DiskAvailablePercent / 100.0);
            Gauge(sb, "ixlaro_relay_disk_pressure", "1 when disk pressure thresholds are breached.", r.DiskPressure ? 1 : 0);
            Gauge(sb, "ixlaro_relay_agents", "Registered agents.", r.TotalAgentCount);
            Gauge(sb, "ixlaro_relay_agents_stale", "Agents with a stale heartbeat.", r.StaleAgentCount);
            Gauge(sb, "ixlaro_relay_upstream_connected", "1 when the upstream WebSocket is connected.", r.UpstreamConnected ? 1 : 0);
            Gauge(sb, "ixlaro_relay_upstream_consecutive_failures", "Consecutive upstream connection failures.", r.UpstreamConsecutiveFailures);
            Gauge(sb, "ixlaro_relay_upstream_backoff_seconds", "Current upstream reconnect backoff.", r.UpstreamCurrentBackoff.TotalSeconds);

            return sb.ToString();
        }

        private static void Gauge(StringBuilder sb, string name, string help, double value)
        {
            sb.Append("# HELP ").Append(name).Append(' ').Append(help).Append('\n');
            sb.Append("# TYPE ").Append(name).Append(" gauge\n");
            // The "R" format with invariant culture always writes '.' as the decimal point,
            // whatever the server locale. Integer counts arrive here as doubles and print without
            // a fraction, so 3 is written as "3".
            sb.Append(name).Append(' ').Append(value.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
        }
    }
}
