namespace IxlaRo.Relay.Health;

/// <summary>
/// The relay's current health verdict plus the underlying metrics that drive it.
/// Produced on demand by <see cref="IGatewayHealthMonitor.GetReport"/>.
/// </summary>
/// <param name="Status">The overall verdict; <see cref="GatewayHealthStatus.Unhealthy"/> &gt; <see cref="GatewayHealthStatus.Degraded"/> &gt; <see cref="GatewayHealthStatus.Healthy"/>.</param>
/// <param name="Reasons">Operator-readable explanations for any non-healthy signal.</param>
/// <param name="QueueDepth">Number of queued requests/adapter commands not yet delivered to their agent.</param>
/// <param name="OldestQueuedAge">Age of the oldest not-yet-delivered queued item, or <c>null</c> when the queue is empty.</param>
/// <param name="ReceiptLagCount">Count of already-delivered (picked up) items whose outcome is not yet back — the observed component of receipt lag.</param>
/// <param name="OldestReceiptAge">Age of the oldest delivered-but-unresolved item, or <c>null</c> when there are none.</param>
/// <param name="DiskAvailableBytes">Free space available on the relay database volume.</param>
/// <param name="DiskAvailablePercent">Free space on the relay database volume as a percentage of total volume size.</param>
/// <param name="DiskPressure"><c>true</c> when low disk space is the cause of a <see cref="GatewayHealthStatus.Unhealthy"/> verdict.</param>
/// <param name="StaleAgentCount">Agents whose most recent inbound contact is older than the freshness threshold (excluding disabled agents).</param>
/// <param name="TotalAgentCount">Agents whose last poll or result-submission timestamp has been recorded since the last relay restart (a never-polled, registration-seeded agent is excluded until observed).</param>
/// <param name="UpstreamConnected">Whether the upstream connector's control channel is currently open.</param>
/// <param name="UpstreamDisconnectedFor">If not connected, how long the channel has been down; <c>null</c> when connected.</param>
/// <param name="UpstreamConsecutiveFailures">Consecutive connection attempts that ended without an established channel.</param>
/// <param name="UpstreamCurrentBackoff">The backoff delay currently in effect before the next connection attempt.</param>
/// <param name="ObservedAtUtc">The instant this report's inputs were observed.</param>
public sealed record GatewayHealthReport(
    GatewayHealthStatus Status,
    IReadOnlyList<string> Reasons,
    int QueueDepth,
    TimeSpan? OldestQueuedAge,
    int ReceiptLagCount,
    TimeSpan? OldestReceiptAge,
    long DiskAvailableBytes,
    double DiskAvailablePercent,
    bool DiskPressure,
    int StaleAgentCount,
    int TotalAgentCount,
    bool UpstreamConnected,
    TimeSpan? UpstreamDisconnectedFor,
    int UpstreamConsecutiveFailures,
    TimeSpan UpstreamCurrentBackoff,
    DateTimeOffset ObservedAtUtc);
