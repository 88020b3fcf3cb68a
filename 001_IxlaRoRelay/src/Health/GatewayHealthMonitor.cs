using System.Globalization;
using IxlaRo.Relay.Connection;
using Microsoft.Extensions.Options;

namespace IxlaRo.Relay.Health;

/// <summary>
/// Builds the gateway report from the data volume's free space and the upstream link; the status
/// is the worst signal, and each non-healthy signal adds a reason written "name: detail".
/// </summary>
public sealed class GatewayHealthMonitor : IGatewayHealthMonitor
{
    private readonly IDiskSpaceProbe _disk;
    private readonly IRelayConnection _connection;
    private readonly GatewayHealthOptions _options;
    private readonly TimeProvider _time;

    public GatewayHealthMonitor(
        IDiskSpaceProbe disk, IRelayConnection connection, IOptions<GatewayHealthOptions> options, TimeProvider time)
    {
        _disk = disk;
        _connection = connection;
        _options = options.Value;
        _time = time;
    }

    public GatewayHealthReport GetReport()
    {
        var now = _time.GetUtcNow();
        var status = GatewayHealthStatus.Healthy;
        var reasons = new List<string>();
        void Flag(GatewayHealthStatus signal, string reason)
        {
            reasons.Add(reason);
            if (signal > status) status = signal;
        }

        var disk = _disk.GetReading(_options.DataPath);
        var diskPressure = false;
        var free = disk.AvailablePercent.ToString("0.0", CultureInfo.InvariantCulture);
        if (disk.IsUnknown)
        {
            Flag(GatewayHealthStatus.Degraded, "disk: free space unknown");
        }
        else if (disk.AvailablePercent <= _options.DiskCriticalPercent)
        {
            diskPressure = true;
            Flag(GatewayHealthStatus.Unhealthy, $"disk: {free}% free");
        }
        else if (disk.AvailablePercent <= _options.DiskWarningPercent)
        {
            Flag(GatewayHealthStatus.Degraded, $"disk: {free}% free");
        }

        var connected = _connection.IsConnected;
        TimeSpan? downFor = null;
        if (!connected)
        {
            downFor = now - (_connection.DisconnectedSinceUtc ?? now);
            Flag(GatewayHealthStatus.Degraded, $"upstream: disconnected for {(long)downFor.Value.TotalSeconds}s");
        }

        // This code base holds no job queue and no agent registry, so their counts are 0 and their
        // ages null.
        return new GatewayHealthReport(
            status, reasons,
            QueueDepth: 0, OldestQueuedAge: null, ReceiptLagCount: 0, OldestReceiptAge: null,
            disk.AvailableBytes, disk.AvailablePercent, diskPressure,
            StaleAgentCount: 0, TotalAgentCount: 0,
            connected, downFor, _connection.ConsecutiveFailures, _connection.CurrentBackoff, now);
    }
}
