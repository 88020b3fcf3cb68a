/*
 * Runs the health worker against a monitor that always reports Degraded with two reasons, and
 * counts what the fake connection receives. A push goes out only when upstream push is enabled and
 * the connection is up. Each reason becomes one check, named gateway. plus the text before its
 * first colon, or plus the whole reason when it has no colon. Each check carries the report's
 * status and the full reason.
 */
using IxlaRo.Relay.Health;
using IxlaRo.Relay.Messages;
using IxlaRo.Relay.Workers;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace IxlaRo.Tests.Relay;

public class GatewayHealthWorkerTests
{
    [Theory]
    [InlineData(true, true, 1)]
    [InlineData(false, true, 0)]
    [InlineData(true, false, 0)]
    public async Task Sweep_PushesOnlyWhenEnabledAndConnected(bool pushEnabled, bool connected, int expectedPushes)
    {
        var monitor = new ReportingMonitor();
        var connection = new FakeRelayConnection { IsConnected = connected };
        var worker = new GatewayHealthWorker(monitor, connection,
            Options.Create(new RelayOptions { ClusterId = "c1" }),
            Options.Create(new GatewayHealthOptions { UpstreamPushEnabled = pushEnabled }),
            NullLogger<GatewayHealthWorker>.Instance);

        await worker.StartAsync(CancellationToken.None);
        // Waits at most five seconds for the worker to read a report, then stops it.
        await monitor.Swept.Task.WaitAsync(TimeSpan.FromSeconds(5));
        await worker.StopAsync(CancellationToken.None);

        Assert.Equal(expectedPushes, connection.Sent.Count);
        if (expectedPushes == 0) return;
        var push = Assert.IsType<HealthProbePush>(connection.Sent[0]);
        Assert.Equal("c1", push.ClusterId);
        Assert.Equal(
            [new("gateway.disk", "Degraded", "disk: 9.0% free: low"), new("gateway.no colon", "Degraded", "no colon")],
            push.Checks);
    }

    private sealed class ReportingMonitor : IGatewayHealthMonitor
    {
        public TaskCompletionSource Swept { get; } = new();

        public GatewayHealthReport GetReport()
        {
            // TrySetResult rather than SetResult, so a second sweep does not throw.
            Swept.TrySetResult();
            return new GatewayHealthReport(GatewayHealthStatus.Degraded, ["disk: 9.0% free: low", "no colon"],
                0, null, 0, null, 9, 9, false, 0, 0, true, null, 0, TimeSpan.Zero, DateTimeOffset.UnixEpoch);
        }
    }
}
