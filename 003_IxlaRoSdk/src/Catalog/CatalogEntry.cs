namespace IxlaRo.Sdk.Catalog;

/// <summary>
/// One module version in the catalog.
/// </summary>
public sealed record CatalogEntry(string Id, string Version);
