/*
 * Declares listing catalog entries and fetching one entry by id, where the version is optional.
 */
namespace IxlaRo.Sdk.Catalog;

public interface IIxlaRoModuleCatalog
{
    Task<IReadOnlyList<CatalogEntry>> ListAsync(CancellationToken ct = default);
    Task<CatalogEntry> GetAsync(string id, string? version = null, CancellationToken ct = default);
}
