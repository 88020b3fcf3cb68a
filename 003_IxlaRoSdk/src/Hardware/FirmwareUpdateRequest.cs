namespace IxlaRo.Sdk.Hardware;

/// <summary>
/// Request to update firmware on a system component.
/// </summary>
public sealed record FirmwareUpdateRequest(
    string ComponentId,
    string TargetVersion,
    string? ImageUri,
    bool AutoReboot = false);
