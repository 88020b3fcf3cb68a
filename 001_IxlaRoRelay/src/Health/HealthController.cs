using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace IxlaRo.Relay.Health
{
    /// <summary>Liveness + readiness probes.</summary>
    [ApiController]
    [Route("health")]
    public sealed class HealthController : ControllerBase
    {
        private readonly IGatewayHealthMonitor _monitor;

        public HealthController(IGatewayHealthMonitor monitor) => _monitor = monitor;

        /// <summary>
        /// Liveness: the process is up and answering. Intentionally not gated on
        /// storage cleanliness — a wedged queue is a readiness problem, and
        /// restarting the process cannot repair it.
        /// </summary>
        [HttpGet("live")]
        public IActionResult Live() => Ok(new { status = GatewayHealthStatus.Healthy.ToString() });

        /// <summary>
        /// Readiness: 200 while <see cref="GatewayHealthStatus.Degraded"/> is the
        /// worst state (keep serving traffic), 503 only when Unhealthy.
        /// </summary>
        [HttpGet("ready")]
        public IActionResult Ready()
        {
            var report = _monitor.GetReport();
            // Degraded still returns 200, so a load balancer keeps routing traffic to the gateway.
            // Only Unhealthy takes it out of rotation.
            var status = report.Status == GatewayHealthStatus.Unhealthy
                ? StatusCodes.Status503ServiceUnavailable
                : StatusCodes.Status200OK;
            return StatusCode(status, new { status = report.Status.ToString() });
        }

        /// <summary>
        /// Full detail for operators / the diagnostics bundle — never for a
        /// load-balancer probe. <see cref="IGatewayHealthMonitor.GetReport"/> is
        /// synchronous, so no async cancellation applies here.
        /// </summary>
        [HttpGet("gateway")]
        public IActionResult Gateway() => Ok(_monitor.GetReport());
    }
}
