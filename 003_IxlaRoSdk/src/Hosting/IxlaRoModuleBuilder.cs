/*
 * Records a module's permissions, storage schema and health checks in the shared service
 * collection, tagging each descriptor with the module type; every method returns this same
 * builder, so calls chain in any order.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace IxlaRo.Sdk.Hosting;

internal sealed class IxlaRoModuleBuilder : IIxlaRoModuleBuilder
{
    private readonly IServiceCollection _services;
    private readonly Type _moduleType;
    private readonly ModuleOptions _options;

    internal IxlaRoModuleBuilder(IServiceCollection services, Type moduleType, ModuleOptions options)
    {
        _services = services;
        _moduleType = moduleType;
        _options = options;
    }

    public IIxlaRoModuleBuilder AddPermissions(IEnumerable<string> permissions)
    {
        // ToList snapshots the permissions at call time, and each call adds another descriptor
        // rather than replacing an earlier one.
        _services.AddSingleton(new ModulePermissionDescriptor(_moduleType, permissions.ToList()));
        return this;
    }

    public IIxlaRoModuleBuilder AddStorageSchema(string schemaName)
    {
        _services.AddSingleton(new ModuleStorageSchemaDescriptor(_moduleType, schemaName));
        return this;
    }

    public IIxlaRoModuleBuilder AddHealthCheck<TCheck>(string name, params string[] tags)
        where TCheck : class, IHealthCheck
    {
        // Adds the check under this name to the application-wide health-check registrations, not
        // to a per-module set.
        _services.AddHealthChecks().AddCheck<TCheck>(name, tags: tags);
        return this;
    }
}
