namespace IxlaRo.Relay.Messages;

/// <summary>
/// Liveness signal sent by the relay every few seconds while SignalR is connected.
/// The main container uses these to keep its per-VM watchdog timer fresh.
/// </summary>
public sealed record Heartbeat(DateTimeOffset At, string? SiteId = null) : RelayMessage;
