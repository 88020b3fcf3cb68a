using IxlaRo.Sdk.Modules;
using Microsoft.Extensions.DependencyInjection;

namespace IxlaRo.Sdk.Hosting;

public static class IxlaRoModuleExtensions
{
    /// <summary>
    /// Register a module as a singleton and return a builder for configuring it.
    /// </summary>
    public static IIxlaRoModuleBuilder MapIxlaRoModule<TModule>(
        this IServiceCollection services,
        Action<ModuleOptions>? configure = null)
        where TModule : class, IIxlaRoModule
    {
        var options = new ModuleOptions();
        // A null callback leaves the defaults; options are settled before registration.
        configure?.Invoke(options);

        services.AddSingleton<TModule>();
        // Resolving the interface through the concrete registration makes both service types share
        // one instance rather than constructing TModule twice, however many modules are registered.
        services.AddSingleton<IIxlaRoModule>(sp => sp.GetRequiredService<TModule>());

        return new IxlaRoModuleBuilder(services, typeof(TModule), options);
    }
}
