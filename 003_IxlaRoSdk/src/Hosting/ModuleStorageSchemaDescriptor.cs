namespace IxlaRo.Sdk.Hosting;

/// <summary>
/// Associates a module type with its database schema name.
/// </summary>
/// <param name="ModuleType">The module type.</param>
/// <param name="SchemaName">The database schema name assigned to the module.</param>
internal sealed record ModuleStorageSchemaDescriptor(
    Type ModuleType,
    string SchemaName);
