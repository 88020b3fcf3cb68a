/*
 * Declares a hardware provider. CanHandle decides by manufacturer and model whether the provider
 * applies. The other operations act on a node through BMC credentials, covering hardware details,
 * firmware inventory and updates, and reading or setting power state.
 */
namespace IxlaRo.Sdk.Hardware;

public interface IHardwareProvider
{
    string ProviderName { get; }
    bool CanHandle(string manufacturer, string model);
    Task<HardwareInfo> GetHardwareInfoAsync(string nodeId, BmcCredentials credentials, CancellationToken ct);
    Task<IReadOnlyList<FirmwareComponent>> GetFirmwareInventoryAsync(string nodeId, BmcCredentials credentials, CancellationToken ct);
    Task<FirmwareUpdateResult> UpdateFirmwareAsync(string nodeId, BmcCredentials credentials, FirmwareUpdateRequest request, CancellationToken ct);
    Task<PowerState> GetPowerStateAsync(string nodeId, BmcCredentials credentials, CancellationToken ct);
    Task SetPowerStateAsync(string nodeId, BmcCredentials credentials, PowerStateRequest request, CancellationToken ct);
}

public enum PowerState
{
    /// <summary>
    /// Unknown is the first member, so it is the default value of a PowerState field that is never
    /// set.
    /// </summary>
    Unknown, On, Off, Rebooting, PoweringOn, PoweringOff
}
