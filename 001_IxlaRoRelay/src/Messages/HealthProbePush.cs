namespace IxlaRo.Relay.Messages;

/// <summary>
/// Pushes the latest health-probe snapshot for a single slo-mocktioneer cluster
/// (AWS East, AWS West, GCP Central, IBM South) from a relay to the main container.
/// </summary>
/// <param name="ClusterId">Stable cluster identifier (e.g. "AwsEast").</param>
/// <param name="Status">Aggregate status string (Healthy/Unhealthy/Unknown).</param>
/// <param name="Checks">Per-check results with status and latency.</param>
public sealed record HealthProbePush(
    string ClusterId,
    string Status,
    IReadOnlyList<HealthCheck> Checks) : RelayMessage;
