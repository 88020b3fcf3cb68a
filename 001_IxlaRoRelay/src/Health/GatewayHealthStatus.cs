namespace IxlaRo.Relay.Health;

/// <summary>
/// Ordered from best to worst, so the worst of several signals is the greatest value.
/// </summary>
public enum GatewayHealthStatus
{
    Healthy,
    Degraded,
    Unhealthy
}
