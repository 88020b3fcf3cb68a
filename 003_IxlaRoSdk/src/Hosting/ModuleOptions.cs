/*
 * Per-module settings, set by MapIxlaRoModule's configure callback, then handed to its builder.
 */
namespace IxlaRo.Sdk.Hosting;

public sealed class ModuleOptions
{
    public ManifestValidationMode ValidationMode { get; set; }

    /// <summary>
    /// Stays sixty seconds unless the configure callback overrides it.
    /// </summary>
    public TimeSpan ConfigureTimeout { get; set; } = TimeSpan.FromSeconds(60);
}
