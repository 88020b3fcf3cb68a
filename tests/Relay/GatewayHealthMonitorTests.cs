/*
 * Checks the health report built from a disk reading and the upstream connection state, using
 * fakes and a fixed clock. The cases pin the default free-space thresholds and the reason texts,
 * and show that the worst signal sets the overall status.
 */
using IxlaRo.Relay.Health;
using Microsoft.Extensions.Options;

namespace IxlaRo.Tests.Relay;

public class GatewayHealthMonitorTests
{
    private static readonly DateTimeOffset Now = new(2026, 12, 14, 12, 0, 0, TimeSpan.Zero);
    private readonly FakeDiskSpaceProbe _disk = new();
    private readonly FakeRelayConnection _connection = new();

    /// <summary>
    /// Builds a new monitor with default options on every call, so fake values set earlier in a
    /// test take effect.
    /// </summary>
    private GatewayHealthReport Report() =>
        new GatewayHealthMonitor(_disk, _connection, Options.Create(new GatewayHealthOptions()), new FixedTimeProvider(Now))
            .GetReport();

    /// <summary>
    /// With 100 bytes total, 11% free is healthy, 10% is degraded, and 5% is unhealthy and raises
    /// disk pressure, while a -1 reading counts as unknown and only degrades.
    /// </summary>
    [Theory]
    [InlineData(11, 100, GatewayHealthStatus.Healthy, false, null)]
    [InlineData(10, 100, GatewayHealthStatus.Degraded, false, "disk: 10.0% free")]
    [InlineData(5, 100, GatewayHealthStatus.Unhealthy, true, "disk: 5.0% free")]
    [InlineData(-1, -1, GatewayHealthStatus.Degraded, false, "disk: free space unknown")]
    public void Disk_ThresholdsAndUnknownReading(long available, long total, GatewayHealthStatus status, bool pressure, string? reason)
    {
        _disk.Reading = new DiskSpaceReading(available, total);

        var report = Report();

        Assert.Equal(status, report.Status);
        Assert.Equal(pressure, report.DiskPressure);
        Assert.Equal(reason is null ? [] : [reason], report.Reasons);
        Assert.Equal(Now, report.ObservedAtUtc);
    }

    [Fact]
    public void UpstreamDown_ReportsItsDurationAndTheWorstSignalWins()
    {
        _disk.Reading = new DiskSpaceReading(3, 100);
        _connection.IsConnected = false;
        // The connection dropped 42 seconds before the fixed clock, so the report gives exactly
        // 42s.
        _connection.DisconnectedSinceUtc = Now.AddSeconds(-42);
        _connection.ConsecutiveFailures = 4;
        _connection.CurrentBackoff = TimeSpan.FromSeconds(8);

        var report = Report();

        Assert.Equal(GatewayHealthStatus.Unhealthy, report.Status);
        Assert.Equal(["disk: 3.0% free", "upstream: disconnected for 42s"], report.Reasons);
        Assert.False(report.UpstreamConnected);
        Assert.Equal(TimeSpan.FromSeconds(42), report.UpstreamDisconnectedFor);
        Assert.Equal(4, report.UpstreamConsecutiveFailures);
        Assert.Equal(TimeSpan.FromSeconds(8), report.UpstreamCurrentBackoff);
    }
}
