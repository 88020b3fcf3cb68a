using IxlaRo.Relay.Messages;

namespace IxlaRo.Relay.Connection;

/// <summary>
/// The relay's link to the main container.
/// </summary>
public interface IRelayConnection
{
    bool IsConnected { get; }

    /// <summary>When the link went down; null while connected.</summary>
    DateTimeOffset? DisconnectedSinceUtc { get; }

    /// <summary>Connection attempts in a row that ended without a link.</summary>
    int ConsecutiveFailures { get; }

    /// <summary>The delay in effect before the next connection attempt.</summary>
    TimeSpan CurrentBackoff { get; }

    Task SendAsync(RelayMessage message, CancellationToken ct);
}
