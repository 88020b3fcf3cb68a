namespace IxlaRo.Sdk.Hardware;

/// <summary>
/// Represents a firmware component that can be updated.
/// </summary>
public sealed record FirmwareComponent(
    string ComponentId,
    string Name,
    string CurrentVersion,
    string? AvailableVersion,
    string? UpdateUrgency);
