namespace IxlaRo.Sdk.Hosting;

/// <summary>
/// Associates a module type with its required security permissions.
/// </summary>
/// <param name="ModuleType">The module type.</param>
/// <param name="Permissions">Permission identifiers required by the module.</param>
internal sealed record ModulePermissionDescriptor(
    Type ModuleType,
    IReadOnlyList<string> Permissions);
