/*
 * Declares a module's lifecycle hooks: service registration, configuration with a module context,
 * start, stop and asynchronous disposal.
 */
namespace IxlaRo.Sdk.Modules;

public interface IIxlaRoModule : IAsyncDisposable
{
    ModuleInfo Info { get; }
    void ConfigureServices(Microsoft.Extensions.DependencyInjection.IServiceCollection services);
    Task ConfigureAsync(IModuleContext context, CancellationToken ct);
    Task StartAsync(CancellationToken ct);
    Task StopAsync(CancellationToken ct);
    new ValueTask DisposeAsync();
}
