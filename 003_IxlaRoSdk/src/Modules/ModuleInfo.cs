namespace IxlaRo.Sdk.Modules;

/// <summary>
/// Identity of a module as <see cref="IIxlaRoModule.Info"/> reports it.
/// </summary>
public sealed record ModuleInfo(string Id, string Version);
