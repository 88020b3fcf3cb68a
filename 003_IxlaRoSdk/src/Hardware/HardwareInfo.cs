namespace IxlaRo.Sdk.Hardware;

/// <summary>
/// Information about a system's hardware from BMC.
/// </summary>
public sealed record HardwareInfo(
    string NodeId,
    string Manufacturer,
    string Model,
    string SerialNumber,
    string BmcFirmwareVersion,
    int ProcessorCount,
    long TotalMemoryBytes,
    IReadOnlyList<string> StorageDevices,
    IReadOnlyList<string> NetworkAdapters);
