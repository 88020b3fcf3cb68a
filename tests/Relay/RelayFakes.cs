/*
 * Test doubles for the relay's health inputs: a disk probe that returns a settable reading
 * whatever the path, a connection whose state can be set and which records every sent message, and
 * a clock stuck at one instant.
 */
using IxlaRo.Relay.Connection;
using IxlaRo.Relay.Health;
using IxlaRo.Relay.Messages;

namespace IxlaRo.Tests.Relay;

internal sealed class FakeDiskSpaceProbe : IDiskSpaceProbe
{
    public DiskSpaceReading Reading { get; set; } = new(50, 100);
    public DiskSpaceReading GetReading(string path) => Reading;
}

internal sealed class FakeRelayConnection : IRelayConnection
{
    public bool IsConnected { get; set; } = true;
    public DateTimeOffset? DisconnectedSinceUtc { get; set; }
    public int ConsecutiveFailures { get; set; }
    public TimeSpan CurrentBackoff { get; set; }
    public List<RelayMessage> Sent { get; } = [];

    public Task SendAsync(RelayMessage message, CancellationToken ct)
    {
        // The lock is there because the health worker sends from a background task.
        lock (Sent) Sent.Add(message);
        return Task.CompletedTask;
    }
}

internal sealed class FixedTimeProvider(DateTimeOffset now) : TimeProvider
{
    public override DateTimeOffset GetUtcNow() => now;
}
