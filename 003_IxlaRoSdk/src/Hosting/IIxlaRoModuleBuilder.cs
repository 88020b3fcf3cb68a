/*
 * Declares a fluent module builder; each method returns the builder, so permission, storage schema
 * and health check registrations chain together.
 */
namespace IxlaRo.Sdk.Hosting;

public interface IIxlaRoModuleBuilder
{
    IIxlaRoModuleBuilder AddPermissions(IEnumerable<string> permissions);
    IIxlaRoModuleBuilder AddStorageSchema(string schemaName);
    /// <summary>
    /// TCheck must be a reference type that implements IHealthCheck; the tags are optional.
    /// </summary>
    IIxlaRoModuleBuilder AddHealthCheck<TCheck>(string name, params string[] tags) where TCheck : class, Microsoft.Extensions.Diagnostics.HealthChecks.IHealthCheck;
}
