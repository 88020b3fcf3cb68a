/*
 * Declares reading, writing and deleting configuration values by scope id and key. Writes can mark
 * a value as secret. Variables can be listed, optionally filtered by owning module. A scope can be
 * captured as a labeled snapshot, with an optional snapshot id.
 */
namespace IxlaRo.Sdk.Config;

public interface IIxlaRoConfigService
{
    Task<ConfigValue?> GetValueAsync(string scopeId, string key, CancellationToken cancellationToken = default);
    /// <summary>
    /// Declared separately from GetValueAsync with the same parameters; both return a nullable
    /// ConfigValue.
    /// </summary>
    Task<ConfigValue?> GetEffectiveValueAsync(string scopeId, string key, CancellationToken cancellationToken = default);
    Task SetValueAsync(string scopeId, string key, string value, bool isSecret = false, CancellationToken cancellationToken = default);
    Task DeleteValueAsync(string scopeId, string key, CancellationToken cancellationToken = default);
    Task<IReadOnlyList<ConfigVariable>> ListVariablesAsync(string? owningModule = null, CancellationToken cancellationToken = default);
    Task<ConfigSnapshot> GetSnapshotAsync(string scopeId, string label, string? snapshotId = null, CancellationToken cancellationToken = default);
}

/// <summary>
/// Member order sets the underlying values, from Org as 0 to Workload as 5, and Org is the default.
/// </summary>
public enum ConfigScope
{
    Org,
    Environment,
    Site,
    Cluster,
    Node,
    Workload
}
