// A module author's use of the SDK: register a module with its permissions, storage schema and
// health check, resolve it, run its health checks and show a permission error's code.
using IxlaRo.Sdk.Hosting;
using IxlaRo.Sdk.Modules;
using IxlaRo.Sdk.Permissions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;

var services = new ServiceCollection();
services.AddLogging();
services.MapIxlaRoModule<InventoryModule>(o => o.ConfigureTimeout = TimeSpan.FromSeconds(30))
    .AddPermissions(["inventory:read", "inventory:write"])
    .AddStorageSchema("inventory")
    .AddHealthCheck<InventoryHealthCheck>("inventory", "ready");

await using var provider = services.BuildServiceProvider();
var module = provider.GetRequiredService<IIxlaRoModule>();
Console.WriteLine($"Module: {module.Info.Id} {module.Info.Version}");
Console.WriteLine($"Same instance: {ReferenceEquals(module, provider.GetRequiredService<InventoryModule>())}");

var report = await provider.GetRequiredService<HealthCheckService>().CheckHealthAsync();
foreach (var (name, entry) in report.Entries)
    Console.WriteLine($"Health check {name} [{string.Join(",", entry.Tags)}]: {entry.Status} ({entry.Description})");

try
{
    throw new ModulePermissionDeniedException("org-1", "user-1", "inventory:write");
}
catch (ModulePermissionDeniedException ex)
{
    Console.WriteLine($"Denied: {ex.ErrorCode} {ex.Message}");
}

sealed class InventoryModule : IIxlaRoModule
{
    public ModuleInfo Info { get; } = new("inventory", "1.0.0");
    public void ConfigureServices(IServiceCollection services) { }
    public Task ConfigureAsync(IModuleContext context, CancellationToken ct) => Task.CompletedTask;
    public Task StartAsync(CancellationToken ct) => Task.CompletedTask;
    public Task StopAsync(CancellationToken ct) => Task.CompletedTask;
    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}

sealed class InventoryHealthCheck : IHealthCheck
{
    public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken ct = default) =>
        Task.FromResult(HealthCheckResult.Healthy("inventory store reachable"));
}
