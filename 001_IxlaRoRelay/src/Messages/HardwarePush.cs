namespace IxlaRo.Relay.Messages;

/// <summary>
/// Pushes the latest hardware snapshot for a single host (a single agent's local
/// machine) from a relay to the main container.
///
/// `HostId` is the relay's local instance Id. The main container maps each hosted
/// VM back to its HostId so it can attribute VmSnapshots correctly. Hardware is
/// per-host, not per-VM.
/// </summary>
/// <param name="HostId">Stable host identifier.</param>
/// <param name="ProcessorCount">Number of physical processors.</param>
/// <param name="LogicalCoreCount">Number of logical cores.</param>
/// <param name="ProcessorName">CPU model name (e.g. "AMD EPYC 7B13").</param>
/// <param name="TotalMemoryBytes">Total installed memory in bytes.</param>
/// <param name="ObservedAtUtc">Observation timestamp.</param>
public sealed record HardwarePush(
    string HostId,
    int ProcessorCount,
    int LogicalCoreCount,
    string ProcessorName,
    long TotalMemoryBytes,
    DateTimeOffset ObservedAtUtc) : RelayMessage;
