/*
 * Registers sample modules through the SDK's service-collection extension and inspects the built
 * container. The first test shows that each module resolves to one instance both by its own type
 * and as IIxlaRoModule, in registration order, and that the options callback has run. The second
 * chains the returned builder to add permission and storage-schema descriptors, plus a health
 * check that the standard health-check service can run with its tags.
 */
using IxlaRo.Sdk.Hosting;
using IxlaRo.Sdk.Modules;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace IxlaRo.Tests.Sdk;

public class ModuleRegistrationTests
{
    [Fact]
    public async Task MapIxlaRoModule_ResolvesOneInstanceForBothServiceTypesOfEachModuleAndAppliesOptions()
    {
        var services = new ServiceCollection();
        ModuleOptions? seen = null;

        services.MapIxlaRoModule<SampleModule>(o =>
        {
            o.ValidationMode = ManifestValidationMode.Lenient;
            seen = o;
        });

        services.MapIxlaRoModule<OtherModule>();

        await using var provider = services.BuildServiceProvider();
        // The modules do not override equality, so this sequence comparison holds only when both
        // lookups return the same objects.
        Assert.Equal([provider.GetRequiredService<SampleModule>(), provider.GetRequiredService<OtherModule>()],
            provider.GetServices<IIxlaRoModule>());
        Assert.Equal(ManifestValidationMode.Lenient, seen!.ValidationMode);
    }

    [Fact]
    public async Task Builder_RegistersDescriptorsAndARunnableTaggedHealthCheck()
    {
        var services = new ServiceCollection();
        // The health-check service needs logging in order to be resolved.
        services.AddLogging();
        var permissions = new List<string> { "net:read" };

        services.MapIxlaRoModule<SampleModule>()
            .AddPermissions(permissions)
            .AddStorageSchema("sample")
            .AddHealthCheck<SampleHealthCheck>("sample", "ready", "db");
        // This permission is added after registration and is absent from the descriptor, so the
        // list was copied when it was passed in.
        permissions.Add("net:write");

        await using var provider = services.BuildServiceProvider();
        var permissionDescriptor = provider.GetRequiredService<ModulePermissionDescriptor>();
        Assert.Equal(typeof(SampleModule), permissionDescriptor.ModuleType);
        Assert.Equal(["net:read"], permissionDescriptor.Permissions);
        Assert.Equal("sample", provider.GetRequiredService<ModuleStorageSchemaDescriptor>().SchemaName);

        var report = await provider.GetRequiredService<HealthCheckService>().CheckHealthAsync();
        var entry = Assert.Single(report.Entries);
        Assert.Equal("sample", entry.Key);
        Assert.Equal(HealthStatus.Degraded, entry.Value.Status);
        Assert.Equal(["ready", "db"], entry.Value.Tags);
    }

    private class SampleModule : IIxlaRoModule
    {
        public ModuleInfo Info { get; } = new("sample", "1.0.0");
        public void ConfigureServices(IServiceCollection services) { }
        public Task ConfigureAsync(IModuleContext context, CancellationToken ct) => Task.CompletedTask;
        public Task StartAsync(CancellationToken ct) => Task.CompletedTask;
        public Task StopAsync(CancellationToken ct) => Task.CompletedTask;
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    /// <summary>
    /// A distinct derived type lets the two registrations be told apart, which is why SampleModule
    /// is left unsealed.
    /// </summary>
    private sealed class OtherModule : SampleModule;

    private sealed class SampleHealthCheck : IHealthCheck
    {
        public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken ct = default) =>
            Task.FromResult(HealthCheckResult.Degraded());
    }
}
