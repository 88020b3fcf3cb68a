namespace IxlaRo.Relay.Messages;

/// <summary>
/// Per-Hyper-V-VM snapshot pushed from the relay to the main container. Lets the
/// dashboard show the actual VMs hosted on this site rather than just the host
/// machine itself.
/// </summary>
/// <param name="VmId">The Hyper-V VM's GUID-style id.</param>
/// <param name="Name">Display name of the VM.</param>
/// <param name="HostId">Hyper-V host (the relay's instance Id) that owns this VM.</param>
/// <param name="State">Running / Off / Paused etc.</param>
/// <param name="CpuCount">Number of vCPUs assigned.</param>
/// <param name="MemoryBytes">Memory in bytes (assigned-memory if dynamic).</param>
/// <param name="ObservedAtUtc">Observation timestamp.</param>
public sealed record VmSnapshot(
    string VmId,
    string Name,
    string HostId,
    string State,
    int CpuCount,
    long MemoryBytes,
    DateTimeOffset ObservedAtUtc);
