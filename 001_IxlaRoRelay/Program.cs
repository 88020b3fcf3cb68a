using IxlaRo.Relay.Connection;
using IxlaRo.Relay.Health;
using IxlaRo.Relay.Workers;

namespace IxlaRo.Relay;

public sealed class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services.AddControllers();
        builder.Services.Configure<RelayOptions>(builder.Configuration.GetSection(RelayOptions.SectionName));
        builder.Services.Configure<GatewayHealthOptions>(builder.Configuration.GetSection(GatewayHealthOptions.SectionName));
        builder.Services.AddSingleton(TimeProvider.System);
        builder.Services.AddSingleton<IDiskSpaceProbe, FileSystemDiskSpaceProbe>();
        builder.Services.AddSingleton<SignalRRelayConnection>();
        builder.Services.AddSingleton<IRelayConnection>(sp => sp.GetRequiredService<SignalRRelayConnection>());
        builder.Services.AddHostedService(sp => sp.GetRequiredService<SignalRRelayConnection>());
        builder.Services.AddSingleton<IGatewayHealthMonitor, GatewayHealthMonitor>();
        builder.Services.AddHostedService<GatewayHealthWorker>();

        var app = builder.Build();
        app.MapControllers();
        app.Run();
    }
}
